// Stand-in for the Unity engine: plain physics, not a physics engine. A Rigidbody falls by gravity when it uses it, moves by its velocity, and AddForce changes the velocity; a body on wheels stays on the ground and its braked wheels slow it;
// casts test the active colliders' bounds; overlaps raise the trigger and collision messages. There is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
        public Vector3 centerOfMass;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += f / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * f, mode);
        /// <summary>
        /// Modes other than Force divide by mass and leave out the time step. Unity instead goes
        /// through the inertia tensor, Acceleration ignores mass, and VelocityChange adds the value
        /// as is.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += mode == ForceMode.Force ? t / mass * Time.fixedDeltaTime : t / mass; }
        public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * t, mode);
        /// <summary>
        /// The position is ignored, so the offset yields no torque, unlike Unity, which also turns
        /// the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force) => AddForce(f, mode);
        /// <summary>
        /// The upward modifier is ignored, unlike Unity, which uses it to lift bodies.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 pos, float radius, float up = 0, ForceMode mode = ForceMode.Force)
        {
            var d = transform.position - pos;
            if (radius > 0 && d.magnitude > radius) return;
            AddForce(d.normalized * force * (radius > 0 ? 1 - d.magnitude / radius : 1), mode);
        }
        /// <summary>
        /// Sets the transform at once, whereas Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() => velocity == Vector3.zero;
        /// <summary>
        /// Returns the body's linear velocity for any point, while Unity adds the spin from the
        /// angular velocity about the centre of mass.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 p) => velocity;
    }

    public class PhysicMaterial : Object { public float dynamicFriction, staticFriction, bounciness; }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material, sharedMaterial;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 LocalSize => Vector3.one;
        internal virtual Vector3 LocalCenter => Vector3.zero;
        public Bounds bounds
        {
            get
            {
                // The box is not rotated, so a rotated collider keeps its unrotated extents,
                // unlike Unity, whose bounds enclose the rotated shape.
                var s = Vector3.Scale(transform.lossyScale, LocalSize);
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        /// <summary>
        /// Gives the nearest point on the axis-aligned box, not on the collider's true shape as in
        /// Unity.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        internal virtual bool Cast(Ray ray, float radius, out float distance)
        {
            var b = bounds;
            b.extents += new Vector3(radius, radius, radius);
            return Physics.RayBox(ray, b, out distance);
        }
        public bool Raycast(Ray ray, out RaycastHit hit, float max)
        {
            hit = default;
            if (!Cast(ray, 0, out var d) || d > max) return false;
            // The normal is the reversed ray direction, not the surface normal that Unity reports.
            hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this, normal = -ray.direction };
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalSize => size;
        internal override Vector3 LocalCenter => center;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
        internal override Vector3 LocalCenter => center;
        internal override bool Cast(Ray ray, float extra, out float distance)
        {
            var c = transform.TransformPoint(center);
            var s = transform.lossyScale;
            var r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) + extra;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = 0;
            if (disc < 0) return false;
            var sq = Mathf.Sqrt(disc);
            distance = -b - sq;
            if (distance < 0) distance = -b + sq;
            if (distance < 0) return false;
            if (q < 0) distance = 0;
            return true;
        }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f, height = 2; public int direction = 1;
        /// <summary>
        /// The direction field is never read, so the capsule always stands along Y, unlike Unity,
        /// where it picks the axis.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
        internal override Vector3 LocalCenter => center;
    }
    public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }
    public class TerrainCollider : Collider { }

    [Serializable]
    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct WheelHit { public Vector3 point, normal, forwardDir, sidewaysDir; public float force, forwardSlip, sidewaysSlip; public Collider collider; }
    [Serializable]
    public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

    /// <summary>Holds its values and counts as grounded: it holds its body on the ground, and its brake torque slows it.</summary>
    public class WheelCollider : Collider
    {
        public float radius = 0.5f, suspensionDistance = 0.3f, mass = 20, wheelDampingRate = 0.25f, forceAppPointDistance;
        public float motorTorque, brakeTorque, steerAngle;
        public Vector3 center;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000, damper = 4500, targetPosition = 0.5f };
        public WheelFrictionCurve forwardFriction, sidewaysFriction;
        public bool isGrounded => true;
        /// <summary>
        /// Reports the motor torque, whereas Unity reports the wheel's rotation speed.
        /// </summary>
        public float rpm => motorTorque;
        internal override Vector3 LocalSize => new Vector3(0.1f, radius * 2, radius * 2);
        internal override Vector3 LocalCenter => center;
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.TransformPoint(center); quat = transform.rotation; }
        public bool GetGroundHit(out WheelHit hit) { hit = new WheelHit { point = transform.position - transform.up * radius, normal = Vector3.up }; return true; }
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelow, int stepsAbove) { }
    }

    public class Joint : Component { public Rigidbody connectedBody; public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity; }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Vector2 textureCoord => Vector2.zero;
    }
    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation;
    }
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int i) => contacts[i];
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 1 << 2;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); } }
        /// <summary>
        /// Does nothing, so the two colliders still raise messages, unlike Unity, which stops
        /// contacts between them.
        /// </summary>
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }

        static IEnumerable<Collider> Active() =>
            GameObject.all.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed);

        internal static bool RayBox(Ray ray, Bounds b, out float distance)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], mn = b.min[i], mx = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < mn || o > mx) return false; continue; }
                float t1 = (mn - o) / d, t2 = (mx - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }

        static bool Cast(Ray ray, float radius, out RaycastHit hit, float max, int mask, QueryTriggerInteraction q)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (var c in Active())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) continue;
                // As in the engine, a cast does not see a collider that it starts inside.
                if (c.Cast(ray, radius, out var d) && d > 0 && d <= max && d < best)
                {
                    best = d;
                    var p = ray.GetPoint(d);
                    // The normal points from the box centre to the hit point rather than being the
                    // surface normal as in Unity.
                    hit = new RaycastHit { point = p, distance = d, collider = c, normal = (p - c.bounds.center).normalized };
                }
            }
            return best < float.PositiveInfinity;
        }

        public static bool Raycast(Vector3 origin, Vector3 dir, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(new Ray(origin, dir), 0, out _, max, mask, q);
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(new Ray(origin, dir), 0, out hit, max, mask, q);
        public static bool Raycast(Ray ray, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(ray, 0, out hit, max, mask, q);
        public static bool Raycast(Ray ray, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => Cast(ray, 0, out _, max, mask, QueryTriggerInteraction.UseGlobal);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 dir, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(new Ray(origin, dir), radius, out hit, max, mask, q);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers) => Cast(ray, radius, out hit, max, mask, QueryTriggerInteraction.UseGlobal);
        public static bool Linecast(Vector3 a, Vector3 b, int mask = DefaultRaycastLayers) => Cast(new Ray(a, b - a), 0, out _, (b - a).magnitude, mask, QueryTriggerInteraction.UseGlobal);
        public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit, int mask = DefaultRaycastLayers) => Cast(new Ray(a, b - a), 0, out hit, (b - a).magnitude, mask, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 dir, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
        {
            var ray = new Ray(origin, dir);
            // Like Cast, it skips a collider that holds the ray's origin.
            return Active().Where(c => (mask & (1 << c.gameObject.layer)) != 0).Select(c => c.Cast(ray, 0, out var d) && d > 0 && d <= max ? new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c } : (RaycastHit?)null)
                .Where(h => h.HasValue).Select(h => h.Value).OrderBy(h => h.distance).ToArray();
        }
        /// <summary>
        /// The trigger option is ignored, so triggers always count, whereas Unity applies it.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 p, float r, int mask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Active().Where(c => (mask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(p) <= r * r).ToArray();
        public static bool CheckSphere(Vector3 p, float r, int mask = DefaultRaycastLayers) => OverlapSphere(p, r, mask).Length > 0;

        /// <summary>One physics step: bodies fall by gravity when they use it and move by their velocity, then overlaps raise the trigger and collision messages.</summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in GameObject.all.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || dt <= 0) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                if (rb.drag > 0) rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                var wheels = rb.GetComponentsInChildren<WheelCollider>();
                float brake = wheels.Sum(w => w.brakeTorque / w.radius) / rb.mass * dt;
                var flat = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                if (wheels.Length > 0) rb.velocity = flat;
                if (brake > 0 && flat.sqrMagnitude > 0) rb.velocity -= flat * Mathf.Min(1, brake / flat.magnitude);
                rb.transform.position += rb.velocity * dt;
                // Constraints, freezeRotation, angularDrag and maxAngularVelocity are never read,
                // so frozen axes still move, unlike Unity.
                if (rb.angularVelocity.sqrMagnitude > 0) rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * rb.transform.rotation;
            }
            var cols = Active().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add(a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a));
                }
            foreach (var p in now) if (!touching.Contains(p)) Notify(p.Item1, p.Item2, true);
            foreach (var p in touching) if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Notify(p.Item1, p.Item2, false);
            touching = now;
        }

        static void Notify(Collider a, Collider b, bool enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            void Send(Collider self, Collider other)
            {
                var targets = new List<GameObject> { self.gameObject };
                var rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
                object arg;
                if (trigger) arg = other;
                else
                {
                    var p = other.ClosestPoint(self.bounds.center);
                    arg = new Collision
                    {
                        collider = other,
                        relativeVelocity = (self.attachedRigidbody?.velocity ?? Vector3.zero) - (other.attachedRigidbody?.velocity ?? Vector3.zero),
                        contacts = new[] { new ContactPoint { point = p, normal = (self.bounds.center - p).normalized, thisCollider = self, otherCollider = other } }
                    };
                }
                // Only enter and exit are sent, whereas Unity also sends the Stay messages on each
                // step while a pair overlaps.
                var msg = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : (enter ? "OnCollisionEnter" : "OnCollisionExit");
                foreach (var g in targets)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.isActiveAndEnabled) Lifecycle.Call(mb, msg, arg);
            }
            Send(a, b);
            Send(b, a);
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() => corners = new Vector3[0];
    }
    public struct NavMeshHit { public Vector3 position, normal; public float distance; public bool hit; }
    /// <summary>Paths are the straight line between the two points; SamplePosition returns the point itself.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool CalculatePath(Vector3 from, Vector3 to, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { from, to };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public static bool SamplePosition(Vector3 p, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = p, hit = true };
            return true;
        }
    }
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120, stoppingDistance, radius = 0.5f;
        public Vector3 destination { get; set; }
        public bool isStopped { get; set; }
        /// <summary>
        /// Only stores the destination, so the agent never moves, unlike Unity, where it follows a
        /// path at its speed.
        /// </summary>
        public bool SetDestination(Vector3 d) { destination = d; return true; }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour { public bool carving; public Vector3 size = Vector3.one, center; }
}
