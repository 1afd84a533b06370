/*
 * Accumulates per-run driving figures in a float array indexed by the Stats enum, alongside crash
 * and police-evasion counters, and turns part of them into a whole cash amount. Awake allocates
 * the array, so it must run before AddStats, GetStats or ResetStats is called.
 */
using UnityEngine;
using System;

[AddComponentMenu("Crazy Cars/Car/Stats")]
public class lwCar_Stats : MonoBehaviour
{
	private float[] m_stats;

	public int CrashCount { get; private set; }
	public int PoliceAvoidedCount { get; private set; }

	void Awake()
	{
		m_stats = new float[ (int)Stats.nStatsCount ];
		CrashCount = 0;
		PoliceAvoidedCount = 0;
	}
	
	public void AddCrash()
	{
		CrashCount++;
	}
	
	public void PoliceAvoided()
	{
		PoliceAvoidedCount++;
	}
	
	/// <summary>
	/// Adds fValue to the running total; Drift and Jump also keep their largest single value in
	/// LongestDrift and LongestJump.
	/// </summary>
	public void AddStats( Stats stats, float fValue )
	{
		m_stats[ (int)stats ] += fValue;

		// Drift, Keep highest value
		if( stats == Stats.Drift && m_stats[ (int)Stats.LongestDrift ] < fValue )
		{
			m_stats[ (int)Stats.LongestDrift ] = fValue;
		}

        // Jump, Keep highest value
        if (stats == Stats.Jump && m_stats[(int)Stats.LongestJump] < fValue)
        {
            m_stats[(int)Stats.LongestJump] = fValue;
        }

	}

	public float GetStats( Stats stats )
	{
		return m_stats[ (int)stats ];
	}

	public void ResetStats()
	{
        CrashCount = 0;
        PoliceAvoidedCount = 0;

		Array.Clear( m_stats, 0, m_stats.Length );
	}

	/// <summary>
	/// The sum is floored: 12.7 + 3.6 = 16.3 gives 16. Crash and police counts are not part of it.
	/// </summary>
	public int GetCashGain()
	{
		float fCash = GetStats( Stats.Drift )
		+ GetStats( Stats.Smoke ) 
		+ GetStats( Stats.Dodge )
		+ GetStats( Stats.Jump )
		+ GetStats( Stats.Stick )
		+ GetStats( Stats.Truck );
		
		return Mathf.FloorToInt( fCash );
	}
}
