// Stand-in for Unity's physics, plainly: box colliders, the character controller's upright capsule and
// rigidbodies as markers of a physics body. Queries (Raycast, SphereCast) hit the non-trigger colliders
// of the layer mask; CharacterController.Move stops at colliders' sides, undersides and tops. No solver.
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

        /// <summary>Moves by motion, per axis: sideways it stops at the side of a non-trigger collider that the
        /// capsule's height meets, upward under one above; downward it lands on a top between the new foot and
        /// the capsule's centre, which also lifts it out of a floor it overlaps.</summary>
        public void Move(Vector3 motion)
        {
            const float skin = 0.01f;
            var (min, max) = WorldBounds();
            var boxes = new System.Collections.Generic.List<(Vector3 min, Vector3 max)>();
            foreach (Collider c in Host.FindAll(typeof(Collider), false))
                if (c != this && !c.isTrigger && c.Live) boxes.Add(c.WorldBounds());
            bool Overlap(float aMin, float aMax, float bMin, float bMax) => aMin < bMax && bMin < aMax;

            for (int axis = 0; axis < 3; axis += 2)
            {
                int other = 2 - axis;
                float d = motion[axis];
                foreach (var (bMin, bMax) in boxes)
                {
                    if (!Overlap(min.y + skin, max.y - skin, bMin.y, bMax.y) || !Overlap(min[other], max[other], bMin[other], bMax[other])) continue;
                    if (d > 0f && bMin[axis] >= max[axis] - skin) d = Math.Min(d, Math.Max(0f, bMin[axis] - max[axis]));
                    if (d < 0f && bMax[axis] <= min[axis] + skin) d = Math.Max(d, Math.Min(0f, bMax[axis] - min[axis]));
                }
                motion[axis] = d; min[axis] += d; max[axis] += d;
            }

            isGrounded = false;
            float bestTop = float.MinValue, centre = (min.y + max.y) * 0.5f, newFoot = min.y + motion.y;
            foreach (var (bMin, bMax) in boxes)
            {
                if (!Overlap(min.x, max.x, bMin.x, bMax.x) || !Overlap(min.z, max.z, bMin.z, bMax.z)) continue;
                if (motion.y > 0f && bMin.y >= max.y - skin) motion.y = Math.Min(motion.y, Math.Max(0f, bMin.y - max.y));
                if (motion.y <= 0f && bMax.y >= newFoot && bMax.y <= centre && bMax.y > bestTop) bestTop = bMax.y;
            }
            if (bestTop > float.MinValue) { motion.y = bestTop - min.y; isGrounded = true; }
            transform.position += motion;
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
                    float oi = o[i], di = d[i], h = half[i] + radius / m.MultiplyVector(Axis(i)).magnitude;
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
        static Vector3 Axis(int i) => i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
    }
}
