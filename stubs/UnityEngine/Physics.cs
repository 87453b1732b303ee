// Stands in for UnityEngine's physics types: Collider and BoxCollider (bounds and the ray test done for
// real on the box), Physics.Raycast/RaycastAll (the nearest/every such collider on the ray), Ray, RaycastHit, Bounds,
// LayerMask, Rigidbody2D and its enums (values held only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        // the distance along the ray to where it enters the box (slab test)
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
            }
            distance = Math.Max(tmin, 0f);
            return tmax >= tmin && tmax >= 0f;
        }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    /// <summary>
    /// Only point, distance and collider are filled in here. Unity's RaycastHit also reports the
    /// surface normal, the transform, the rigidbody and more.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only the built-in layer names are known. A layer defined in the project's settings gives
        /// -1 here, while Unity gives its number.
        /// </summary>
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static int NameToLayer(string layerName) { return names.IndexOf(layerName); }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // the nearest enabled collider on an active object of the mask's layers that the ray enters
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
                if (hitInfo.collider == null || hit.distance < hitInfo.distance) hitInfo = hit;
            return hitInfo.collider != null;
        }

        // every such collider that the ray enters, in no particular order
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Engine.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
            }
            return hits.ToArray();
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            // A ray that starts inside a box still hits it here, at distance 0, because
            // IntersectRay accepts tmin < 0 <= tmax. Unity's Physics.Raycast does not report
            // colliders that contain the ray's origin.
            if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The ray is tested against this axis-aligned world box, so a rotated BoxCollider acts as
        /// its unrotated bounds. Unity tests the oriented box itself.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 worldSize = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z));
                return new Bounds(transform.TransformPoint(center), worldSize);
            }
        }
    }

    /// <summary>
    /// Only rotation is simulated in this stub. drag, gravityScale, interpolation and the position
    /// constraints are stored but never read, while Unity's body also moves under gravity and
    /// forces.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public float angularVelocity;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public RigidbodyInterpolation2D interpolation;
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;

        public void AddTorque(float torque, ForceMode2D mode)
        {
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
            // The torque is divided by mass, whereas Box2D divides it by the body's rotational
            // inertia, which depends on the attached shapes. For example, an impulse of 2 on a
            // mass of 1 adds 2 * Rad2Deg, about 114.6 degrees a second.
            angularVelocity += (mode == ForceMode2D.Impulse ? torque : torque * Time.fixedDeltaTime) / mass * Mathf.Rad2Deg;
        }

        // one physics step: turn by the angular velocity, which angular drag slows as Box2D damps it
        internal override void Tick(float deltaTime)
        {
            if (!simulated || angularVelocity == 0f) return;
            transform.Rotate(0f, 0f, angularVelocity * deltaTime);
            angularVelocity *= 1f / (1f + deltaTime * angularDrag);
            // The spin stops in the first step it drops under 2 degrees a second, whatever
            // sleepMode says. Box2D puts a body to sleep only after it has stayed slow for a
            // while.
            if (Math.Abs(angularVelocity) < 2f) angularVelocity = 0f;
        }
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum RigidbodySleepMode2D
    {
        NeverSleep = 0,
        StartAwake = 1,
        StartAsleep = 2
    }
}
