/*
 * Drives one computer-controlled car in two spaces: a traffic space, where x is a lane index and z
 * a path index along road sections called bubbles, and the world, where the car and its separate
 * physics visual are placed. InitInstance must run first: it sets the traffic manager that
 * FixedUpdate needs and places the visual. Each fixed step blends the lane toward its target, then
 * either runs full steering while the traffic manager reports the car inside traffic or just
 * advances the path index at MaxSpeed. The Position, right, up and forward overrides make the
 * steering base class work in traffic space rather than on the transform.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Crazy Cars/AI/Steering")]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SteerForPathSimplified))]
[RequireComponent(typeof(SteerForContainment))]
public class SteeringAI : lwSteer_AutonomousVehicle, IAI
{
	public float targetLaneIndex = 0.5f;
	public float m_fMaxOffsetLaneIndex = 2f;
	public bool m_bClampLaneIndex = true;
	public float startPathIndex = 10f;
	public AIVisual visual;
	public float m_fTargetLaneCoef = 1f;
	public float m_fTargetHeight;
	public FF_EnemyBase m_enemyBase;
	public bool m_bDirectChangeLaneIndex;
	public bool m_bAmIBoss;
	private Quaternion m_trafficRotation = Quaternion.identity;
	private float m_fLastUpdateTime;
	private int m_nFixedUpdateCount;
	public bool m_bDebugSetTrafficBubble;
	private PathPoint m_prevPoint;
	private PathPoint m_nextPoint;
	private SteerForContainment m_steerForContainment;
	private SteerForPathSimplified m_steerForPath;
	private TrafficManager m_trafficManager;
	private TrafficPathway m_pathway;
	private bool m_isInsideTraffic;
	[SerializeField]
	private float m_laneOffset;

	/// <summary>
	/// Setting a different pathway also hands it to the path-following behaviour, so Awake fetches
	/// that component before assigning.
	/// </summary>
	public TrafficPathway Pathway
	{
		get
		{
			return m_pathway;
		}
		set
		{
			if (m_pathway != value)
			{
				m_pathway = value;
				if (m_steerForPath)
				{
					m_steerForPath.Path = m_pathway;
				}
			}
		}
	}

	public TrafficInstance Instance { get; set; }

	public float GlobalPathIndex { get; set; }

	public void SetTrafficBubble(TrafficBubble bubble)
	{
		TrafficInstance instance = Instance;
		if (m_bDebugSetTrafficBubble && instance != null && instance.bubble == bubble)
		{
			Debug.LogWarning("Same Buble at Init !");
		}
		if (instance != null && instance.bubble != bubble && bubble != null)
		{
			instance.bubble = bubble;
			UpdateTrafficContainment(bubble.pathPoints.Count - 3, bubble.nGlobalBubbleIndex, bubble);
			UpdatePathWay(bubble.pathPoints.Count - 3, bubble.nGlobalBubbleIndex);
		}
	}

	public override UnitySteer.Helpers.IRadar Radar
	{
		get
		{
			if (_radar == null)
			{
				_radar = GetComponent<TrafficRadar>();
			}
			return _radar;
		}
	}

	/// <summary>
	/// Traffic-space position is (lane index, 0, global path index) plus ScaledCenter; outside
	/// traffic the lane reads as 1. The setter inverts UpdateGlobalPathIndex: with
	/// PathIndexPerBubble 100, bubble 3 and z 305, fBubblePathIndex becomes 305+1-300 = 6. Only the
	/// first successful set records the initial lane and path indices.
	/// </summary>
	public override Vector3 Position
	{
		get
		{
			Vector3 position;
			if (Instance != null)
			{
				position = new Vector3(m_isInsideTraffic ? Instance.fLaneIndex : 1f, 0f, GlobalPathIndex) + ScaledCenter;
			}
			else
			{
				position = base.Position;
				Debug.LogError("Trying to get position of an AI without instance!!");
			}
			return position;
		}
		set
		{
			TrafficInstance instance = Instance;
			if (instance != null && instance.bubble != null)
			{
				Vector3 trafficPosition = value - ScaledCenter;
				instance.fLaneIndex = trafficPosition.x;
				instance.fBubblePathIndex = trafficPosition.z + 1f - (float)instance.bubble.nGlobalBubbleIndex * GameSingleton.Instance.trafficManager.PathIndexPerBubble;
				if (!instance.m_bAreIndexInitialized)
				{
					instance.m_fInitLaneIndex = instance.fLaneIndex;
					instance.m_fInitBubblePathIndex = instance.fBubblePathIndex;
					instance.m_bAreIndexInitialized = true;
				}
				GlobalPathIndex = trafficPosition.z;
			}
			else
			{
				Debug.LogError("Trying to set position of an AI without instance or bubble!!!");
				base.Position = value;
			}
		}
	}

	/// <summary>
	/// These axes come from m_trafficRotation, not from the transform, so steering directions stay
	/// in traffic space.
	/// </summary>
	public override Vector3 right
	{
		get
		{
			return m_trafficRotation * Vector3.right;
		}
		set
		{
			m_trafficRotation = Quaternion.FromToRotation(right, value);
		}
	}

	public override Vector3 up
	{
		get
		{
			return m_trafficRotation * Vector3.up;
		}
		set
		{
			m_trafficRotation = Quaternion.FromToRotation(up, value);
		}
	}

	public override Vector3 forward
	{
		get
		{
			return m_trafficRotation * Vector3.forward;
		}
		set
		{
			// The new forward keeps the current up as its up hint.
			m_trafficRotation = Quaternion.LookRotation(value, up);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_steerForContainment = GetComponent<SteerForContainment>();
		m_steerForPath = GetComponent<SteerForPathSimplified>();
		Pathway = new TrafficPathway();
		visual.vehicle = this;
		// On this platform containment, radar and the avoidance and separation behaviours are
		// switched off.
		if (GameContext.IPHONE4_PLATFORM)
		{
			m_steerForContainment.enabled = false;
			GetComponent<TrafficRadar>().enabled = false;
			GetComponent<SteerForSphericalObstacleAvoidance>().enabled = false;
			GetComponent<SteerForNeighborAvoidance>().enabled = false;
			GetComponent<SteerForSeparation>().enabled = false;
		}
	}

	/// <summary>
	/// Mathf.Repeat wraps the global index into one bubble, so 250 with 100 indices per bubble
	/// gives a bubble path index of 50.
	/// </summary>
	public void InitInstance(float fGlobalPathIndex, float fLaneIndex, float fHeight)
	{
		m_trafficManager = GameSingleton.Instance.trafficManager;
		startPathIndex = fGlobalPathIndex;
		if (Instance == null)
		{
			Instance = new TrafficInstance
			{
				nInitialLaneIndex = 0
			};
		}
		Instance.fBubblePathIndex = Mathf.Repeat(fGlobalPathIndex, m_trafficManager.PathIndexPerBubble);
		Instance.fLaneIndex = fLaneIndex;
		targetLaneIndex = fLaneIndex;
		m_fTargetHeight = fHeight;
		GlobalPathIndex = fGlobalPathIndex;
		ProperInit();
	}

	/// <summary>
	/// Both bodies stay kinematic while one FixedUpdate places this transform, then the visual is
	/// snapped onto it before its physics is switched back on.
	/// </summary>
	private void ProperInit()
	{
		Rigidbody body = rigidbody;
		body.isKinematic = true;
		body.useGravity = false;
		if (visual != null)
		{
			visual.rigidbody.isKinematic = true;
			FixedUpdate();
			visual.transform.position = transform.position;
			visual.transform.rotation = transform.rotation;
			visual.rigidbody.isKinematic = false;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		visual = null;
		Instance = null;
		m_prevPoint = null;
		m_nextPoint = null;
		m_pathway = null;
		m_steerForPath = null;
		m_trafficManager = null;
	}

	/// <summary>
	/// Resets the car for reuse; visual and Instance must be set, as both are dereferenced.
	/// </summary>
	public void DestroyInstance()
	{
		Speed = 0f;
		m_enemyBase = null;
		visual.visualPrefab = null;
		CanMove = true;
		m_trafficManager = null;
		m_isInsideTraffic = false;
		Instance.Cleanup();
		Instance = null;
		m_bAmIBoss = false;
	}

	protected override void OnDrawGizmos()
	{
		if (_drawGizmos)
		{
			Gizmos.color = (Color.green + Color.blue) / 2f;
			Gizmos.DrawWireSphere(transform.position, 1f);
		}
	}

	public void CollisionWithOtherVehicle(Collision collision)
	{
		// Pushes the car horizontally away from the other vehicle, scaled by the total impact
		// force, and adds that to the accumulated force.
		Vector3 push = (transform.position - collision.transform.position).normalized * collision.impactForceSum.magnitude;
		push.y = 0f;
		m_v3InitialForce += push;
	}

	/// <summary>
	/// Does nothing until InitInstance has set the traffic manager.
	/// </summary>
	protected void OldFixedUpdate()
	{
		if (m_trafficManager == null)
		{
			return;
		}
		if (m_pathway != null && Instance != null)
		{
			m_laneOffset = Mathf.Lerp(Instance.fLaneIndex, targetLaneIndex, Time.deltaTime * m_fTargetLaneCoef);
			if (m_nextPoint != null && m_bClampLaneIndex)
			{
				// Half the road width in lanes minus ScaledLength: a width of 12 with LANE_WIDTH 4
				// and ScaledLength 0.5 allows offsets from -1 to 1.
				m_fMaxOffsetLaneIndex = 0.5f * m_nextPoint.fWidth / GameContext.LANE_WIDTH - ScaledLength;
				m_laneOffset = Mathf.Clamp(m_laneOffset, -m_fMaxOffsetLaneIndex, m_fMaxOffsetLaneIndex);
			}
			// Either move the car straight to the blended lane, or move the path's start sideways
			// and let path following steer there.
			if (m_bDirectChangeLaneIndex)
			{
				Instance.fLaneIndex = m_laneOffset;
			}
			else
			{
				m_pathway.firstPoint.x = m_laneOffset;
			}
		}
		bool bInside = m_trafficManager.IsInsideTraffic(this);
		if (m_isInsideTraffic)
		{
			if (!bInside)
			{
				m_isInsideTraffic = false;
				OutsideTrafficUpdate();
			}
			else
			{
				InsideTrafficUpdate();
			}
		}
		else if (bInside)
		{
			m_isInsideTraffic = true;
			m_trafficManager.AddPNJ(this);
			InsideTrafficUpdate();
		}
		else
		{
			OutsideTrafficUpdate();
		}
	}

	protected override void FixedUpdate()
	{
		// Non-boss cars here update once every N steps, N being distance to the player divided by
		// 50, rounded and kept in 1..8: at distance 230, 4.6 rounds to 5. m_enemyBase must be set.
		if (GameContext.IPHONE4_PLATFORM && !m_bAmIBoss)
		{
			int nUpdateInterval = Mathf.RoundToInt(Mathf.Clamp(m_enemyBase.m_fDistanceToPlayerCar / 50f, 1f, 8f));
			m_nFixedUpdateCount++;
			if (m_nFixedUpdateCount >= nUpdateInterval)
			{
				OldFixedUpdate();
				UpdateTrafficVehicle();
				m_nFixedUpdateCount = 0;
			}
		}
		else
		{
			OldFixedUpdate();
			UpdateTrafficVehicle();
		}
	}

	private void InsideTrafficUpdate()
	{
		if (Instance != null && Instance.bubble != null)
		{
			// Time is measured since the last real run because throttling skips steps; capping at
			// one second also bounds the first run, when the last time is still 0.
			float deltaTime = Mathf.Clamp(Time.time - m_fLastUpdateTime, 0f, 1f);
			m_fLastUpdateTime = Time.time;
			ComputeForces(deltaTime);
			// World placement comes before recomputing the global index, as both read the bubble
			// path index that ComputeForces has just moved.
			UpdateWorldVehicle();
			UpdateGlobalPathIndex();
		}
	}

	public void UpdateGlobalPathIndex()
	{
		GlobalPathIndex = (float)Instance.bubble.nGlobalBubbleIndex * GameSingleton.Instance.trafficManager.PathIndexPerBubble + Instance.fBubblePathIndex - 1f;
	}

	private void OutsideTrafficUpdate()
	{
		// Without physics the car moves MaxSpeed path indices per second; integer division then
		// picks its bubble.
		GlobalPathIndex += MaxSpeed * Time.deltaTime;
		int nGlobalBubbleIndex = (int)(GlobalPathIndex / GameSingleton.Instance.trafficManager.PathIndexPerBubble);
		UpdateTrafficContainment(m_pathway.SegmentCount, nGlobalBubbleIndex, null);
		UpdatePathWay(m_pathway.SegmentCount, nGlobalBubbleIndex);
	}

	private void UpdateTrafficContainment(int nSegmentCount, int nGlobalBubbleIndex, TrafficBubble bubble)
	{
		// The containment surface starts nGlobalBubbleIndex × nSegmentCount along forward; outside
		// traffic it gets no path points.
		m_steerForContainment.Surface = new TrafficContainment(GameContext.LANE_WIDTH, (bubble == null) ? null : bubble.pathPoints, nSegmentCount, nGlobalBubbleIndex * nSegmentCount * Vector3.forward);
	}

	private void UpdatePathWay(int nSegmentCount, int nGlobalBubbleIndex)
	{
		// The path starts at the bubble's first index, offset sideways to the target lane.
		Vector3 firstPoint = nGlobalBubbleIndex * nSegmentCount * Vector3.forward;
		firstPoint.x = targetLaneIndex;
		m_pathway.SegmentCount = nSegmentCount;
		m_pathway.firstPoint = firstPoint;
	}

	/// <summary>
	/// Center expresses the visual's offset from this transform in lanes sideways and path indices
	/// forward, so Position follows where the visual actually is.
	/// </summary>
	protected void UpdateTrafficVehicle()
	{
		if (Instance != null)
		{
			if (visual != null)
			{
				Vector3 offset = visual.transform.position - _transform.position;
				float x = Vector3.Dot(offset, _transform.right) / GameContext.LANE_WIDTH;
				float z = Vector3.Dot(offset, _transform.forward) * GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;
				Center = new Vector3(x, 0f, z);
			}
			else
			{
				Center = Vector3.zero;
			}
		}
	}

	protected void UpdateWorldVehicle()
	{
		if (Instance == null || Instance.bubble == null)
		{
			return;
		}
		IList<PathPoint> pathPoints = Instance.bubble.pathPoints;
		if (pathPoints == null)
		{
			return;
		}
		// The integer part picks the segment; index 0 and the last point are skipped because point
		// nPathIndex+1 must exist.
		int nPathIndex = (int)Instance.fBubblePathIndex;
		if (nPathIndex > 0 && nPathIndex < pathPoints.Count - 1)
		{
			m_prevPoint = pathPoints[nPathIndex];
			m_nextPoint = pathPoints[nPathIndex + 1];
			UpdateWorldPosition(nPathIndex);
			UpdateWorldRotation(nPathIndex);
		}
	}

	private void UpdateWorldPosition(int nPathIndex)
	{
		if (nPathIndex < 0)
		{
			Debug.LogError("UpdatePosition: invalid bubble path index.");
			return;
		}
		// The fractional part blends the two points: a bubble path index of 6.25 uses points 6 and
		// 7 with t = 0.25.
		float t = Instance.fBubblePathIndex - nPathIndex;
		Vector3 position = Instance.bubble.v3Position + Vector3.Lerp(ComputeRelativePosition(m_prevPoint), ComputeRelativePosition(m_nextPoint), t);
		Vector3 normal = Vector3.Lerp(m_prevPoint.v3Normal, m_nextPoint.v3Normal, t);
		// Lifts the car along the blended road normal by the target height.
		position += normal * m_fTargetHeight;
		if (m_enemyBase != null)
		{
			// Road right is the negated left vector.
			m_enemyBase.m_v3RoadRightDir = -Vector3.Lerp(m_prevPoint.v3Left, m_nextPoint.v3Left, t);
			m_enemyBase.m_v3RoadNormal = normal;
			m_enemyBase.m_v3RoadPosition = position;
		}
		_transform.position = position;
	}

	private void UpdateWorldRotation(int nPathIndex)
	{
		float t = Instance.fBubblePathIndex - nPathIndex;
		Vector3 tangent = Vector3.Lerp(m_prevPoint.v3Tangent, m_nextPoint.v3Tangent, t);
		if (m_enemyBase != null)
		{
			m_enemyBase.m_v3RoadDirection = tangent;
			// Turns this transform, which the visual is jointed to, reusing the normal that
			// UpdateWorldPosition stored, so position must be updated first.
			_transform.rotation = Quaternion.LookRotation(tangent, m_enemyBase.m_v3RoadNormal);
		}
		else
		{
			_transform.rotation = Quaternion.LookRotation(tangent, Vector3.Lerp(m_prevPoint.v3Normal, m_nextPoint.v3Normal, t));
		}
	}

	private Vector3 ComputeRelativePosition(PathPoint pathPoint)
	{
		float d = GameContext.LANE_WIDTH * Instance.fLaneIndex;
		// Moves from the point's centre against its left vector, so a positive lane index moves
		// right by that many lane widths.
		return pathPoint.v3Position - d * pathPoint.v3Left;
	}
}
