// Stand-in for the engine's physics (Rigidbody, Collider, BoxCollider, Collision, Bounds): bodies move
// by their velocity each fixed step; box colliders are axis-aligned; overlaps send trigger and
// collision messages, and a solid overlap pushes the moving body out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && b.min.x <= max.x && min.y <= b.max.y && b.min.y <= max.y && min.z <= b.max.z && b.min.z <= max.z;
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        /// <summary>
        /// The flag is stored, but this stub's step never adds gravity. Unity pulls a non-kinematic
        /// body with useGravity set downward every step.
        /// </summary>
        public bool useGravity = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// In this stub the transform moves at once, while Unity applies MovePosition to the body
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored: center and size are scaled but not turned, so a rotated box
                // keeps an axis-aligned box of its unrotated size. Unity's bounds enclose the
                // rotated box.
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(abs, size));
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Transform transform;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
    }

    /// <summary>The plain physics step that EngineHost runs each fixed step.</summary>
    static class PhysicsWorld
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() { touching.Clear(); }

        internal static void Simulate(float dt)
        {
            IEnumerable<GameObject> live = EngineHost.LiveObjects;
            foreach (GameObject go in live)
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb != null && !rb.isKinematic) rb.transform.position += rb.velocity * dt;
            }

            var cols = live.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled)
                .Select(c => (c, rb: c.attachedRigidbody, b: c.bounds)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    var a = cols[i];
                    var b = cols[j];
                    if ((a.rb == null && b.rb == null) || a.rb == b.rb) continue;
                    if (!a.b.Intersects(b.b)) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    bool movingA = a.rb != null && !a.rb.isKinematic, movingB = b.rb != null && !b.rb.isKinematic;
                    if (!trigger && !movingA && !movingB) continue;
                    if (!trigger) PushOut(a.rb, a.b, movingA, b.rb, b.b, movingB);
                    var key = (a.c, b.c);
                    now.Add(key);
                    if (!touching.Contains(key)) enter.Add(key);
                }
            }
            var stay = now.Where(k => touching.Contains(k)).ToList();
            var exit = touching.Where(k => !now.Contains(k) && k.Item1 && k.Item2).ToList();
            touching = now;
            foreach (var k in enter) Notify(k.Item1, k.Item2, "Enter");
            foreach (var k in stay) Notify(k.Item1, k.Item2, "Stay");
            foreach (var k in exit) Notify(k.Item1, k.Item2, "Exit");
        }

        static void PushOut(Rigidbody ra, Bounds a, bool movingA, Rigidbody rb, Bounds b, bool movingB)
        {
            float[] pen =
            {
                Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
                Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y),
                Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z),
            };
            int axis = pen[0] <= pen[1] && pen[0] <= pen[2] ? 0 : pen[1] <= pen[2] ? 1 : 2;
            Vector3 dir = Vector3.zero;
            float d = axis == 0 ? a.center.x - b.center.x : axis == 1 ? a.center.y - b.center.y : a.center.z - b.center.z;
            float sign = d >= 0 ? 1f : -1f;
            if (axis == 0) dir.x = sign; else if (axis == 1) dir.y = sign; else dir.z = sign;
            float share = movingA && movingB ? 0.5f : 1f;
            if (movingA) Push(ra, dir, pen[axis] * share);
            if (movingB) Push(rb, -dir, pen[axis] * share);
        }

        static void Push(Rigidbody body, Vector3 dir, float distance)
        {
            body.transform.position += dir * distance;
            float into = Vector3.Dot(body.velocity, dir);
            if (into < 0) body.velocity -= dir * into;
        }

        /// <summary>
        /// Solid pairs get only OnCollisionEnter in this stub, while Unity also sends
        /// OnCollisionStay and OnCollisionExit to them.
        /// </summary>
        static void Notify(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                SendBoth(a, "OnTrigger" + phase, b);
                SendBoth(b, "OnTrigger" + phase, a);
            }
            else if (phase == "Enter")
            {
                SendBoth(a, "OnCollisionEnter", Describe(b, a));
                SendBoth(b, "OnCollisionEnter", Describe(a, b));
            }
        }

        static Collision Describe(Collider other, Collider self)
        {
            Rigidbody rb = other.attachedRigidbody;
            GameObject go = rb != null ? rb.gameObject : other.gameObject;
            Bounds x = other.bounds, y = self.bounds;
            Vector3 point = (Vector3.Scale(Vector3.one, Vector3.Lerp(x.ClosestPoint(y.center), y.ClosestPoint(x.center), 0.5f)));
            return new Collision { gameObject = go, collider = other, transform = go.transform, rigidbody = rb, contacts = new[] { new ContactPoint { point = point } } };
        }

        static void SendBoth(Collider c, string message, object arg)
        {
            if (!c || !c.gameObject.Live) return;
            foreach (Component m in c.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Send(m, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject && rb.gameObject.Live)
            {
                foreach (Component m in rb.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Send(m, message, arg);
            }
        }
    }
}
