/*
 * Adds a bomber enemy that drives toward the player, drops one bomb and then flies off. Update
 * runs a small state machine after the base update: START waits at least one second and until the
 * player is within detect range, FIRING drops the bomb after the fire delay, and LEAVING speeds
 * up, veers off the road and climbs until it is destroyed. CreateAIBrain copies the shoot preset
 * into a single-shot bomb launcher on the interpolate root, and firing plays a sound through the
 * launcher callback.
 */
using UnityEngine;
//-------------------------------------------------------------------------
public class FF_EnemyBomber : FF_EnemyBase
{
	//-------------------------------------------------------------------------
	private enum EnemyBomberState {
		START,
		FIRING,
		LEAVING,
		END,
		COUNT
	}
	//-------------------------------------------------------------------------
	EnemyBomberState m_state				= EnemyBomberState.START;
	bool			m_bChangingLane			= false;
	/// <summary>
	/// Stored squared so it can be compared with sqrMagnitude without a square root. The default 65
	/// gives 4225.
	/// </summary>
	float			m_fSwitchStateRange		= 65f * 65f;
	float			m_fFireDamage			= 0.2f;
	float			m_fFireDelay			= 2f;
	float			m_fFireSpeed			= 15f;
	float			m_fFireMagnetization	= 1f;
	float			m_fFirePrecision		= 1f;
	/// <summary>
	/// A value of -1 means no fire timer is running.
	/// </summary>
	float			m_fStartFireTime		= -1f;
	float			m_fStartLeavingTime		= -1f;
	float			m_fRunAwayDelay			= 2f;

	float			m_fStartTime			= -1f;

	//-------------------------------------------------------------------------
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		// m_type is set here so DestroyNow returns the visual to the bomber pool.
		m_type = FF_EnemyType.BOMBER;

		// adjust bomber
		if (m_fHeightOnRoad < 3f) {
			m_fHeightOnRoad = 3f;
			// m_aiBrain is used here, so CreateAIBrain must have run before Start.
			m_aiBrain.Steering.m_fTargetHeight = m_fHeightOnRoad;
		}
		SetSkirtObstacles(false);

		m_fStartTime = Time.time;
	}
	//-------------------------------------------------------------------------
	public override void CreateAIBrain()
	{
		base.CreateAIBrain();
		
		// The detect range is squared to match the comparison in the START state.
		m_fSwitchStateRange = m_enemyPreset.m_fDetectRange * m_enemyPreset.m_fDetectRange;

		// Shoot Preset
		if (m_shootPreset != null) {
			m_fFireDamage			= m_shootPreset.m_fFireDamage;
			m_fFireDelay			= m_shootPreset.m_fFireDelay;
			m_fFireSpeed			= m_shootPreset.m_fFireSpeed;
			m_fFireMagnetization	= m_shootPreset.m_fFireMagnetization;
			m_fFirePrecision		= m_shootPreset.m_fFirePrecision;
		}

		// Add Shoot
		m_shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
		if (m_shoots != null) {
			m_shoots.m_type						= FF_ShootType.BOMB;
			m_shoots.m_nShootCountMax			= 1;
			m_shoots.m_sShootLayerName			= "EnemyShoot";
			m_shoots.m_v3ShootOffset			= Vector3.up;
			m_shoots.m_shootPreset				= m_shootPreset;
			m_shoots.m_fShootDamage				= m_fFireDamage;
			m_shoots.m_fShootDelay				= m_fFireDelay;
			m_shoots.m_fShootSpeed				= m_fFireSpeed;
			m_shoots.m_fShootMagnetization		= m_fFireMagnetization;
			m_shoots.m_fShootPrecision			= m_fFirePrecision;
			m_shoots.m_shootPrefab				= FF_ShootPrefab.MISSILE;
			m_shoots.m_shootSource				= FF_ShootSource.ENEMY;
			m_shoots.m_ownerObj					= gameObject;
			m_shoots.m_shootCbk					= OnBombShooted;
		}
	}
	//-------------------------------------------------------------------------
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		if (m_visualTransform != null)
		{
			switch (m_state) {
			case EnemyBomberState.START:	{
				Vector3 distanceToPlayer = m_interpolateRoot.position - m_playerCar.m_interpolateRoot.position;
				if (Time.time - m_fStartTime > 1f && distanceToPlayer.sqrMagnitude < m_fSwitchStateRange) {
					m_shoots.m_v3ShootTarget = m_visualTransform.position + Vector3.down;
					m_fStartFireTime = Time.time;
					m_state = EnemyBomberState.FIRING;
				}
				break;
			}
			case EnemyBomberState.FIRING:	{
				m_shoots.m_v3ShootTarget = m_interpolateRoot.position + Vector3.down;
				if (m_fStartFireTime >= 0f && Time.time > (m_fStartFireTime + m_fFireDelay)) {
					m_shoots.Shoot();

					m_fStartFireTime = -1f;
					// The run-away timer starts after the bomb drops, and the bomber stays in its
					// lane for that long.
					m_fStartLeavingTime = Time.time + m_fRunAwayDelay;
					m_state = EnemyBomberState.LEAVING;
					// Lane clamping is released so the later lane change to ±10 is not limited to
					// the road.
					m_aiBrain.Steering.m_bClampLaneIndex = false;
					SetSkirtObstacles(false);
				}
				break;
			}
			case EnemyBomberState.LEAVING:	{
				if (m_bChangingLane) {
					// The climb rate grows with the time since the lane change, so the height
					// rises roughly as 5·t². Starting from 3, it passes 75 after about 3.8
					// seconds.
					float fDeltaLeavingY = (Time.time - m_fStartLeavingTime) * 10f;
					m_aiBrain.Steering.m_fTargetHeight += fDeltaLeavingY * Time.deltaTime;
				} else if (Time.time > m_fStartLeavingTime && GameSingleton.Instance.pathAdapter.IsInsideTunnel == false) {
					// The bomber veers toward the side it is already on. No lane change is started
					// inside a tunnel.
					ChangeLaneIndex(10f * (m_fLaneIndex < 0f ? -1f : 1f), 0.2f);
					m_fStartLeavingTime = Time.time;
					m_bChangingLane = true;
				} else {
					// The factor goes from 1 to 0 during the run-away delay, so the speed rises
					// from 20 to 50.
					float fMaxSpeedLeaving = Mathf.Lerp(50f, 20f, (m_fStartLeavingTime - Time.time) / m_fRunAwayDelay);
					m_aiBrain.SetMaxSpeed(fMaxSpeedLeaving * GameSingleton.Instance.pathAdapter.meter2VisualPathIndex);
				}
				if (m_aiBrain.Steering.m_fTargetHeight > 75f) {
					Destroy();
					// END has no case in the switch, so nothing more happens in Update after
					// destruction.
					m_state = EnemyBomberState.END;
				}
				break;
			}
			default:
				break;
			}
		}
	}
	//-------------------------------------------------------------------------
	public override bool ChooseMeForPlayerTarget()
	{
		return base.ChooseMeForPlayerTarget();
	}
	//-------------------------------------------------------------------------
	private void OnBombShooted(FF_Shoot shoot)
	{
		// Called by the launcher each time a bomb is fired.
		PlaySFX(CLIP.SHOOT_BOMB, 1f);
	}
}
