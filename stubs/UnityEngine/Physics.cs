// Stand-in for the Unity engine: 3D physics on axis-aligned boxes, and box colliders turned about z as
// oriented boxes (colliders, character controller, rigidbodies, queries, trigger and collision messages,
// the layer collision matrix).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
    }

    public struct ContactPoint { public Vector3 normal; }

    public class Collision { public ContactPoint[] contacts; }

    /// <summary>Every shape is its world axis-aligned box: rotation only turns that box. Queries and
    /// character controllers meet a box collider turned about z only as that oriented box (Physics.Frame).</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Local centre and half size, before scale and rotation.
        internal virtual void Shape(out Vector3 center, out Vector3 half) { center = half = Vector3.zero; }

        public Bounds bounds
        {
            get
            {
                Quaternion r;
                Bounds b = Box(out r);
                b.extents = Physics.Extents(b.extents, r);
                return b;
            }
        }

        // The world box before it is turned by r about its centre (no turn for a character controller).
        internal Bounds Box(out Quaternion r)
        {
            Vector3 c, h, s = transform.lossyScale;
            Shape(out c, out h);
            r = this is CharacterController || transform.rotation == Quaternion.identity ? Quaternion.identity : transform.rotation;
            return new Bounds { center = transform.position + r * Vector3.Scale(c, s), extents = Physics.Abs(Vector3.Scale(h, s)) };
        }

        internal Rigidbody body { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void Shape(out Vector3 c, out Vector3 half) { c = center; half = size * 0.5f; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override void Shape(out Vector3 c, out Vector3 half)
        {
            c = center;
            half = new Vector3(radius, radius, radius);
            half[direction] = Math.Max(height / 2, radius);
        }
    }

    /// <summary>An upright capsule, taken as its box.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        internal override void Shape(out Vector3 c, out Vector3 half)
        {
            c = center;
            half = new Vector3(radius, Math.Max(height / 2, radius), radius);
        }

        /// <summary>Moves axis by axis (x, y, z), stopping Physics.Skin short of solid colliders. Solid boxes
        /// turned about z push it out (Physics.Out) after each step no longer than its radius, so it slides along them.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            if (!enabled || !gameObject.activeInHierarchy) return flags;
            List<Physics.Shape> world = Physics.Snapshot();
            List<Physics.Shape> me = world.Where(s => s.c == this).ToList();
            List<Physics.Shape> others = world.Where(s => !s.c.transform.IsChildOf(transform) && !Physics.Turned(s.c)).ToList();
            List<Collider> turned = world.Select(s => s.c).Where(c => Physics.Turned(c) && !c.isTrigger && !c.transform.IsChildOf(transform) && Physics.Collide(gameObject.layer, c.gameObject.layer)).ToList();
            int steps = turned.Count == 0 ? 1 : 1 + (int)(motion.magnitude / radius);
            for (int i = 0; i < steps; i++)
            {
                for (int a = 0; a < 3; a++)
                {
                    float m = motion[a] / steps;
                    if (m == 0) continue;
                    float d = Physics.Sweep(me, others, a, m);
                    if (d != m) flags |= a != 1 ? CollisionFlags.Sides : m > 0 ? CollisionFlags.Above : CollisionFlags.Below;
                    Vector3 step = Vector3.zero;
                    step[a] = d;
                    transform.position += step;
                    foreach (Physics.Shape s in me) s.b.center += step;
                }
                foreach (Collider c in turned)
                {
                    Vector3 push = Physics.Out(bounds, c);
                    if (push == Vector3.zero) continue;
                    flags |= push.y > 0 ? CollisionFlags.Below : push.y < 0 ? CollisionFlags.Above : CollisionFlags.Sides;
                    transform.position += push;
                    foreach (Physics.Shape s in me) s.b.center += push;
                }
            }
            return flags;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;
        public Vector3 position { get { return transform.position; } }
        public Quaternion rotation { get { return transform.rotation; } }
        /// <summary>A force held for one fixed step.</summary>
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        // Gap left by moves, and how near two shapes count as touching.
        internal const float Skin = 0.01f, Touch = 0.02f;
        static bool[,] ignored;
        static Dictionary<long, Collider[]> triggers = new Dictionary<long, Collider[]>();
        static HashSet<long> contacts = new HashSet<long>();

        // carrier: on a body or a character controller, so it can meet triggers.
        internal class Shape { public Collider c; public Bounds b; public Rigidbody body; public bool carrier; }

        internal static Vector3 Extents(Vector3 h, Quaternion r)
        {
            return Abs(r * new Vector3(h.x, 0, 0)) + Abs(r * new Vector3(0, h.y, 0)) + Abs(r * new Vector3(0, 0, h.z));
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        /// <summary>The layer matrix: ProjectSettings/DynamicsManager.txt lists the pairs that do not collide.</summary>
        internal static bool Collide(int a, int b)
        {
            if (ignored == null)
            {
                ignored = new bool[32, 32];
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "DynamicsManager.txt")))
                {
                    string[] p = line.Split('|');
                    if (line.StartsWith("#") || p.Length != 2) continue;
                    foreach (int x in Layers(p[0])) foreach (int y in Layers(p[1])) ignored[x, y] = ignored[y, x] = true;
                }
            }
            return !ignored[a, b];
        }

        static IEnumerable<int> Layers(string name)
        {
            name = name.Trim();
            return name == "*" ? Enumerable.Range(0, 32) : new[] { LayerMask.NameToLayer(name) }.Where(l => l >= 0);
        }

        internal static List<Shape> Snapshot()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).Select(c => new Shape { c = c, b = c.bounds, body = c.body, carrier = c.body != null || c is CharacterController }).ToList();
        }

        /// <summary>How far movers may go along axis a (d asked), against solid others of colliding layers.
        /// A shape already overlapping on the move axis is pushed back out if its centre is still before the face.</summary>
        internal static float Sweep(List<Shape> movers, List<Shape> others, int a, float d)
        {
            float best = d;
            int b = (a + 1) % 3, c = (a + 2) % 3;
            foreach (Shape o in others)
            {
                if (o.c.isTrigger) continue;
                foreach (Shape m in movers)
                {
                    if (!Collide(m.c.gameObject.layer, o.c.gameObject.layer) || !Across(m.b, o.b, b) || !Across(m.b, o.b, c)) continue;
                    if (d > 0 && m.b.center[a] <= o.b.min[a]) best = Math.Min(best, o.b.min[a] - m.b.max[a] - Skin);
                    if (d < 0 && m.b.center[a] >= o.b.max[a]) best = Math.Max(best, o.b.max[a] - m.b.min[a] + Skin);
                }
            }
            return best;
        }

        // A box collider turned about z only is an oriented box: its box b, turned by r about b's centre.
        // Any other collider is its world box, with no turn.
        internal static Bounds Frame(Collider c, out Quaternion r)
        {
            Bounds b = c.Box(out r);
            if (c is BoxCollider && r.x == 0 && r.y == 0) return b;
            r = Quaternion.identity;
            return c.bounds;
        }

        internal static bool Turned(Collider c)
        {
            Quaternion r;
            Frame(c, out r);
            return r != Quaternion.identity;
        }

        // A world point in the frame of box b turned by r; back: from that frame to the world.
        static Vector3 Turn(Vector3 p, Bounds b, Quaternion r, bool back = false)
        {
            return r == Quaternion.identity ? p : b.center + (back ? r : Quaternion.Inverse(r)) * (p - b.center);
        }

        /// <summary>How far a character controller's box, taken as its capsule (the upright segment grown by its
        /// radius), must move to keep Skin off box c turned about z: away from the box's nearest point, or out
        /// by the nearest side face when the segment is inside the box.</summary>
        internal static Vector3 Out(Bounds me, Collider c)
        {
            Quaternion t;
            Bounds b = Frame(c, out t);
            float r = me.extents.x;
            Vector3 h = new Vector3(0, me.extents.y - r, 0);
            Vector3 p = Nearest(Turn(me.center + h, b, t), Turn(me.center - h, b, t), b), n = p - b.ClosestPoint(p);
            float g = n.magnitude;
            if (g == 0)
            {
                int k = b.extents.x - Math.Abs(p.x - b.center.x) < b.extents.y - Math.Abs(p.y - b.center.y) ? 0 : 1;
                n[k] = p[k] - b.center[k];
                g = Math.Abs(p[k] - b.center[k]) - b.extents[k];
            }
            return g >= r + Skin ? Vector3.zero : t * (n.normalized * (r + Skin - g));
        }

        static bool Across(Bounds m, Bounds o, int k) { return Math.Abs(m.center[k] - o.center[k]) < m.extents[k] + o.extents[k] - 1e-4f; }

        // Largest gap between two boxes over the axes (negative: overlapping), and its axis.
        static float Gap(Bounds p, Bounds q, out int axis)
        {
            float x = Math.Abs(p.center.x - q.center.x) - p.extents.x - q.extents.x;
            float y = Math.Abs(p.center.y - q.center.y) - p.extents.y - q.extents.y;
            float z = Math.Abs(p.center.z - q.center.z) - p.extents.z - q.extents.z;
            axis = x >= y && x >= z ? 0 : y >= z ? 1 : 2;
            return Math.Max(x, Math.Max(y, z));
        }

        /// <summary>One physics step, run by EngineLoop after FixedUpdate: rigidbodies fall and move, then messages.</summary>
        internal static void Simulate(float dt)
        {
            List<Shape> world = Snapshot();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                List<Shape> me = world.Where(s => s.body == rb && !s.c.isTrigger).ToList();
                List<Shape> others = world.Where(s => s.body != rb).ToList();
                for (int a = 0; a < 3; a++)
                {
                    if (((int)rb.constraints & 2 << a) != 0) rb.velocity[a] = 0;
                    float v = rb.velocity[a] * dt;
                    if (v == 0) continue;
                    float d = me.Count == 0 ? v : Sweep(me, others, a, v);
                    if (d != v) rb.velocity[a] = 0;
                    Vector3 step = Vector3.zero;
                    step[a] = d;
                    rb.transform.position += step;
                    foreach (Shape s in world) if (s.body == rb) s.b.center += step;
                }
            }
            Messages(world);
        }

        // Triggers: a trigger and another collider, one of them a carrier, both touching. A pair that has
        // entered stays until it parts or a side is disabled, whatever the layers become meanwhile.
        // Collisions: two solid colliders touching, one on a moving body; normals point from the other one.
        // A character controller keeps its skin, so only an overlap counts with it.
        static void Messages(List<Shape> world)
        {
            Dictionary<long, Collider[]> trig = new Dictionary<long, Collider[]>();
            List<Tuple<long, Collider, Collider, Vector3>> hits = new List<Tuple<long, Collider, Collider, Vector3>>();
            for (int i = 0; i < world.Count; i++)
            {
                Shape p = world[i];
                if (!p.carrier) continue;
                for (int j = 0; j < world.Count; j++)
                {
                    Shape q = world[j];
                    if (j == i || (q.carrier && j < i)) continue;
                    bool isTrigger = p.c.isTrigger || q.c.isTrigger;
                    if (!isTrigger && !Moving(p) && !Moving(q)) continue;
                    if (p.c.gameObject == q.c.gameObject || (p.body != null && p.body == q.body)) continue;
                    int axis;
                    float gap = Gap(p.b, q.b, out axis);
                    long key = p.c.id < q.c.id ? (long)p.c.id << 32 | (uint)q.c.id : (long)q.c.id << 32 | (uint)p.c.id;
                    bool layers = Collide(p.c.gameObject.layer, q.c.gameObject.layer);
                    if (isTrigger)
                    {
                        if (gap <= Skin + 1e-3f && (layers || triggers.ContainsKey(key))) trig[key] = new[] { p.c, q.c };
                    }
                    else if (layers && gap <= (p.c is CharacterController || q.c is CharacterController ? 0 : Touch))
                    {
                        Vector3 n = Vector3.zero;
                        n[axis] = p.b.center[axis] >= q.b.center[axis] ? 1 : -1;
                        hits.Add(Tuple.Create(key, p.c, q.c, n));
                    }
                }
            }
            foreach (KeyValuePair<long, Collider[]> t in trig)
            {
                string msg = triggers.ContainsKey(t.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(t.Value[0], msg, t.Value[1]);
                Send(t.Value[1], msg, t.Value[0]);
            }
            foreach (KeyValuePair<long, Collider[]> t in triggers)
            {
                if (trig.ContainsKey(t.Key) || t.Value[0] == null || t.Value[1] == null) continue;
                Send(t.Value[0], "OnTriggerExit", t.Value[1]);
                Send(t.Value[1], "OnTriggerExit", t.Value[0]);
            }
            triggers = trig;
            foreach (Tuple<long, Collider, Collider, Vector3> h in hits)
            {
                string msg = contacts.Contains(h.Item1) ? "OnCollisionStay" : "OnCollisionEnter";
                Send(h.Item2, msg, new Collision { contacts = new[] { new ContactPoint { normal = h.Item4 } } });
                Send(h.Item3, msg, new Collision { contacts = new[] { new ContactPoint { normal = -h.Item4 } } });
            }
            contacts = new HashSet<long>(hits.Select(h => h.Item1));
        }

        static bool Moving(Shape s) { return s.body != null && !s.body.isKinematic; }

        // To the collider's object, and to its body's object when that is another one.
        static void Send(Collider to, string msg, object arg)
        {
            if (to == null) return;
            to.gameObject.SendMessage(msg, arg);
            Rigidbody b = to.body;
            if (b != null && b.gameObject != to.gameObject) b.gameObject.SendMessage(msg, arg);
        }

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));
        }

        static float Dist(Vector3 p, Bounds b) { return (p - b.ClosestPoint(p)).magnitude; }

        // The point of segment a-b nearest a box: the distance is convex along the segment, so a ternary search finds it.
        static Vector3 Nearest(Vector3 a, Vector3 b, Bounds box)
        {
            float lo = 0, hi = 1;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (Dist(Vector3.LerpUnclamped(a, b, m1), box) < Dist(Vector3.LerpUnclamped(a, b, m2), box)) hi = m2;
                else lo = m1;
            }
            return Vector3.LerpUnclamped(a, b, lo);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            int axis;
            return Gap(a, b, out axis) < 0;
        }

        /// <summary>Sweeps a box of half size half turned by turn, or a sphere of radius r (a ray when both are zero),
        /// along dir, in each collider's frame (Frame), where the box is its bounds. A shape that starts inside a
        /// collider does not hit it.</summary>
        static bool Cast(Vector3 from, Vector3 half, Quaternion turn, float r, Vector3 dir, out RaycastHit hit, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            hit = new RaycastHit();
            Vector3 w = dir.normalized;
            if (w == Vector3.zero) return false;
            float best = maxDistance;
            foreach (Collider c in Candidates(mask, q))
            {
                Quaternion to;
                Bounds b = Frame(c, out to);
                Vector3 origin = Turn(from, b, to), d = Quaternion.Inverse(to) * w, e = Extents(half, Quaternion.Inverse(to) * turn);
                Vector3 lo = b.min - e - Vector3.one * r, hi = b.max + e + Vector3.one * r;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    if (d[k] == 0) { miss = origin[k] < lo[k] || origin[k] > hi[k]; continue; }
                    float t1 = (lo[k] - origin[k]) / d[k], t2 = (hi[k] - origin[k]) / d[k];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > enter) { enter = t1; axis = k; }
                    exit = Math.Min(exit, t2);
                }
                if (miss || enter > exit || exit < 0 || enter > best) continue;
                Vector3 point, normal = Vector3.zero;
                if (r > 0)
                {
                    // Sphere: march from the grown box's entry, each step by the sphere's gap to the box.
                    if (Dist(origin, b) < r) continue;
                    float t = Math.Max(enter, 0);
                    for (int i = 0; i < 64 && t <= best; i++)
                    {
                        float g = Dist(origin + d * t, b) - r;
                        if (g < 1e-4f) break;
                        t += g;
                    }
                    Vector3 p = origin + d * t;
                    point = b.ClosestPoint(p);
                    if (t > best || (p - point).magnitude - r >= 1e-4f) continue;
                    normal = (p - point).normalized;
                    enter = t;
                }
                else
                {
                    // A ray from inside or on the surface doesn't hit that collider.
                    if (enter < 0 || enter < 1e-5f && e == Vector3.zero) continue;
                    // On the face hit, the middle of where the moved shape meets the box.
                    Vector3 p = origin + d * enter;
                    point = Vector3.Scale(Vector3.Max(p - e, b.min) + Vector3.Min(p + e, b.max), Vector3.one * 0.5f);
                    point[axis] = d[axis] > 0 ? b.min[axis] : b.max[axis];
                    normal[axis] = d[axis] > 0 ? -1 : 1;
                }
                best = enter;
                hit = new RaycastHit { collider = c, point = Turn(point, b, to, true), normal = to * normal, distance = enter };
            }
            return hit.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, Vector3.zero, Quaternion.identity, 0, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, Vector3.zero, Quaternion.identity, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(center, halfExtents, orientation, 0, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            RaycastHit hit;
            return BoxCast(center, halfExtents, direction, out hit, orientation, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Candidates(layermask, queryTriggerInteraction).Any(c =>
            {
                Quaternion t;
                Bounds b = Frame(c, out t);
                return Overlap(new Bounds { center = Turn(center, b, t), extents = Extents(halfExtents, Quaternion.Inverse(t) * orientation) }, b);
            });
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c =>
            {
                Quaternion t;
                Bounds b = Frame(c, out t);
                return Dist(Turn(position, b, t), b) < radius;
            }).ToArray();
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c =>
            {
                Quaternion t;
                Bounds b = Frame(c, out t);
                return Dist(Nearest(Turn(point0, b, t), Turn(point1, b, t), b), b) < radius;
            }).ToArray();
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return OverlapCapsule(start, end, radius, layermask, queryTriggerInteraction).Length > 0;
        }
    }
}
