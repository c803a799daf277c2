// Stand-in for Unity's physics: box colliders as world AABBs, rays and overlaps against them, rigidbodies
// moved by their velocity each step (no gravity, no collision response), and contact messages for
// overlapping pairs where one side has a Rigidbody (a non-kinematic one for collisions).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }

        // The Rigidbody on this object or the nearest parent, as Unity attaches it.
        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.TryGetComponent(out Rigidbody rb)) return rb;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Vector3 x = q * new Vector3(half.x, 0, 0), y = q * new Vector3(0, half.y, 0), z = q * new Vector3(0, 0, half.z);
                var extents = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
                return new Bounds(transform.TransformPoint(center), extents * 2);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1;

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
            // Velocity changes at once here, while Unity collects the force and applies it to
            // velocity only during the next physics step.
            velocity += force;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -1;
        private static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(ray, maxDistance, layerMask, queryTriggerInteraction).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        /// <summary>
        /// The sphere is tested against each collider's axis-aligned world bounds, so this can
        /// return a rotated box that Unity would not return, since Unity tests the box's own shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask, QueryTriggerInteraction.UseGlobal).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        // Hits nearest first; a collider holding the ray's origin is not hit.
        private static IEnumerable<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, query))
            {
                Bounds b = c.bounds;
                // Rays are tested against the same axis-aligned bounds and not against the
                // oriented box Unity uses, so a rotated box is hit over a larger area and at a
                // nearer point.
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d });
            }
            return hits.OrderBy(h => h.distance);
        }

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0
                && !(c.isTrigger && query == QueryTriggerInteraction.Ignore));

        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic) rb.transform.position += rb.velocity * deltaTime;

            Collider[] all = Colliders(DefaultRaycastLayers, QueryTriggerInteraction.Collide).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.body, rb = b.body;
                    if ((a.isTrigger || b.isTrigger ? ra != null || rb != null : ra?.isKinematic == false || rb?.isKinematic == false) && ra != rb && !ignored.Contains((a, b)) && a.bounds.Intersects(b.bounds))
                        now.Add(contacts.Contains((b, a)) ? (b, a) : (a, b));
                }
            foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts) if (!now.Contains(pair)) Send(pair, "Exit");
            contacts = now;
        }

        private static void Send((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Engine.SendToObject(pair.a.gameObject, message, trigger ? pair.b : new Collision(pair.b));
            Engine.SendToObject(pair.b.gameObject, message, trigger ? pair.a : new Collision(pair.a));
        }
    }
}
