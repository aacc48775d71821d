// Stand-in for Unity's 2D physics: bodies move by their velocity, colliders are boxes; no gravity, no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        public float gravityScale = 1;

        /// <summary>
        /// Mass is taken as 1 here; Unity divides the force by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += mode == ForceMode2D.Force ? force * Time.fixedDeltaTime : force;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>
        /// The box ignores the transform's angle; Unity's bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(c, new Vector3(size.x * System.Math.Abs(s.x), size.y * System.Math.Abs(s.y), 0));
            }
        }

        // the boxes the queries test: this collider's own box
        internal virtual IEnumerable<Bounds> Boxes()
        {
            yield return bounds;
        }

        public bool IsTouchingLayers(int layerMask)
        {
            // Tested against the boxes as they are at the call, not against the contacts of the
            // last physics step as in Unity.
            return Physics2D.Colliders(layerMask).Any(c => !Physics2D.Related(c, this) && c.Boxes().Any(b => Physics2D.Overlap(b, bounds)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    /// <summary>
    /// Treated as a plain box: the rounded ends of a capsule in Unity are not modelled.
    /// </summary>
    public class CapsuleCollider2D : Collider2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            return Colliders(layerMask).Where(c => c.Boxes().Any(b =>
            {
                float dx = point.x - System.Math.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - System.Math.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            })).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            // Tests every layer, while Unity's three-argument RaycastAll uses the default raycast
            // layers, which leave out Ignore Raycast.
            return Cast(origin, Vector2.zero, direction, distance, -1).ToArray();
        }

        /// <summary>
        /// angle is ignored, so the cast box is always axis-aligned, unlike Unity.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, size, direction, distance, layerMask).FirstOrDefault();
        }

        // hits of a box of the given size moved from origin along direction, one per collider at its nearest box,
        // nearest first; one that starts inside hits at 0
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            float len = Vector2.Distance(direction, Vector2.zero);
            Vector2 d = direction * (1 / len);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                float nearest = float.MaxValue;
                foreach (Bounds b in c.Boxes())
                {
                    float t0 = 0, t1 = distance;
                    if (Slab(origin.x, d.x, b.min.x - size.x / 2, b.max.x + size.x / 2, ref t0, ref t1)
                        && Slab(origin.y, d.y, b.min.y - size.y / 2, b.max.y + size.y / 2, ref t0, ref t1))
                    {
                        nearest = System.Math.Min(nearest, t0);
                    }
                }
                if (nearest < float.MaxValue)
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * nearest, distance = nearest });
                }
            }
            return hits.OrderBy(h => h.distance);
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (System.Math.Abs(d) < 1e-6f)
            {
                return o >= min && o <= max;
            }
            float a = (min - o) / d, b = (max - o) / d;
            t0 = System.Math.Max(t0, System.Math.Min(a, b));
            t1 = System.Math.Min(t1, System.Math.Max(a, b));
            return t0 <= t1;
        }

        // enabled colliders on active objects in the mask; tile cells only where cells is true (not for mouse or trigger messages)
        internal static IEnumerable<Collider2D> Colliders(int layerMask = -1, bool cells = true)
        {
            return Engine.Objects(true).Where(g => (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && (cells || !(c is Tilemaps.TilemapCollider2D)));
        }

        internal static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }

        internal static bool Contains(Bounds b, Vector3 p)
        {
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }

        // an object's own parts (a collider above or below the other) don't touch each other
        internal static bool Related(Collider2D a, Collider2D b)
        {
            return Below(a.transform, b.transform) || Below(b.transform, a.transform);
        }

        static bool Below(Transform t, Transform above)
        {
            return t == above || t.parent != null && Below(t.parent, above);
        }

        // one fixed step: dynamic bodies move, then trigger messages for pairs that start or stop overlapping
        internal static void Step()
        {
            foreach (Rigidbody2D rb in Engine.Objects(true).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    rb.transform.position += (Vector3)(rb.velocity * Time.fixedDeltaTime);
                }
            }
            List<Collider2D> all = Colliders(-1, false).ToList();
            HashSet<Collider2D> withBody = all.Where(c => c.GetComponentInParent<Rigidbody2D>() != null).ToHashSet();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if ((withBody.Contains(a) || withBody.Contains(b))
                        && !Related(a, b) && Overlap(a.bounds, b.bounds))
                    {
                        now.Add((a, b));
                    }
                }
            }
            // Every overlapping pair gets trigger messages whether or not either collider is a
            // trigger, where Unity sends collision messages for solid pairs; OnTriggerStay2D is
            // never sent.
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                Engine.SendAll(a.gameObject, "OnTriggerEnter2D", b);
                Engine.SendAll(b.gameObject, "OnTriggerEnter2D", a);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList())
            {
                Engine.SendAll(a.gameObject, "OnTriggerExit2D", b);
                Engine.SendAll(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
