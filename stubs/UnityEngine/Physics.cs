// Stand-in for the Unity engine's physics types. Not the engine: nothing is simulated; bodies keep
// the velocities that scripts give them, raycasts hit the colliders' bounds, and collision and
// trigger events come from the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bounds keep an axis-aligned box as a center and a full size, so min and max lie half the
    /// size either side of the center; raycasts test these boxes one axis at a time.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min { get { return center - size / 2f; } }
        public Vector3 max { get { return center + size / 2f; } }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The collider's own rigidbody, else the nearest one above it.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public BoxCollider()
        {
            size = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Only the transform's position is used here, unlike Unity, whose box bounds also follow
        /// the transform's rotation and scale.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point)
        {
            this.point = point;
        }

        public Vector3 point { get; private set; }
    }

    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity, params Vector3[] contactPoints)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contacts = contactPoints.Select(p => new ContactPoint(p)).ToArray();
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public ContactPoint[] contacts { get; private set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool isKinematic { get; set; }

        // As for a body of mass 1: an impulse or a velocity change at once, a force or an
        // acceleration over this frame.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            bool atOnce = mode == ForceMode.Impulse || mode == ForceMode.VelocityChange;
            velocity = velocity + (atOnce ? force : force * Time.deltaTime);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // This stub ignores the position, unlike Unity, which also adds a torque when the
            // position is off the centre of mass.
            AddForce(force, mode);
        }
    }

    public static class Physics
    {
        static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();

        // The nearest hit of the ray on the bounds of the active colliders that it enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var collider in Engine.Objects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()))
            {
                float distance;
                if (Enter(collider.bounds, origin, direction, out distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.point = origin + direction * distance;
                }
            }
            return nearest < float.MaxValue;
        }

        static bool Enter(Bounds bounds, Vector3 origin, Vector3 direction, out float distance)
        {
            float near = float.MinValue, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { bounds.min.x, bounds.min.y, bounds.min.z }, hi = { bounds.max.x, bounds.max.y, bounds.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] >= lo[i] && o[i] <= hi[i])
                        continue;
                    distance = 0f;
                    return false;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0f && near <= far;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (ignore)
                ignored.Add(Pair(collider1, collider2));
            else
                ignored.Remove(Pair(collider1, collider2));
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return ignored.Contains(Pair(collider1, collider2));
        }

        static Tuple<Collider, Collider> Pair(Collider a, Collider b)
        {
            return a.GetHashCode() <= b.GetHashCode() ? Tuple.Create(a, b) : Tuple.Create(b, a);
        }

        internal static void Clear()
        {
            ignored.Clear();
        }
    }
}
