// Stand-in for Unity's 2D physics: no simulation; colliders and bodies hold data, Linecast/RaycastAll test axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
    }

    /// <summary>What the host hands to OnCollisionEnter2D: the other object and its collider.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; set; }
        public Collider2D collider { get; set; }
    }

    /// <summary>A ray hit; an empty one (no collider) converts to false.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            var d = end - start;
            return Cast(start, d.normalized, d.magnitude, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction.normalized, distance, layerMask).ToArray();
        }

        /// <summary>Hits on the active, enabled BoxCollider2Ds of the mask's layers, nearest first.</summary>
        private static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 dir, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            // Only BoxCollider2D is tested, as a box aligned with the axes at the transform's
            // position, with no offset and no rotation; Unity's queries also hit circles and other
            // shapes and take offset and rotation into account.
            foreach (var box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                var scale = box.transform.lossyScale;
                var center = (Vector2)box.transform.position;
                var half = new Vector2(Math.Abs(box.size.x * scale.x), Math.Abs(box.size.y * scale.y)) / 2f;
                if (Intersect(origin - center, dir, half, out float t, out Vector2 normal) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = box,
                        point = origin + dir * t,
                        normal = normal,
                        distance = t,
                    });
                }
            }
            return hits.OrderBy(h => h.distance);
        }

        /// <summary>Slab test of a ray (relative to the box centre) against a box; a start inside hits at 0.</summary>
        private static bool Intersect(Vector2 o, Vector2 d, Vector2 half, out float t, out Vector2 normal)
        {
            t = 0;
            normal = -d;
            if (Math.Abs(o.x) <= half.x && Math.Abs(o.y) <= half.y)
            {
                return true;
            }
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y;
                float da = axis == 0 ? d.x : d.y;
                float h = axis == 0 ? half.x : half.y;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (Math.Abs(oa) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - oa) / da;
                float t2 = (h - oa) / da;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = axis == 0 ? new Vector2(-Math.Sign(da), 0) : new Vector2(0, -Math.Sign(da));
                }
                exit = Math.Min(exit, t2);
            }
            t = enter;
            return enter <= exit && enter >= 0;
        }
    }
}
