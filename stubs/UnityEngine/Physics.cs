// Stand-in for the Unity engine: colliders, layers and the physics queries the game makes.
// Physics.Raycast tests BoxColliders, Physics2D.Raycast and OverlapCircleAll test Collider2D bounds (axis-aligned
// boxes), and every frame the 2D trigger messages (OnTriggerEnter2D / Stay2D / Exit2D) go to overlapping colliders
// where one of the two is a trigger.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        /// <summary>Host: names a user layer as the project's tag manager does.</summary>
        public static void DefineLayer(int layer, string name)
        {
            names[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;
        [SerializeField] Vector3 m_Center;

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The box takes lossyScale on each axis but ignores rotation, unlike Unity, whose
                // bounds enclose the rotated collider: a unit cube turned 45 degrees about y stays
                // 1 wide here but is about 1.41 wide in Unity.
                return new Bounds(transform.TransformPoint(m_Center), new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            Vector3 dir = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                // A ray that starts inside a box hits it at distance 0 here, unlike Unity, which
                // leaves out colliders that contain the ray's origin; the hit's normal is never
                // set and stays zero.
                if (!Geometry.RayBox(origin, dir, c.bounds.min, c.bounds.max, out d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public Vector2 center { get { return m_Offset; } set { m_Offset = value; } }
        protected virtual Vector2 LocalSize { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(transform.TransformPoint(m_Offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        protected override Vector2 LocalSize { get { return m_Size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        /// <summary>
        /// A circle counts as its bounding square in every query here, unlike Unity, which tests
        /// the true circle: a point near a corner of that square but outside the circle still hits.
        /// </summary>
        protected override Vector2 LocalSize { get { return new Vector2(2f * m_Radius, 2f * m_Radius); } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int steppedFrame = -1;

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            // There is no enabled check, so a disabled Collider2D is still hit, overlapped and
            // sent trigger messages here, unlike Unity, which leaves disabled colliders out.
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, Physics.DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, Physics.DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            Vector3 dir = ((Vector3)direction).normalized;
            foreach (var c in Live(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 min = new Vector3(b.min.x, b.min.y, -1f), max = new Vector3(b.max.x, b.max.y, 1f);
                float d;
                if (!Geometry.RayBox(new Vector3(origin.x, origin.y, 0f), dir, min, max, out d) || d > distance || d >= best) continue;
                best = d;
                hit = new RaycastHit2D { collider = c, distance = d, point = origin + (Vector2)(dir * d), fraction = float.IsInfinity(distance) ? 0f : d / distance };
            }
            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Live(layerMask).Where(c =>
            {
                Bounds b = c.bounds;
                float dx = Math.Max(b.min.x - point.x, Math.Max(0f, point.x - b.max.x));
                float dy = Math.Max(b.min.y - point.y, Math.Max(0f, point.y - b.max.y));
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, Physics.DefaultRaycastLayers);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        /// <summary>Sends the trigger messages of this frame.</summary>
        internal static void Step()
        {
            // Runs once per rendered frame, unlike Unity, which sends 2D trigger messages from its
            // fixed-timestep physics step; no Rigidbody2D is needed here, while Unity needs one on
            // at least one collider of the pair.
            if (steppedFrame == Time.frameCount) return;
            steppedFrame = Time.frameCount;
            var all = Object.FindObjectsOfType<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var a = all[i];
                    var b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject || !Overlap(a.bounds, b.bounds)) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in now.ToList())
                Notify(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
                if (pair.Item1 && pair.Item2) Notify(pair, "OnTriggerExit2D");
            touching.Clear();
            foreach (var p in now) touching.Add(p);
        }

        static void Notify((Collider2D, Collider2D) pair, string message)
        {
            if (!pair.Item1 || !pair.Item2) return;
            pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item1 && pair.Item2) pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }
    }

    internal static class Geometry
    {
        /// <summary>Slab test of a ray against an axis-aligned box; the distance is 0 when the origin is inside.</summary>
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance)
        {
            float tMin = 0f, tMax = float.MaxValue;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
