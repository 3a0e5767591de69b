// Stand-in for Unity's physics and camera: colliders, rigidbodies (moved by the frame loop, no
// gravity or collisions), raycasts against box, sphere and capsule colliders, and a perspective
// camera of fixed field of view on Screen.width x Screen.height.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Tests rays against box, sphere and capsule shapes. Each shape is solved in its collider's
    /// own space and mapped back to world space, so distances are measured in world units. The
    /// camera maps between screen pixels and world space with a focal length taken from the field
    /// of view and Screen.height.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        /// <summary>Distance along a ray in the collider's own space, or -1 for a miss.</summary>
        internal abstract float IntersectLocal(Vector3 origin, Vector3 direction);

        internal abstract bool ContainsLocal(Vector3 point);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override float IntersectLocal(Vector3 o, Vector3 d)
        {
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) return -1;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }

        internal override bool ContainsLocal(Vector3 p)
        {
            Vector3 r = p - center;
            return Math.Abs(r.x) <= size.x / 2 && Math.Abs(r.y) <= size.y / 2 && Math.Abs(r.z) <= size.z / 2;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float IntersectLocal(Vector3 o, Vector3 d) { return Sphere(o, d, center, radius); }

        internal override bool ContainsLocal(Vector3 p) { return (p - center).sqrMagnitude <= radius * radius; }

        internal static float Sphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float a = Vector3.Dot(d, d), b = Vector3.Dot(oc, d), k = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - a * k;
            if (disc < 0) return -1;
            float t = (-b - Mathf.Sqrt(disc)) / a;
            return t >= 0 ? t : -1;
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        Vector3 Axis { get { return direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up; } }

        float HalfSegment { get { return Math.Max(0, height / 2 - radius); } }

        internal override float IntersectLocal(Vector3 o, Vector3 d)
        {
            Vector3 axis = Axis;
            float h = HalfSegment, best = -1;
            foreach (var end in new[] { center + axis * h, center - axis * h })
            {
                float t = SphereCollider.Sphere(o, d, end, radius);
                if (t >= 0 && (best < 0 || t < best)) best = t;
            }
            // The cylinder between the two caps.
            Vector3 oc = o - center;
            Vector3 dp = d - axis * Vector3.Dot(d, axis), op = oc - axis * Vector3.Dot(oc, axis);
            float a = Vector3.Dot(dp, dp), b = Vector3.Dot(op, dp), k = Vector3.Dot(op, op) - radius * radius;
            float disc = b * b - a * k;
            if (a > 1e-8f && disc >= 0)
            {
                float t = (-b - Mathf.Sqrt(disc)) / a;
                if (t >= 0 && Math.Abs(Vector3.Dot(oc + d * t, axis)) <= h && (best < 0 || t < best)) best = t;
            }
            return best;
        }

        internal override bool ContainsLocal(Vector3 p)
        {
            Vector3 r = p - center;
            float along = Mathf.Clamp(Vector3.Dot(r, Axis), -HalfSegment, HalfSegment);
            return (r - Axis * along).sqrMagnitude <= radius * radius;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The layer names are a fixed table here rather than the project's layer settings, so
        /// GetMask knows only these names and skips any other.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Zombies" };

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int i = Array.IndexOf(names, n);
                if (i >= 0) mask |= 1 << i;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components.OfType<Collider>())
                {
                    if (!c.enabled || (c.isTrigger && !queriesHitTriggers)) continue;
                    Transform t = c.transform;
                    // Because the ray is mapped into the collider's own space, a non-uniform scale
                    // stretches a sphere or capsule into an oval shape, whereas Unity keeps them
                    // round and scales the radius by the largest axis.
                    Vector3 o = t.InverseTransformPoint(ray.origin);
                    if (c.ContainsLocal(o)) continue;
                    Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                    float local = c.IntersectLocal(o, d);
                    if (local < 0) continue;
                    Vector3 point = t.TransformPoint(o + d * local);
                    float distance = Vector3.Distance(ray.origin, point);
                    if (distance <= maxDistance && distance < best)
                    {
                        best = distance;
                        hitInfo = new RaycastHit { collider = c, point = point, distance = distance };
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Engine.objects.Where(o => o && o.activeInHierarchy && o.tag == "MainCamera")
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float Focal { get { return Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, Focal);
            // The ray starts at the camera's position, whereas Unity starts it on the near
            // clipping plane.
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>Screen pixels, and in z the distance in front of the camera (negative behind).</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(float.NaN, float.NaN, 0);
            float f = Focal / local.z;
            return new Vector3(Screen.width / 2f + local.x * f, Screen.height / 2f + local.y * f, local.z);
        }
    }
}
