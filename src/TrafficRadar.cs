/*
 * Filters the traffic manager's obstacles and vehicles near this car's global path index down to
 * the configured layers, for steering code that reads them through IRadar. Reading Obstacles or
 * Vehicles triggers a detection pass, throttled by a Tick created in Awake; between passes the
 * lists from the last pass are returned. Both lists are cleared and refilled in place, so callers
 * see the same list objects change.
 */
using UnityEngine;

using System.Collections.Generic;
using UnitySteer;
using UnitySteer.Helpers;

/// <summary>
/// Event based Radar which detects the SphericalObstacles within the LayersClecked.
/// </summary> 
[RequireComponent(typeof(SteeringAI))]
[AddComponentMenu("Crazy Cars/Traffic/Radar")]
public class TrafficRadar : MonoBehaviour, IRadar
{
	#region Members, Properties, Constructors
	
	/// <summary>
	/// Half-width of the search window in global path index units; an AI at index 40 with the
	/// default 5 queries 35 to 45.
	/// </summary>
	public float	pathIndexCountDetectionRadius = 5.0f;

	[SerializeField]
	private LayerMask		m_obstacleLayer				= 0;
	
	[SerializeField]
	private LayerMask		m_layersChecked				= 0;

	[SerializeField]
	private bool			m_detectDisabledVehicles	= false;

	[SerializeField]
	private Tick			m_tick;
	
	private IList<IObstacle>	m_obstacles				= new List<IObstacle>();
	
	private IList<IVehicle>		m_vehicles				= new List<IVehicle>();
	
	private IAI					m_AI;

	public bool					m_bSkirtObstacles		= true;

	#region IRadar Members
	
	public IList<IObstacle> Obstacles
	{
		get
		{
			ExecuteRadar();
			return m_obstacles;
		}
	}
	
	public ObstacleFactory ObstacleFactory { get; set; }
	
	public IList<IVehicle> Vehicles
	{
		get
		{
			ExecuteRadar();
			return m_vehicles;
		}
	}
	
	/// <summary>
	/// Define here the layers that should be counted as obstacles.
	/// </summary> 
	public LayerMask ObstacleLayer
	{
		get { return m_obstacleLayer; }
		set { m_obstacleLayer = value; }
	}
	
	/// <summary>
	/// Define here which layers will be checked.
	/// </summary>
	public LayerMask LayersChecked
	{
		get { return m_layersChecked; }
		set { m_layersChecked = value; }
	}

	/// <summary>
	/// Do you want to detect disabled vehicles ?
	/// </summary>
	public bool DetectDisabledVehicles
	{
		get { return m_detectDisabledVehicles; }
		set { m_detectDisabledVehicles = value; }
	}
	
	#endregion
	#endregion

	#region Event Functions

	private void Awake()
	{
		m_AI = GetComponent(typeof (IAI)) as IAI;
		// Replaces any serialized Tick with a freshly constructed one.
		m_tick = new Tick();
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		// clear references
		if(m_obstacles != null) m_obstacles.Clear();
		// Clearing and nulling drop all references to detected objects when the component is
		// destroyed.
		m_obstacles = null;

		if (m_vehicles != null) m_vehicles.Clear();
		m_vehicles = null;

		m_AI = null;
		m_tick = null;
	}

	#endregion

	#region Methods
	
	/// <summary>
	/// Executes the radar.
	/// </summary> 
	private void ExecuteRadar()
	{
		if (m_tick.ShouldTick())
		{
			// With skirting off, obstacles are neither cleared nor refilled, so the list keeps the
			// result of the last pass that ran.
			if (m_bSkirtObstacles)
			{
				// Detect SphericalObstacles
				DetectObstacles();
			}
			// Detect Vehicles
			DetectVehicles();
		}
	}
	
	/// <summary>
	/// Detect All the Spherical Obstacle within the Radar's ObstacleLayer.
	/// </summary> 
	private void DetectObstacles()
	{
		m_obstacles.Clear();

		// Get all ISphericalObstacle StradEscadrille has listed in their range
		IList<ISphericalObstacle> StradEscadrillesInRange = GameSingleton.Instance.trafficManager.GetObstaclesInRange( m_AI.GlobalPathIndex - pathIndexCountDetectionRadius, m_AI.GlobalPathIndex + pathIndexCountDetectionRadius );

		// The list was already cleared, so an empty query leaves no obstacles.
		if (StradEscadrillesInRange == null || StradEscadrillesInRange.Count == 0) 
			return;

		// Skirt each of them
		foreach (ISphericalObstacle detectedObstacle in StradEscadrillesInRange)
		{
			// If this SphericalObstacle is part of one of the obstacle layers.
			if (((1 << detectedObstacle.gameObject.layer) & ObstacleLayer) > 0)
			{
				// Layer test: bit 'layer' of the mask must be set, e.g. an object on layer 9
				// passes only if ObstacleLayer includes 1 << 9.
				m_obstacles.Add(detectedObstacle);			
			}
		}
	}

	/// <summary>
	/// Detects the Vehicles within the Radar's LayersChecked.
	/// </summary>
	private void DetectVehicles()
	{
		// just redo this each update for now
		m_vehicles.Clear();

		// Get all vehicles within the List's range
		IList<IVehicle> FilteredVehiclesInRange = GameSingleton.Instance.trafficManager.GetVehiclesInRange( m_AI.GlobalPathIndex - pathIndexCountDetectionRadius, m_AI.GlobalPathIndex + pathIndexCountDetectionRadius, m_detectDisabledVehicles );

		// Whether disabled vehicles come back is decided by the manager from
		// m_detectDisabledVehicles; only the layer filter is applied here.
		if (FilteredVehiclesInRange == null || FilteredVehiclesInRange.Count == 0) 
			return;

		// add detected vehicles within our layers mask
		foreach (IVehicle v in FilteredVehiclesInRange)
		{
			if (((1 << v.gameObject.layer) & LayersChecked) > 0)
			{
				m_vehicles.Add(v);			
			}
		}
	}
	
	#endregion
}
