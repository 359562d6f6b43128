// Stand-in for Unity's 2D physics, plain: bodies fall and move by their velocity, overlapping
// colliders send trigger or collision enter and exit messages; there is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public bool isKinematic;
        public float gravityScale = 1;
        Vector2 force;

        public void AddForce(Vector2 f) { force += f; }
        /// <summary>The force moves the body; the turn that its offset would give is left out.</summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position) { force += f; }

        /// <summary>A body held by an enabled joint follows its parent and does not move on its own.</summary>
        internal void Integrate(float dt)
        {
            var held = gameObject.GetComponent<Joint2D>();
            if (held != null && held.enabled) { force = Vector2.zero; return; }
            if (!isKinematic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
        }
    }

    public class Joint2D : Behaviour { }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal Rigidbody2D attachedBody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                var p = t.TransformPoint(center + new Vector3((i % 2 - 0.5f) * size.x, (i / 2 - 0.5f) * size.y));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            var z = t.position.z;
            return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, z), new Vector3(max.x - min.x, max.y - min.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public override Bounds bounds { get { return BoxBounds(transform, offset, size); } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Rigidbody2D rigidbody { get { return collider.attachedBody; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedBody; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        /// <summary>Each contact, with whether it is a trigger contact.</summary>
        internal static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        /// <summary>
        /// Always false here, whatever the layers; Unity gives the setting of its layer collision
        /// matrix for the two layers.
        /// </summary>
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }

        static List<Collider2D> LiveColliders()
        {
            return Host.Live<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>Every collider in the layer mask whose bounds come within the radius of the origin.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                var dx = Mathf.Max(0, Mathf.Max(b.min.x - origin.x, origin.x - b.max.x));
                var dy = Mathf.Max(0, Mathf.Max(b.min.y - origin.y, origin.y - b.max.y));
                if (dx * dx + dy * dy <= radius * radius) hits.Add(new RaycastHit2D { collider = c });
            }
            return hits.ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (var body in Host.Live<Rigidbody2D>())
                if (!body.destroyed) body.Integrate(dt);

            var cols = LiveColliders();
            var bounds = cols.Select(c => c.bounds).ToList();
            var bodies = cols.Select(c => c.attachedBody).ToList();
            var roots = cols.Select(c => c.transform.root).ToList();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Bounds a = bounds[i], b = bounds[j];
                    // Contacts use axis-aligned bounds, so a rotated box touches wherever its
                    // enclosing rectangle overlaps, unlike Unity, which tests the real shape.
                    if ((bodies[i] != null || bodies[j] != null) && roots[i] != roots[j]
                        && a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y)
                        now[(cols[i], cols[j])] = cols[i].isTrigger || cols[j].isTrigger;
                }
            var old = contacts;
            contacts = now;
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Exit2D");
            foreach (var pair in now)
                if (!old.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Enter2D");
        }

        static void Notify((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            Notify(pair.Item1, pair.Item2, trigger, phase);
            Notify(pair.Item2, pair.Item1, trigger, phase);
        }

        static void Notify(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self.destroyed) return;
            object arg = trigger ? (object)other : new Collision2D { collider = other };
            foreach (var c in self.gameObject.components.ToList())
                Host.Send(c, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
        }
    }
}
