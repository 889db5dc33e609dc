// Stand-in for the Unity engine: plain physics (gravity, axis-aligned boxes, sphere casts, triggers). Headless, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);
        public static Vector3 gravity = DefaultGravity;
        // Collider pairs that overlapped in the previous step.
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Every box is axis-aligned in world space; the sphere is swept as a ray against the box
        // grown by the radius. Boxes the sphere already overlaps at the origin are ignored.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider col in Colliders())
            {
                Vector3 c, h;
                if (d.sqrMagnitude == 0 || (layerMask & (1 << col.go.layer)) == 0 || !col.Box(out c, out h)) continue;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float lo = c[i] - h[i] - radius, hi = c[i] + h[i] + radius;
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        miss = origin[i] <= lo || origin[i] >= hi;
                        continue;
                    }
                    float t1 = (lo - origin[i]) / d[i], t2 = (hi - origin[i]) / d[i];
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        axis = i;
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || axis < 0 || near > far || near <= 0 || near > maxDistance || (found && near >= hitInfo.distance)) continue;
                // Face normal of the expanded box on the entry axis, against the direction.
                float sign = d[axis] > 0 ? -1f : 1f;
                Vector3 normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                found = true;
                hitInfo.distance = near;
                hitInfo.normal = normal;
                hitInfo.point = origin + d * near - normal * radius;
                hitInfo.collider = col;
                hitInfo.transform = col.transform;
            }
            return found;
        }

        // Enabled colliders on objects active in hierarchy.
        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.activeInHierarchy) list.AddRange(Array.FindAll(go.GetComponents<Collider>(), c => c.enabled));
            }
            return list;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Rigidbody rb = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (rb != null && !rb.isKinematic) rb.Move(dt);
            }
            List<Collider> cols = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (Collider a in cols)
            {
                Vector3 ca, ha;
                if (a.go.GetComponent<Rigidbody>() == null || !a.Box(out ca, out ha)) continue;
                foreach (Collider b in cols)
                {
                    Vector3 cb, hb;
                    if (b.go == a.go || !b.Box(out cb, out hb) || Math.Abs(ca.x - cb.x) >= ha.x + hb.x
                        || Math.Abs(ca.y - cb.y) >= ha.y + hb.y || Math.Abs(ca.z - cb.z) >= ha.z + hb.z) continue;
                    // One key per pair, whichever order saw it first.
                    (Collider, Collider) key = touching.Contains((b, a)) || now.Contains((b, a)) ? (b, a) : (a, b);
                    if (now.Add(key) && !touching.Contains(key)) entered.Add(key);
                }
            }
            touching = now;
            // Overlapping pairs only ever get OnTriggerEnter, whether or not isTrigger is set, and
            // nothing stops bodies from moving through each other. Unity resolves solid contacts
            // and sends OnCollision messages for them, and it also sends OnTriggerStay and
            // OnTriggerExit.
            foreach ((Collider a, Collider b) in entered)
            {
                if (a && b && a.go.activeInHierarchy && b.go.activeInHierarchy)
                {
                    Enter(a.go, b);
                    Enter(b.go, a);
                }
            }
        }

        static void Enter(GameObject go, Collider other) => Array.ForEach(go.GetComponents<MonoBehaviour>(), s => Engine.Send(s, "OnTriggerEnter", other));
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform;
    }

    public static class LayerMask
    {
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        // Each new name gets the next free number from 8 up.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                // Unity returns -1 for a name that is not set up as a layer. This stub hands out a
                // new layer number instead.
                layer = 8 + layers.Count;
                layers.Add(layerName, layer);
            }
            return layer;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;

        internal void Move(float dt)
        {
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            transform.position += velocity * dt;
            Vector3 spin = angularVelocity;
            float rate = Math.Min(spin.magnitude, maxAngularVelocity);
            if (rate > 0)
            {
                transform.rotation = Quaternion.AngleAxis(rate * dt * Mathf.Rad2Deg, spin) * transform.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // World-space axis-aligned box: centre and half extents; false for a shape without one.
        internal virtual bool Box(out Vector3 centre, out Vector3 half)
        {
            centre = half = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override bool Box(out Vector3 centre, out Vector3 half)
        {
            Vector3 s = Vector3.Mul(size, transform.lossyScale) / 2f;
            centre = transform.position + center;
            half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return true;
        }
    }
}
