using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnitySteer.Helpers;
using System;

[RequireComponent(typeof(Rigidbody))]
public abstract class TrafficVehicleBase : MonoBehaviour, IVehicle
{
    //
    // PUBLIC
    //

    // Basic physics.
    public TrafficInstance instance;

    public float speed;

    //
    // PROTECTED
    //    
    protected PathPoint m_prevPoint;

    protected PathPoint m_nextPoint;

    protected TrafficManager m_trafficManager;

    protected Transform m_transform;

    protected bool m_bIsVisible;
    
    //
    // PRIVATE
    //
    [SerializeField]
    private float m_length;

    private Vector3 m_v3TrafficPosition = Vector3.zero;

    [SerializeField]
    private float m_lastKnownRadius = 0.5f;

    private Vector3 m_lastKnownScale = Vector3.one;

    #region IVehicle
    public bool IsInNeighborhood(IVehicle other, float minDistance, float maxDistance, float cosMaxAngle)
    {
        return false;
    }

    public Vector3 GetSeekVector(Vector3 target, bool considerVelocity) { return target - Position;}
    

    public Vector3 GetSeekVector(Vector3 target) {  return GetSeekVector(target, true); }

    public Vector3 GetTargetSpeedVector(float targetSpeed)
    {
        return Vector3.zero;
    }

    public float PredictNearestApproachTime(IVehicle other)
    {
        return 0;
    }

    public float ComputeNearestApproachPositions(IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition)
    {
        ourPosition = Position;
        hisPosition = other.Position;

        return 0;
    }

    public float ComputeNearestApproachPositions(IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition, float ourSpeed, Vector3 ourForward)
    {
        ourPosition = Position;
        hisPosition = other.Position;

        return 0;
    }

    public bool CanMove { get { return true; } }

    /// <summary>
    /// We may change the force application model in the future thus we're limiting the access
    /// </summary>
    public float MaxForce { get { return 0; } }

    public float MaxSpeed { get { return speed; } }

    public IRadar Radar { get { return null; } }

    public float ArrivalRadius { get { return 0; } }

    /// <summary>
    /// Vehicle's target speed (in m/s).
    /// 
    /// We have to ignore the bubbles here and report our own idea so that steering
    /// can properly control.
    /// 
    /// Default value is max speed.
    /// </summary>
	public float Speed { get { return speed; } }

    public Vector3 Velocity
	{
		get{ return forward * speed; }
	}

	public Vector3 right
	{
		//Only right is mirrored over the bubble
		get { if (instance != null) return Mathf.Sign(instance.fLaneIndex)*Vector3.right; return Vector3.right; }
	}

	public Vector3 up
	{
		get { return Vector3.up; }
	}

	public Vector3 forward
	{
		//forward mirrored
		get { if (instance != null) return Mathf.Sign(instance.fLaneIndex) * Vector3.forward; return Vector3.forward; }
	}

    public Vector3 PredictFuturePosition(float predictionTime)
    {
        return Position + Velocity*predictionTime;
    }

    // Steering control and runtime data.
    public Vector3 Position
    {
        //This gives lane-based coordinates
        //Where 1 equals to the closer lane boundary, lane index gets negativ in different direction
        //Along a bubble x and y stay the same, while z is the member index in the bubble path
        //The member index starts at 0 and ends at some value > 1
        //It needs to be mirrored over the bubble, where the traffic positions are meter based.
        //This way we can append them properly to the traffic hurdle list
        get
        {
            return m_v3TrafficPosition;
        }

        set
        {
            if (instance != null)
            {
                var v3Pos = value - ScaledCenter;

                instance.fLaneIndex = v3Pos.x;
                instance.fBubblePathIndex = (v3Pos.z + 1) - instance.bubble.nGlobalBubbleIndex*m_trafficManager.PathIndexPerBubble;
                m_v3TrafficPosition = value;
            }
        }
    }
    public Vector3 Center
    {
        get;
        set;
    }

    public float Radius
    {
        get { return m_lastKnownRadius; }
    }
    public float Length
    {
        get { return m_length; }
    }
    public Vector3 ScaledCenter
    {
        get { return Vector3.Scale(Center, m_lastKnownScale); }
    }
    public float ScaledRadius
    {
        get { return Radius * Mathf.Max(m_lastKnownScale.x, m_lastKnownScale.y, m_lastKnownScale.z); }
    }
    public float SquaredRadius
    {
        get
        {
            float scaledRadius = ScaledRadius;
            return scaledRadius * scaledRadius;
        }
    }
    public float ScaledLength
    {
        get { return Length * m_lastKnownScale.z; }
    }
    public float SquaredLength
    {
        get
        {
            float scaledLength = ScaledLength;
            return scaledLength * scaledLength;
        }
    }

