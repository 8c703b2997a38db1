// Stand-in for the physics step's trigger pass: pairs of overlapping colliders (world bounds), one a
// trigger and one a physics body (Rigidbody or CharacterController), get OnTriggerEnter, Stay and Exit
// on both objects' scripts. As in Unity, deactivating or destroying a collider sends no Exit.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityStandIn
{
    public static partial class Host
    {
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static partial void PhysicsReset() => s_Touching.Clear();

        static partial void PhysicsStep()
        {
            if (!Application.isPlaying) return;
            var cols = FindAll(typeof(Collider), false).Cast<Collider>().Where(c => c.Live).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || !(IsBody(a) || IsBody(b)) || Body(a) == (object)Body(b)) continue;
                    var (aMin, aMax) = a.WorldBounds();
                    var (bMin, bMax) = b.WorldBounds();
                    if (aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z)
                        now.Add((a, b));
                }
            foreach (var pair in now) TriggerMessage(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToArray()) TriggerMessage(pair, "OnTriggerExit");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static bool IsBody(Collider c) => c is CharacterController || c.attachedRigidbody != null;
        // What moves the collider: its rigidbody, else its own object (colliders of one body never pair).
        static Object Body(Collider c) => (Object)c.attachedRigidbody ?? c.gameObject;

        // Sent to the scripts of each collider's object, and of its rigidbody's object when elsewhere;
        // disabled scripts get them too, as in Unity.
        static void TriggerMessage((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                var targets = self.gameObject.GetComponents<MonoBehaviour>().AsEnumerable();
                var rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) targets = targets.Concat(rb.GetComponents<MonoBehaviour>());
                foreach (var mb in targets.ToArray()) if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, message, other);
            }
        }
    }
}
