/*
 * Hub of the race traffic. It keeps the computer-driven cars (PNJ) that entered the traffic space,
 * answers the radars' range queries by global path index, and switches the enemies' steering on at
 * the start of the race and destroys them at its end. Traffic space counts PathIndexPerBubble path
 * indices per bubble (road section).
 * Still to come (a later issue): filling the bubbles from the road segments' enemy, obstacle and
 * collectible data through the factories, and handing each AI its bubble.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySteer.Helpers;

public class TrafficManager : MonoBehaviour
{
	public int m_nPathIndexPerBubble = 128;
	public float m_fTrafficRange = 400.0f;	// path indices ahead of and behind the player

	FF_CarGameplay m_playerCar = null;
	VehicleAdapter m_playerAdapter = null;
	bool m_bIsActive = false;
	List<IAI> m_pnjList = new List<IAI>();

	public int PathIndexPerBubble { get { return m_nPathIndexPerBubble; } }

	public void Init( FF_CarGameplay playerCar )
	{
		m_playerCar = playerCar;
		m_playerAdapter = ( playerCar != null ) ? playerCar.GetComponent<VehicleAdapter>() : null;
		m_pnjList.Clear();
	}

	public void SetActive( bool bActive )
	{
		m_bIsActive = bActive;
		foreach ( FF_EnemyBase enemy in FindObjectsOfType( typeof( FF_EnemyBase ) ) )
			enemy.EnableSteering( bActive );
	}

	public void DestroyEnemies()
	{
		foreach ( FF_EnemyBase enemy in FindObjectsOfType( typeof( FF_EnemyBase ) ) )
			enemy.Destroy();
		m_pnjList.Clear();
	}

	float PlayerPathIndex()
	{
		return ( m_playerAdapter != null ) ? m_playerAdapter.Position.z : 0.0f;
	}

	/// <summary>
	/// An AI is in traffic while the traffic runs and it is within range of the player on the path.
	/// </summary>
	public bool IsInsideTraffic( IAI ai )
	{
		return m_bIsActive && ai != null && Mathf.Abs( ai.GlobalPathIndex - PlayerPathIndex() ) < m_fTrafficRange;
	}

	public void AddPNJ( IAI ai )
	{
		if ( ai != null && !m_pnjList.Contains( ai ) )
			m_pnjList.Add( ai );
	}

	public void RemovePNJ( IAI ai )
	{
		m_pnjList.Remove( ai );
	}

	public IList<IVehicle> GetActiveVehicles()
	{
		return GetVehiclesInRange( float.MinValue, float.MaxValue, false );
	}

	public IList<IVehicle> GetVehiclesInRange( float fMinGlobalPathIdx, float fMaxGlobalPathIdx, bool bIncludeDisabled )
	{
		List<IVehicle> vehicles = new List<IVehicle>();
		m_pnjList.RemoveAll( ai => ai == null || ( ai is Object && !( (Object)(object)ai ) ) );
		foreach ( IAI ai in m_pnjList )
		{
			IVehicle vehicle = ai as IVehicle;
			if ( vehicle == null || ai.GlobalPathIndex < fMinGlobalPathIdx || ai.GlobalPathIndex > fMaxGlobalPathIdx )
				continue;
			if ( bIncludeDisabled || vehicle.CanMove )
				vehicles.Add( vehicle );
		}
		return vehicles;
	}

	public IList<ISphericalObstacle> GetObstaclesInRange( float fMinGlobalPathIdx, float fMaxGlobalPathIdx )
	{
		return new List<ISphericalObstacle>();
	}
}