    GameObject IVehicle.gameObject
    {
        get { return gameObject; }
    }
    #endregion

    public bool IsVisible()
    {
        return m_bIsVisible;
    }

    public abstract void SetVisible(bool bIsVisible);

    void Awake()
    {
        // try to get traffic manager field, if not available, die.
        m_trafficManager = GameSingleton.Instance.trafficManager;
        if (!m_trafficManager)
        {
            Debug.LogError("No traffic manager found!!", gameObject);
            Destroy(this);
            return;
        }
        m_transform = transform;
    }

    void Start()
    {
        Rigidbody rb = rigidbody;
        rb.isKinematic = true;
        rb.useGravity = false;
    }

	protected virtual void OnDestroy()
	{
		instance = null;
		m_prevPoint = null;
		m_nextPoint = null;
		m_trafficManager = null;
		m_transform = null;
	}

    protected virtual void FixedUpdate()
    {
        UpdateWorldVehicle();
        UpdateTrafficVehicle();
    }

    protected void UpdateTrafficVehicle()
    {
        //Sorting the vehicles and filling the hurdle hit object
        //needs them to be mirrored over the bubble

        if (instance != null)
        {
            if (instance.visual != null)
            {
                //We need the visual here, to update our position
                Transform refTransform = instance.visual.transform;
                Vector3 v3LocalPos = m_transform.InverseTransformPoint(refTransform.position);
                
                //Lane index is on the x axis
                float fLaneIndex = Vector3.Dot(v3LocalPos, right) / GameContext.LANE_WIDTH;

                //Bubble index is the distance along the inversed forward axis
                //We can compute the forward vector without Sign(lane index) mirroring, but inverse transform point does the mirroring.
                float fPathIndex = Vector3.Dot(v3LocalPos, forward)*GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;

                Center = new Vector3(fLaneIndex, 0, fPathIndex);

                m_lastKnownScale = refTransform.lossyScale;
            }
            else
            {
				Center = Vector3.zero;
				m_lastKnownScale = Vector3.one;
            }

            ComputeTrafficPosition();
        }
    }

    void ComputeTrafficPosition()
    {
        //Add the bubble index to the z value, traffic cars always stay in their frame
        m_v3TrafficPosition = new Vector3(instance.fLaneIndex, 0, instance.fBubblePathIndex - 1 + instance.bubble.nGlobalBubbleIndex * m_trafficManager.PathIndexPerBubble) + ScaledCenter;
    }

    protected void UpdateWorldVehicle()
    {
        //Updates all points that this traffic vehicles is currently linking
        //At its lane offset and at its forward facing direction
        //Will do so only if we are confident that the path is built already

        if (instance != null)
        {
            IList<PathPoint> refBubblePoints = instance.bubble.pathPoints;
            if (refBubblePoints != null)
            {
                int nPathIndex = (int)instance.fBubblePathIndex;

                if (nPathIndex <= 0 || nPathIndex >= refBubblePoints.Count - 1)
                {
                    Debug.LogError("UpdateWorldVehicle nPathIndex " + nPathIndex + " / " + refBubblePoints.Count);
                    return;
                }

                m_prevPoint = refBubblePoints[nPathIndex];
                m_nextPoint = refBubblePoints[nPathIndex + 1];

                UpdateWorldPosition(nPathIndex);
                UpdateWorldRotation(nPathIndex);
            }
        }
    }

    private void UpdateWorldPosition(int nPathIndex)
    {
        if (nPathIndex < 0)
        {
            Debug.LogError("UpdatePosition: invalid bubble path index.");
            return;
        }

        float bubbleFrac = instance.fBubblePathIndex - nPathIndex;

        m_transform.position = instance.bubble.v3Position + Vector3.Lerp(ComputeRelativePosition(m_prevPoint), ComputeRelativePosition(m_nextPoint), bubbleFrac);
    }

    private void UpdateWorldRotation(int nPathIndex)
    {
        float bubbleFrac = instance.fBubblePathIndex - nPathIndex;

        float fMirrorSign = Mathf.Sign(instance.fLaneIndex);

        m_transform.rotation = Quaternion.LookRotation(Vector3.Lerp(fMirrorSign * m_prevPoint.v3Tangent, fMirrorSign * m_nextPoint.v3Tangent, bubbleFrac), Vector3.Lerp(m_prevPoint.v3Normal, m_nextPoint.v3Normal, bubbleFrac));
    }

    private Vector3 ComputeRelativePosition(PathPoint pathPoint)
    {
        var laneOffset = GameContext.LANE_WIDTH * instance.fLaneIndex;

        // Place the vehicle on the road in the lane specified by laneofset. 
        return pathPoint.v3Position - laneOffset * pathPoint.v3Left;
    }
}
