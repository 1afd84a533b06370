// Stand-in for UnityEngine's Rigidbody, ConstantForce and Joint (the real engine is not available here): explicit integration of forces, gravity and drag; a joint keeps its body at the pose it had to the connected body, with the velocity of that motion.
namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        Vector3 m_centerOfMass, m_accel, m_angAccel;
        bool m_sleeping;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }

        public Vector3 centerOfMass { get { return m_centerOfMass; } set { m_centerOfMass = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_centerOfMass); } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_accel += force / mass; break;
                case ForceMode.Acceleration: m_accel += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        // Inertia taken as the mass.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            m_sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_angAccel += torque / mass; break;
                case ForceMode.Acceleration: m_angAccel += torque; break;
                case ForceMode.Impulse: angularVelocity += torque / mass; break;
                default: angularVelocity += torque; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = center - from;
            float dist = (center - explosionPosition).magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float f = explosionRadius > 0 ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
            AddForce(d.sqrMagnitude > 0 ? d.normalized * f : Vector3.up * f, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

        internal void Integrate(float dt)
        {
            ConstantForce cf = GetComponent<ConstantForce>();
            if (cf != null && cf.enabled)
            {
                AddForce(cf.force + transform.TransformDirection(cf.relativeForce));
                AddTorque(cf.torque + transform.TransformDirection(cf.relativeTorque));
            }
            if (isKinematic || m_sleeping) { m_accel = m_angAccel = Vector3.zero; return; }
            Vector3 acc = m_accel + (useGravity ? Physics.gravity : Vector3.zero);
            velocity = (velocity + acc * dt) * Mathf.Clamp01(1f - drag * dt);
            angularVelocity = (angularVelocity + m_angAccel * dt) * Mathf.Clamp01(1f - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            m_accel = m_angAccel = Vector3.zero;
            int c = (int)constraints;
            for (int i = 0; i < 3; i++)
            {
                if ((c & (2 << i)) != 0) { Vector3 v = velocity; v[i] = 0; velocity = v; }
                if ((c & (16 << i)) != 0) { Vector3 w = angularVelocity; w[i] = 0; angularVelocity = w; }
            }
            // The body moves by its velocity with no contact response, unlike Unity, where
            // colliders stop or deflect it.
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, torque, relativeTorque;
    }

    public class Joint : Component
    {
        /// <summary>
        /// The anchor is kept but never read in this stub, unlike Unity, where it sets the point
        /// the joint acts around.
        /// </summary>
        public Vector3 anchor;
        Rigidbody m_connected;
        bool m_captured;
        Vector3 m_relPos, m_stepStart;
        Quaternion m_relRot;

        public Rigidbody connectedBody { get { return m_connected; } set { m_connected = value; m_captured = false; } }

        // The pose relative to the connected body is taken at the first step after connecting, then held.
        internal void Capture()
        {
            m_stepStart = transform.position;
            if (m_captured || m_connected == null) return;
            m_relPos = m_connected.transform.InverseTransformPoint(transform.position);
            m_relRot = Quaternion.Inverse(m_connected.transform.rotation) * transform.rotation;
            m_captured = true;
        }

        // As the solver leaves it, the body's velocity is its motion over the step (the connected body may be moved by its transform).
        internal void Follow(float dt)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (!m_captured || m_connected == null || !gameObject.active || rb == null || rb.isKinematic) return;
            Transform ct = m_connected.transform;
            transform.position = ct.TransformPoint(m_relPos);
            transform.rotation = ct.rotation * m_relRot;
            rb.velocity = (transform.position - m_stepStart) / dt;
            rb.angularVelocity = m_connected.angularVelocity;
        }
    }
}
