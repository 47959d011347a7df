// Stand-in for the game engine (Unity): 2D physics for a top-down table. Circle and box colliders
// (world units; rotation and scale are not applied), bodies moved each fixed step with linear drag,
// sub-stepped so that no fast ball passes through another collider, elastic bounces, and the
// OnCollisionEnter2D / OnTriggerEnter2D messages when a contact begins. Queries: point raycasts and
// circle casts; layer 2 (Ignore Raycast) is skipped, triggers are hit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        /// <summary>
        /// Simulate never reads gravityScale, so bodies feel no gravity here, unlike Unity, where a
        /// dynamic body with scale 1 falls under Physics2D.gravity.
        /// </summary>
        public float gravityScale = 1f;
        internal Vector2 force;

        public Vector2 position => transform.position;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        internal Vector2 Center => (Vector2)transform.position + offset;
        internal abstract Vector2 Closest(Vector2 p);
        public bool OverlapPoint(Vector2 p) => (Closest(p) - p).sqrMagnitude < 1e-10f || Inside(p);
        internal abstract bool Inside(Vector2 p);
        /// <summary>Distance along dir at which a circle of radius r starting at o first touches this.</summary>
        internal abstract float Sweep(Vector2 o, Vector2 dir, float r);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - Center;
            float m = d.magnitude;
            return m <= radius ? p : Center + d / m * radius;
        }

        internal override bool Inside(Vector2 p) => (p - Center).magnitude <= radius;
        internal override float Sweep(Vector2 o, Vector2 dir, float r) => Physics2D.RayCircle(o, dir, Center, radius + r);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        Vector2 Min => Center - size / 2f;
        Vector2 Max => Center + size / 2f;

        internal override Vector2 Closest(Vector2 p) =>
            new Vector2(Mathf.Clamp(p.x, Min.x, Max.x), Mathf.Clamp(p.y, Min.y, Max.y));

        internal override bool Inside(Vector2 p) => p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y;

        internal override float Sweep(Vector2 o, Vector2 dir, float r)
        {
            if ((Closest(o) - o).magnitude <= r) return 0f;
            float best = float.PositiveInfinity;
            Vector2 lo = Min, hi = Max;
            // The four sides pushed out by r, then the four rounded corners.
            if (dir.x != 0)
                foreach (float x in new[] { lo.x - r, hi.x + r })
                {
                    float t = (x - o.x) / dir.x;
                    float y = o.y + dir.y * t;
                    if (t >= 0 && y >= lo.y && y <= hi.y) best = Math.Min(best, t);
                }
            if (dir.y != 0)
                foreach (float y in new[] { lo.y - r, hi.y + r })
                {
                    float t = (y - o.y) / dir.y;
                    float x = o.x + dir.x * t;
                    if (t >= 0 && x >= lo.x && x <= hi.x) best = Math.Min(best, t);
                }
            foreach (Vector2 c in new[] { lo, hi, new Vector2(lo.x, hi.y), new Vector2(hi.x, lo.y) })
                best = Math.Min(best, Physics2D.RayCircle(o, dir, c, r));
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public Vector2 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        const int IgnoreRaycast = 2;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders() => Engine.All<Collider2D>().Where(c => c.enabled);

        /// <summary>The first collider under the point (nearest the camera); the direction is not used.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            Colliders().Where(c => c.gameObject.layer != IgnoreRaycast && c.OverlapPoint(origin))
                .OrderBy(c => c.transform.position.z)
                .Select(c => new RaycastHit2D { collider = c, point = origin, normal = -direction.normalized })
                .ToArray();

        /// <summary>Every collider the moving circle meets along the direction, nearest first; one
        /// the circle already overlaps is met at distance 0.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if (c.gameObject.layer == IgnoreRaycast) continue;
                float t = c.Sweep(origin, dir, radius);
                if (float.IsInfinity(t)) continue;
                Vector2 at = origin + dir * t;
                Vector2 point = c.Closest(at);
                Vector2 normal = t == 0f ? -dir : (at - point).normalized;
                hits.Add(new RaycastHit2D { collider = c, point = point, normal = normal, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static float RayCircle(Vector2 o, Vector2 dir, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, dir);
            float cc = Vector2.Dot(m, m) - r * r;
            if (cc <= 0f) return 0f;
            if (b > 0f) return float.PositiveInfinity;
            float disc = b * b - cc;
            if (disc < 0f) return float.PositiveInfinity;
            return -b - Mathf.Sqrt(disc);
        }

        internal static void Simulate(float dt)
        {
            List<Rigidbody2D> bodies = Engine.All<Rigidbody2D>().ToList();
            List<(Collider2D c, Rigidbody2D body)> colliders = Colliders().Select(c => (c, c.attachedRigidbody)).ToList();
            touching.RemoveWhere(p => !p.Item1.enabled || !p.Item2.enabled || p.Item1.destroyed || p.Item2.destroyed);
            float maxMove = 0f, minRadius = 1f;
            List<(CircleCollider2D c, Rigidbody2D body)> circles = new List<(CircleCollider2D, Rigidbody2D)>();
            foreach (Rigidbody2D b in bodies)
            {
                b.velocity += b.force / b.mass * dt;
                b.force = Vector2.zero;
                b.velocity *= 1f / (1f + b.drag * dt);
                // Angular velocity only decays, and nothing here turns the transform, unlike
                // Unity, which rotates the body by it.
                b.angularVelocity *= 1f / (1f + b.angularDrag * dt);
                maxMove = Math.Max(maxMove, b.velocity.magnitude * dt);
                CircleCollider2D own = b.GetComponent<CircleCollider2D>();
                if (own == null) continue;
                minRadius = Math.Min(minRadius, own.radius);
                if (own.enabled) circles.Add((own, b));
            }
            Dictionary<Collider2D, int> order = new Dictionary<Collider2D, int>();
            for (int i = 0; i < circles.Count; i++) order[circles[i].c] = i;
            // Splitting the step by the fastest move keeps fast circles from passing through
            // colliders. Unity's default discrete collision detection does not sub-step this way.
            int steps = Math.Clamp((int)Math.Ceiling(maxMove / (minRadius * 0.25f)), 1, 400);
            float h = dt / steps;
            for (int s = 0; s < steps; s++)
            {
                foreach (Rigidbody2D b in bodies)
                    if (b.velocity != Vector2.zero) b.transform.position += (Vector3)(b.velocity * h);
                List<(GameObject, string, object)> events = new List<(GameObject, string, object)>();
                // Only bodies with their own enabled CircleCollider2D are tested against others,
                // so two moving box bodies never collide here, unlike in Unity.
                for (int i = 0; i < circles.Count; i++)
                {
                    var (a, body) = circles[i];
                    foreach (var (other, otherBody) in colliders)
                    {
                        if (other.gameObject == a.gameObject) continue;
                        bool moving = body.velocity != Vector2.zero || (otherBody != null && otherBody.velocity != Vector2.zero);
                        if (!moving) continue;
                        // Each pair of moving circles is met once, from the first of the two.
                        if (otherBody != null && order.TryGetValue(other, out int j) && j < i) continue;
                        Touch(a, body, other, otherBody, events);
                    }
                }
                foreach (var (target, message, arg) in events)
                    if (target != null) target.SendMessageQuiet(message, arg);
            }
        }

        static void Touch(CircleCollider2D a, Rigidbody2D body, Collider2D other, Rigidbody2D otherBody, List<(GameObject, string, object)> events)
        {
            Vector2 p = a.Center;
            Vector2 q = other.Closest(p);
            Vector2 d = p - q;
            float dist = d.magnitude;
            bool inside = other.Inside(p);
            var key = (a as Collider2D, other);
            if (!inside && dist >= a.radius)
            {
                // Leaving a contact only clears the pair, and no OnCollisionExit2D,
                // OnTriggerExit2D or stay messages are sent, unlike Unity.
                if (dist > a.radius + 0.01f) touching.Remove(key);
                return;
            }
            bool first = touching.Add(key);
            if (other.isTrigger || a.isTrigger)
            {
                if (first)
                {
                    events.Add((a.gameObject, "OnTriggerEnter2D", other));
                    events.Add((other.gameObject, "OnTriggerEnter2D", a));
                }
                return;
            }
            Vector2 n;
            float depth;
            if (other is CircleCollider2D oc)
            {
                Vector2 cd = p - oc.Center;
                float cl = cd.magnitude;
                n = cl > 1e-6f ? cd / cl : Vector2.up;
                depth = a.radius + oc.radius - cl;
            }
            else
            {
                n = inside || dist < 1e-6f ? OutOfBox(other, p) : d / dist;
                depth = inside ? a.radius + (other.Closest(p + n * 100f) - p).magnitude : a.radius - dist;
            }
            Vector2 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector2.zero);
            float approach = Vector2.Dot(relative, n);
            if (approach < 0f)
            {
                if (otherBody != null)
                {
                    // Every contact bounces fully elastically, with no friction, whereas Unity's
                    // default material has zero bounciness and some friction.
                    float j = -2f * approach / (1f / body.mass + 1f / otherBody.mass);
                    body.velocity += n * (j / body.mass);
                    otherBody.velocity -= n * (j / otherBody.mass);
                }
                else body.velocity -= 2f * approach * n;
            }
            if (depth > 0f)
            {
                if (otherBody != null)
                {
                    body.transform.position += (Vector3)(n * (depth / 2f));
                    otherBody.transform.position -= (Vector3)(n * (depth / 2f));
                }
                else body.transform.position += (Vector3)(n * depth);
            }
            if (first)
            {
                events.Add((a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = other, otherCollider = a, relativeVelocity = relative }));
                events.Add((other.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = other, relativeVelocity = -relative }));
            }
        }

        /// <summary>The way out of a box for a centre inside it: across the nearest side.</summary>
        static Vector2 OutOfBox(Collider2D box, Vector2 p)
        {
            Vector2[] ways = { Vector2.right, -Vector2.right, Vector2.up, -Vector2.up };
            return ways.OrderBy(w => (box.Closest(p + w * 100f) - p).magnitude).First();
        }
    }
}
