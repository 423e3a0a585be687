/*
 * Stand-in for the Unity engine, not Unity's code: box colliders and a raycast against them.
 * Boxes stay aligned with the world axes; the object's rotation is not applied to them.
 */
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int mask) => new() { value = mask };

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        // Distance along a unit ray to the first surface hit, or null.
        internal abstract float? Hit(Vector3 origin, Vector3 direction);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new(1, 1, 1);

        internal override float? Hit(Vector3 origin, Vector3 direction)
        {
            Vector3 offset = origin - (transform.position + center);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2;
                if (direction[i] == 0)
                {
                    if (Math.Abs(offset[i]) > half)
                    {
                        return null;
                    }

                    continue;
                }

                float t1 = (-half - offset[i]) / direction[i], t2 = (half - offset[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }

            // As in Unity, a ray that starts inside the box does not hit it.
            return near <= far && near >= 0 ? near : null;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            Vector3 unit = direction * (1f / direction.magnitude);
            foreach (Collider collider in Object.FindObjectsByType<Collider>())
            {
                bool skipped = collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore || (layerMask & 1 << collider.gameObject.layer) == 0;
                float? distance = skipped ? null : collider.Hit(origin, unit);
                if (distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance.Value };
                }
            }

            return hitInfo.collider != null;
        }
    }
}
