// Stand-in for Unity's physics, plainly: box colliders, the character controller's upright capsule and
// rigidbodies as markers of a physics body. Queries (Raycast, SphereCast) hit the non-trigger colliders
// of the layer mask; CharacterController.Move lands on the top of a collider below. No solver.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { Ignore }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        // The collider as a box: world matrix, local centre and size.
        internal abstract (Matrix4x4 toWorld, Vector3 center, Vector3 size) Box { get; }
        internal bool Live => !m_Destroyed && gameObject.activeInHierarchy;

        /// <summary>Axis-aligned world bounds of the box's eight corners.</summary>
        internal (Vector3 min, Vector3 max) WorldBounds()
        {
            var (m, c, s) = Box;
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var p = m.MultiplyPoint3x4(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override (Matrix4x4, Vector3, Vector3) Box => (transform.localToWorldMatrix, center, size);
    }

    public class Rigidbody : Component { }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public bool isGrounded { get; private set; }

        // The capsule (Unity's default radius 0.5, centred on the object) stays upright whatever the
        // rotation; its box is its world bounds.
        internal override (Matrix4x4, Vector3, Vector3) Box
        {
            get
            {
                var s = transform.lossyScale;
                float r = 0.5f * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
                float h = Math.Max(height * Math.Abs(s.y), 2f * r);
                return (Matrix4x4.identity, transform.position, new Vector3(2f * r, h, 2f * r));
            }
        }

        /// <summary>Moves by motion; a downward move stops on the top of a non-trigger collider the capsule's foot passes.</summary>
        public void Move(Vector3 motion)
        {
            var start = transform.position;
            var (min, max) = WorldBounds();
            float foot = min.y, newFoot = foot + motion.y;
            isGrounded = false;
            if (motion.y <= 0f)
            {
                const float skin = 0.01f;
                float bestTop = float.MinValue;
                foreach (Collider c in Host.FindAll(typeof(Collider), false))
                {
                    if (c == this || c.isTrigger || !c.Live) continue;
                    var (bMin, bMax) = c.WorldBounds();
                    bool under = min.x + motion.x < bMax.x && bMin.x < max.x + motion.x && min.z + motion.z < bMax.z && bMin.z < max.z + motion.z;
                    if (under && bMax.y <= foot + skin && bMax.y >= newFoot && bMax.y > bestTop) bestTop = bMax.y;
                }
                if (bestTop > float.MinValue) { motion.y = bestTop - foot; isGrounded = true; }
            }
            transform.position = start + motion;
        }
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);

        // Sweeps a sphere (radius 0: a ray) against each collider's box grown by the radius, in the box's
        // own space; triggers are skipped (Ignore). Colliders the cast starts inside are not hit, as in Unity.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if (direction.sqrMagnitude == 0f) return false;
            var dir = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in Host.FindAll(typeof(Collider), false))
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger) continue;
                var (m, center, size) = c.Box;
                var inv = m.inverse;
                Vector3 o = inv.MultiplyPoint3x4(origin) - center, d = inv.MultiplyVector(dir), half = size * 0.5f;
                float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float oi = At(o, i), di = At(d, i), h = At(half, i) + radius / m.MultiplyVector(Axis(i)).magnitude;
                    if (Math.Abs(di) < 1e-9f) { if (Math.Abs(oi) > h) { tNear = float.PositiveInfinity; tFar = float.NegativeInfinity; break; } continue; }
                    float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tNear = Math.Max(tNear, t1);
                    tFar = Math.Min(tFar, t2);
                }
                if (tNear < 0f || tNear > tFar || tNear > best) continue;
                best = tNear;
                hitInfo.distance = tNear;
                hit = true;
            }
            return hit;
        }
        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static Vector3 Axis(int i) => i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
    }
}
