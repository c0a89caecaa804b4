// Stand-in for Unity's 2D physics: Rigidbody2D moves its object by its velocity each fixed step, colliders that
// come to overlap send the trigger and collision messages, and rays and circle casts find colliders. Colliders
// are circles and axis-aligned boxes. Solid colliders that overlap are then moved apart until they just touch:
// a body all the way out of a collider without one, two bodies by the share of their masses.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Applies no gravity and has no gravityScale, unlike Unity, where a dynamic body falls under
    /// the project's gravity by default.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f, drag;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.position;
        internal Vector2 Scale => new(System.Math.Abs(transform.lossyScale.x), System.Math.Abs(transform.lossyScale.y));

        // Distance from p to the collider's edge, negative inside.
        internal abstract float Distance(Vector2 p);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float Radius => radius * System.Math.Max(Scale.x, Scale.y);
        internal override float Distance(Vector2 p) => (p - Center).magnitude - Radius;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 Half => new(size.x * Scale.x / 2, size.y * Scale.y / 2);

        internal override float Distance(Vector2 p)
        {
            float dx = System.Math.Abs(p.x - Center.x) - Half.x, dy = System.Math.Abs(p.y - Center.y) - Half.y;
            return new Vector2(System.Math.Max(dx, 0), System.Math.Max(dy, 0)).magnitude + System.Math.Min(System.Math.Max(dx, dy), 0);
        }
    }

    public static class Physics2D
    {
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> contacts = new();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        internal static void Reset()
        {
            System.Array.Clear(ignored);
            contacts.Clear();
        }

        static List<Collider2D> Colliders() => Engine.Live<Collider2D>().Where(c => c.enabled).ToList();

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return b.Distance(ca.Center) < ca.Radius;
            if (b is CircleCollider2D cb) return a.Distance(cb.Center) < cb.Radius;
            Vector2 d = a.Center - b.Center, ha = ((BoxCollider2D)a).Half, hb = ((BoxCollider2D)b).Half;
            return System.Math.Abs(d.x) < ha.x + hb.x && System.Math.Abs(d.y) < ha.y + hb.y;
        }

        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody2D>())
            {
                body.velocity *= 1f / (1f + body.drag * Time.deltaTime);
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            var colliders = Colliders();
            var current = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in colliders)
                foreach (var b in colliders.Where(b => b.id > a.id))
                {
                    Rigidbody2D ba = a.attachedRigidbody, bb = b.attachedRigidbody;
                    if ((ba is null && bb is null) || ReferenceEquals(ba, bb) || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (Overlap(a, b)) current.Add((a, b));
                }
            foreach (var pair in current) Notify(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !current.Contains(p))) Notify(pair, "Exit");
            contacts = current;
            foreach (var (a, b) in current.Where(p => !p.Item1.isTrigger && !p.Item2.isTrigger))
                if (!a.destroyed && !b.destroyed) Separate(a, b);
        }

        // Pushes a circle out of the other collider along the direction in which that collider's distance grows.
        static void Separate(Collider2D a, Collider2D b)
        {
            if (a is not CircleCollider2D) (a, b) = (b, a);
            // Two solid boxes are never pushed apart in this stub, unlike Unity, which resolves
            // overlaps between any solid shapes.
            if (a is not CircleCollider2D circle) return;
            Vector2 p = circle.Center, dx = new(1e-3f, 0), dy = new(0, 1e-3f);
            float overlap = circle.Radius - b.Distance(p);
            if (overlap <= 0) return;
            Vector2 normal = new Vector2(b.Distance(p + dx) - b.Distance(p - dx), b.Distance(p + dy) - b.Distance(p - dy)).normalized;
            if (normal.magnitude == 0) normal = new Vector2(0, 1);
            Rigidbody2D ba = a.attachedRigidbody, bb = b.attachedRigidbody;
            float share = ba is null ? 0 : bb is null ? 1 : bb.mass / (ba.mass + bb.mass);
            if (ba is not null) ba.transform.position += (Vector3)(normal * overlap * share);
            if (bb is not null) bb.transform.position -= (Vector3)(normal * overlap * (1 - share));
        }

        static void Notify((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Tell(pair.a, pair.b, trigger, phase);
            Tell(pair.b, pair.a, trigger, phase);
        }

        static void Tell(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self.destroyed) return;
            object arg = trigger ? other : new Collision2D { gameObject = other.gameObject, collider = other };
            foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(script, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
        }

        // The nearest collider on the mask's layers along the ray; none: distance 0 and no collider.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var candidates = Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
            direction = direction.normalized;
            float t = 0;
            // The ray advances by the nearest collider's distance, reports a hit once it is within
            // 0.001 of an edge and gives up after 1000 steps, whereas Unity computes the exact
            // crossing point.
            for (int i = 0; i < 1000 && candidates.Count > 0 && t <= distance; i++)
            {
                Vector2 p = origin + direction * t;
                var nearest = candidates.OrderBy(c => c.Distance(p)).First();
                float d = nearest.Distance(p);
                if (d < 1e-3f) return new RaycastHit2D { collider = nearest, distance = t, point = p };
                t += d;
            }
            return default;
        }

        // With a zero direction, as every caller passes: every collider that overlaps the circle.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction) =>
            Colliders().Where(c => c.Distance(origin) < radius)
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
    }
}
