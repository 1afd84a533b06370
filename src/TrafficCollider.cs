#region Using Directives


using UnityEngine;

#endregion

/// <summary>
/// MonoBehaviour component to be added to a collider who wants to fire collider
/// enter events.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Crazy Cars/Traffic/Traffic Collider")]
public class TrafficCollider : MonoBehaviour, ICutSceneable
{
    #region Delegates

    public delegate void CollisionEnterDelegate(TrafficVehicleBase vehicle);

    #endregion

    #region Events

    public event CollisionEnterDelegate CollisionEnterEvent;

    #endregion

    #region Private Variables

    private TrafficVehicleBase m_vehicle = null;
    private Transform m_transform = null;
    public float m_fColliderWidth;
    public bool reduceImpact = true;

    #endregion

    #region Public Properties

    public bool bUsedInCutScene
    {
        get;
        set;
    }

    public Vector3[] v3PrevFrameVelocity
    {
        get;
        private set;
    }

    public Vector3[] v3PrevFrameAngularV
    {
        get;
        private set;
    }

    public Vector3[] v3PrevFramePosition
    {
        get;
        private set;
    }

    public Quaternion[] qPrevFrameRotation
    {
        get;
        private set;
    }

    /// <summary>
    /// Use this accessor to get the rigidbody for this vehicle as well as its
    /// composition parts.
    /// </summary>
    public TrafficVehicleBase vehicle
    {
        get
        {
            return m_vehicle;
        }
        set
        {
            if (m_vehicle != value)
            {
                m_vehicle = value;

                // it would never make sense for a vehicle's center of mass
                // to be offsetted from its local origin.
                this.rigidbody.centerOfMass = Vector3.zero;
            }
        }
    }

    #endregion
}
