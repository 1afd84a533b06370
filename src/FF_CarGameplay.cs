/*
 * Gameplay of the player's car. There is no wheel physics: the car is kinematic and follows the road
 * that DynamicRoad projects it onto (its path point, direction, normal and side), at a speed set by
 * lwCar_Control's throttle and a lateral place set by its steering, kept inside the road width.
 * While the fly button is held the car rises to the allowed height and boosts, as long as its flight
 * time lasts. It fires its twin lasers (synchronised pairs, they overheat unless the
 * extra shoot bonus runs) and its guided missiles from the HUD buttons, aiming at the enemy that
 * scores best, and keeps the race figures: life and damage, missiles, enemy / obstacle / bonus
 * scores and shot precision. Death ends the race. It keeps the last three poses for the crash
 * replay (ICutSceneable).
 */
using UnityEngine;
using System.Collections;

public class FF_CarGameplay : MonoBehaviour, ICutSceneable
{
	// Driving
	public float MaxSpeed = 40.0f;
	public float MaxBoostSpeed = 55.0f;
	public float m_fAcceleration = 12.0f;
	public float m_fBrake = 30.0f;
	public float m_fLateralSpeed = 12.0f;
	public float m_fRoadBorder = 1.5f;
	public float m_fRideHeight = 0.0f;
	public float m_fFlyingSpeed = 8.0f;
	public float m_fFlyingTimeMax = 10.0f;
	public float m_fOverheatDuration = 4.0f;
	public float m_fTargetRefreshDelay = 0.2f;

	public Transform VisualRoot = null;
	public Transform m_interpolateRoot = null;
	public Transform FixedCamPos = null;
	public Vector3 m_v3GunOffset = new Vector3(0.8f, 0.5f, 2.0f);
	public FF_ShootPreset m_laserPreset = null;
	public FF_ShootPreset m_missilePreset = null;

	public DynamicRoad DynRoad { get; set; }
	public FF_DifficultyPreset DifficultyPreset { get; set; }
	public FF_FlyingCar FlyingCar { get; set; }
	public lwCar_Control CarControl { get; private set; }
	public lwCar_FX CarFX { get; private set; }

	// State read by the FX, the camera, the enemies and the HUD
	public float speed { get; private set; }
	public bool isGrounded { get { return !isFlying && FlyingHeight <= 0.0f; } }
	public bool isFlying { get; private set; }
	public bool isBoosting { get { return isFlying; } }
	public bool isDrifting { get { return false; } }
	public bool isJumping { get { return !isGrounded; } }
	public bool isInSuction { get { return false; } }
	public bool isSmoking { get; set; }
	public bool isBackTrack { get { return false; } }
	public float driftVelAngle { get { return 0.0f; } }
	public float driftDuration { get { return 0.0f; } }
	public float FakeDriftAmount { get { return 0.0f; } }
	public int CollidingWallsCount { get { return 0; } }
	public ContactPoint[] contacts { get; private set; }
	public float FlyingHeight { get; private set; }
	public float FlyingHeightCoef { get { return m_fFlyingHeightMax > 0.0f ? Mathf.Clamp01(FlyingHeight / m_fFlyingHeightMax) : 0.0f; } }
	public Vector3 kinematicVelocity { get; private set; }
	public float kinematicVelocityMagnitude { get { return kinematicVelocity.magnitude; } }
	public float kinematicVelocitySqrMagnitude { get { return kinematicVelocity.sqrMagnitude; } }
	public float velocityMagnitude { get { return kinematicVelocityMagnitude; } }

	// Race figures
	public float PlayerLife { get; private set; }
	public float DamagesValue { get { return 1.0f - PlayerLife; } }
	public float DamagesPercent { get { return DamagesValue * 100.0f; } }
	public float FlyingTime { get; private set; }
	public float FlyingValue { get { return Mathf.Clamp01(FlyingTime / m_fFlyingTimeMax); } }
	public int m_nMissileCount = 0;
	// each gain of points is one more enemy destroyed, obstacle shot or bonus taken: the end box's counts
	public int EnemyScore { get { return m_scoreData.m_data[(int)EndScoreType.ENEMIES].nScore; } set { SetScore(EndScoreType.ENEMIES, value); } }
	public int ObstacleScore { get { return m_scoreData.m_data[(int)EndScoreType.OBSTACLES].nScore; } set { SetScore(EndScoreType.OBSTACLES, value); } }
	public int BonusScore { get { return m_scoreData.m_data[(int)EndScoreType.BONUS].nScore; } set { SetScore(EndScoreType.BONUS, value); } }
	public int TotalScore { get { return EnemyScore + ObstacleScore + BonusScore; } }
	public float m_fOverheating = 0.0f;
	public float m_fExtraShootTimeLeft = 0.0f;
	public float m_fShiverDuration = 0.0f;

	// Weapons
	public FF_ShootsBase[] m_shoots = null;
	public FF_ShootsBase m_missiles = null;

	// End of race
	public bool m_bIsInEndMode = false;
	public bool m_bSkipEndDuration = false;
	public bool m_bWaitForUserClickAfterWinBoss = false;

	// Crash replay
	public bool bUsedInCutScene { get; set; }
	public Collider m_DodgingCollider = null;
	public Transform m_lastHitTransform = null;
	public bool m_bIsSeekingReplayHit = false;
	public bool m_bReplayHit = false;
	public Rigidbody m_ReplayRigidbody = null;
	public Vector3[] v3PrevFramePosition { get; private set; }
	public Quaternion[] qPrevFrameRotation { get; private set; }
	public Vector3[] v3PrevFrameVelocity { get; private set; }
	public Vector3[] v3PrevFrameAngularV { get; private set; }

	FF_Hud m_hud = null;
	EndScoreData m_scoreData = null;
	lwCar_Stats m_stats = null;
	float m_fFlyingHeightMax = 12.0f;
	float m_fSpeedCoef = 1.0f;
	float m_fLastFireTime = -100.0f;
	float m_fNextTargetTime = 0.0f;
	float m_fFlightStart = 0.0f;
	bool m_bOverheated = false;
	bool m_bMissileButtonWasDown = false;
	FF_EnemyBase m_target = null;

	void Awake()
	{
		PlayerLife = 1.0f;
		FlyingTime = m_fFlyingTimeMax;
		CarControl = GetComponent<lwCar_Control>();
		CarFX = GetComponent<lwCar_FX>();
		m_stats = GetComponent<lwCar_Stats>();
		m_scoreData = new EndScoreData();
		v3PrevFramePosition = new Vector3[3];
		qPrevFrameRotation = new Quaternion[3];
		v3PrevFrameVelocity = new Vector3[3];
		v3PrevFrameAngularV = new Vector3[3];
		for (int i = 0; i < 3; ++i)
		{
			v3PrevFramePosition[i] = transform.position;
			qPrevFrameRotation[i] = transform.rotation;
		}
	}

	void Start()
	{
		if (DifficultyPreset != null)
		{
			m_nMissileCount = DifficultyPreset.m_nStartingMissileCount;
		}
		// the twin lasers, left and right of the car, and the missile launcher in the middle
		m_shoots = new FF_ShootsBase[] { AddWeapon(FF_ShootType.BULLET, FF_ShootPrefab.BULLET_PLAYER, m_laserPreset, m_v3GunOffset),
			AddWeapon(FF_ShootType.BULLET, FF_ShootPrefab.BULLET_PLAYER, m_laserPreset, Vector3.Scale(m_v3GunOffset, new Vector3(-1.0f, 1.0f, 1.0f))) };
		m_missiles = AddWeapon(FF_ShootType.MISSILE, FF_ShootPrefab.MISSILE, m_missilePreset, Vector3.up * m_v3GunOffset.y + Vector3.forward * m_v3GunOffset.z);
		m_missiles.m_bIsAutoGuided = true;
		m_missiles.m_nShootCountMax = 4;
	}

	FF_ShootsBase AddWeapon(FF_ShootType type, FF_ShootPrefab prefab, FF_ShootPreset preset, Vector3 v3Offset)
	{
		FF_ShootsBase shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
		shoots.m_type = type;
		shoots.m_shootPrefab = prefab;
		shoots.m_shootSource = FF_ShootSource.PLAYER;
		shoots.m_ownerObj = gameObject;
		shoots.m_v3ShootOffset = v3Offset;
		shoots.m_shootPreset = preset;
		if (preset != null)
		{
			shoots.m_fShootDamage = preset.m_fFireDamage;
			shoots.m_fShootDelay = preset.m_fFireDelay;
			shoots.m_fShootSpeed = preset.m_fFireSpeed;
			shoots.m_fExtraPowerShootFactor = preset.m_fExtraPowerShootFactor;
		}
		return shoots;
	}

	public void SetHud(FF_Hud hud)
	{
		m_hud = hud;
	}

	GameState.Phase CurrentPhase
	{
		get
		{
			GameState gameState = GameSingleton.Instance.gameState;
			return gameState != null ? gameState.phase : GameState.Phase.None;
		}
	}

	void FixedUpdate()
	{
		for (int i = 2; i > 0; --i)
		{
			v3PrevFramePosition[i] = v3PrevFramePosition[i - 1];
			qPrevFrameRotation[i] = qPrevFrameRotation[i - 1];
			v3PrevFrameVelocity[i] = v3PrevFrameVelocity[i - 1];
			v3PrevFrameAngularV[i] = v3PrevFrameAngularV[i - 1];
		}
		v3PrevFramePosition[0] = transform.position;
		qPrevFrameRotation[0] = transform.rotation;
		v3PrevFrameVelocity[0] = kinematicVelocity;
		v3PrevFrameAngularV[0] = Vector3.zero;

		GameState.Phase phase = CurrentPhase;
		if (bUsedInCutScene || DynRoad == null || CarControl == null || (phase != GameState.Phase.Racing && phase != GameState.Phase.EndOfRace))
		{
			return;
		}
		Drive(phase == GameState.Phase.Racing, Time.deltaTime);
	}

	// Moves the car along the road by the speed of the step, beside the road's path point.
	void Drive(bool bRacing, float dt)
	{
		if (dt <= 0.0f)
		{
			return;
		}
		float fThrottle = (bRacing || m_bIsInEndMode) && PlayerLife > 0.0f ? CarControl.ThrottleAxis : -1.0f;
		float fMax = (isBoosting ? MaxBoostSpeed : MaxSpeed) * m_fSpeedCoef;
		if (fThrottle > 0.0f)
		{
			speed = Mathf.MoveTowards(speed, fMax * fThrottle, (speed > fMax ? m_fBrake : m_fAcceleration) * dt);
		}
		else
		{
			speed = Mathf.MoveTowards(speed, 0.0f, m_fBrake * Mathf.Max(0.2f, -fThrottle) * dt);
		}
		m_fSpeedCoef = Mathf.MoveTowards(m_fSpeedCoef, 1.0f, 0.5f * dt);

		UpdateFlight(bRacing, dt);

		// lateral place, kept inside the road (m_fLimitLateralRoad is the full width)
		float fSteer = bRacing ? CarControl.SteerAxis : 0.0f;
		float fLimit = Mathf.Max(0.0f, DynRoad.m_fLimitLateralRoad * 0.5f - m_fRoadBorder);
		float fLateral = Mathf.Clamp(DynRoad.m_fLateralRoadPos + fSteer * m_fLateralSpeed * dt, -fLimit, fLimit);

		Vector3 v3Forward = DynRoad.currentWorldRoadDirection;
		Vector3 v3Normal = DynRoad.m_v3CurrentWorldRoadNormal;
		Vector3 v3Pos = DynRoad.m_v3CurrentWorldPosition + DynRoad.m_v3CurrentWorldRoadRightDir * fLateral
			+ v3Normal * (m_fRideHeight + FlyingHeight) + v3Forward * speed * dt;
		kinematicVelocity = (v3Pos - transform.position) / dt;
		transform.position = v3Pos;
		transform.rotation = Quaternion.LookRotation(v3Forward, v3Normal);

		if (CarFX != null)
		{
			CarFX.m_ThrottleAxis = fThrottle;
		}
		m_fShiverDuration = Mathf.Max(0.0f, m_fShiverDuration - dt);
	}

	// The car flies while the fly button is held and flight time is left; the time comes back on the ground.
	void UpdateFlight(bool bRacing, float dt)
	{
		bool bFly = bRacing && m_hud != null && m_hud.m_bIsUsingFlyButton && FlyingTime > (isFlying ? 0.0f : 1.0f);
		if (bFly != isFlying)
		{
			ChangeFlyingState(bFly);
		}
		if (isFlying)
		{
			FlyingTime = Mathf.Max(0.0f, FlyingTime - dt);
			FlyingHeight = Mathf.Min(FlyingHeight + m_fFlyingSpeed * dt, m_fFlyingHeightMax);
		}
		else
		{
			FlyingHeight = Mathf.Max(0.0f, FlyingHeight - m_fFlyingSpeed * 2.0f * dt);
			FlyingTime = Mathf.Min(m_fFlyingTimeMax, FlyingTime + 0.25f * dt);
		}
	}

	public void ChangeFlyingState(bool bFly)
	{
		if (bFly == isFlying)
		{
			return;
		}
		isFlying = bFly;
		if (bFly)
		{
			m_fFlightStart = Time.time;
		}
		else if (m_stats != null)
		{
			m_stats.AddStats(Stats.Jump, Time.time - m_fFlightStart);
		}
		if (FlyingCar != null)
		{
			if (bFly)
				FlyingCar.StartFlying();
			else
				FlyingCar.StopFlying();
		}
	}

	public void ChangeFlyingHeight(float fHeight)
	{
		m_fFlyingHeightMax = fHeight;
	}

	void Update()
	{
		if (m_shoots == null || m_hud == null || bUsedInCutScene)
		{
			return;
		}
		bool bRacing = CurrentPhase == GameState.Phase.Racing && !GameContext.isPaused;
		if (bRacing && PlayerLife <= 0.0f)
		{
			// still dead once GameState's race loop starts after GO (it clears the flag)
			GameSingleton.Instance.gameState.m_bEndOfRace = true;
		}
		UpdateTarget(bRacing);
		UpdateWeapons(bRacing, Time.deltaTime);
	}

	// The enemy in sight that scores best becomes the target: lasers are drawn to it, missiles lock on it.
	void UpdateTarget(bool bRacing)
	{
		if (bRacing && Time.time >= m_fNextTargetTime)
		{
			m_fNextTargetTime = Time.time + m_fTargetRefreshDelay;
			FF_EnemyBase best = null;
			float fBestScore = 0.0f;
			foreach (FF_EnemyBase enemy in FindObjectsOfType(typeof(FF_EnemyBase)))
			{
				float fScore = enemy.m_visualTransform != null ? enemy.ComputeTargetScoreForPlayer() : 0.0f;
				if (fScore > fBestScore)
				{
					fBestScore = fScore;
					best = enemy;
				}
			}
			if (best != m_target && CarFX != null)
			{
				if (best != null)
					CarFX.PlayMissileLockSFX(m_nMissileCount > 0 ? CLIP.MISSILE_LOCKED : CLIP.MISSILE_NOMORE);
				else
					CarFX.StopMissileLockSFX();
			}
			m_target = best;
			foreach (FF_ShootsBase laser in m_shoots)
				laser.ResetTarget();
			m_missiles.ResetTarget();
			if (m_target != null)
				m_target.ChooseMeForPlayerTarget();
		}
		if (m_target == null || m_target.m_visualTransform == null)
		{
			m_target = null;
		}

		FF_ShootsBase gun = m_shoots[0];
		Vector3 v3Aim = gun.m_v3ShootStartingWorldPosition + m_interpolateRoot.forward * 60.0f;
		m_hud.SetReticleTarget(v3Aim);
		m_hud.SetReticle2Target(m_target != null ? gun.m_v3ShootTarget : v3Aim, gun.m_fShootMagnetization);
		bool bLock = bRacing && m_target != null && m_nMissileCount > 0;
		m_hud.SetEnemyLockVisible(bLock);
		if (bLock)
		{
			m_hud.SetEnemyLockTarget(m_target.m_v3CenterPosition);
		}
	}

	void UpdateWeapons(bool bRacing, float dt)
	{
		bool bExtra = m_fExtraShootTimeLeft > 0.0f;
		m_fExtraShootTimeLeft = Mathf.Max(0.0f, m_fExtraShootTimeLeft - dt);
		if (bExtra && m_fExtraShootTimeLeft <= 0.0f)
		{
			SetExtraPower(false);
		}

		bool bGun = bRacing && m_hud.m_bIsUsingGunButton && !m_bOverheated;
		if (bGun)
		{
			// the extra shoot bonus lets the guns fire without heating
			if (m_fExtraShootTimeLeft <= 0.0f)
			{
				m_fOverheating = Mathf.Min(1.0f, m_fOverheating + dt / m_fOverheatDuration);
			}
			if (Time.time - m_fLastFireTime > m_shoots[0].m_fShootDelay)
			{
				m_fLastFireTime = Time.time;
				FireLasers();
			}
			if (m_fOverheating >= 1.0f)
			{
				m_bOverheated = true;
				m_hud.StartShowOverheatingLogo();
			}
		}
		else
		{
			m_fOverheating = Mathf.Max(0.0f, m_fOverheating - 0.5f * dt / m_fOverheatDuration);
			if (m_bOverheated && m_fOverheating <= 0.0f)
			{
				m_bOverheated = false;
				m_hud.StopShowOverheatingLogo();
			}
		}

		bool bMissileDown = bRacing && m_hud.m_bIsUsingMissileButton;
		if (bMissileDown && !m_bMissileButtonWasDown && m_nMissileCount > 0)
		{
			m_missiles.Shoot();
			m_nMissileCount--;
		}
		m_bMissileButtonWasDown = bMissileDown;
	}

	// Both lasers fire at once; their shots are paired so that a hit of one counts for both.
	void FireLasers()
	{
		FF_ShootCollider left = m_shoots[0].GetNextShootInfos().m_collider;
		FF_ShootCollider right = m_shoots[1].GetNextShootInfos().m_collider;
		if (left != null && right != null)
		{
			left.m_otherSynchroShoot = right;
			right.m_otherSynchroShoot = left;
		}
		foreach (FF_ShootsBase laser in m_shoots)
		{
			laser.Shoot();
		}
	}

	void SetExtraPower(bool bActive)
	{
		FF_ShootPrefab prefab = bActive ? FF_ShootPrefab.BULLET_PLAYER_BONUS : FF_ShootPrefab.BULLET_PLAYER;
		foreach (FF_ShootsBase laser in m_shoots)
		{
			laser.m_bIsExtraPowerShootActivated = bActive;
			laser.m_fShootDamage = (m_laserPreset != null ? m_laserPreset.m_fFireDamage : laser.m_fShootDamage) * (bActive ? laser.m_fExtraPowerShootFactor : 1.0f);
			laser.ChangeShootMaterial(AssetHolder.get().GetShootPrefab(prefab).renderer.sharedMaterial);
		}
		if (!bActive && m_hud != null)
		{
			m_hud.ShowCollectibleBonusEffect(false);
		}
	}

	public void StopShoots()
	{
		if (m_shoots != null)
		{
			foreach (FF_ShootsBase laser in m_shoots)
				laser.SetActive(false);
			m_missiles.SetActive(false);
		}
		m_target = null;
	}

	public void StopSFX()
	{
		if (CarFX != null)
		{
			CarFX.StopOverheatSFX();
			CarFX.StopDamageAlarmSFX();
			CarFX.StopMissileLockSFX();
		}
	}

	public void AddDamages(float fDamages)
	{
		if (PlayerLife <= 0.0f || m_bIsInEndMode || GameContext.INVULNERABLE || fDamages <= 0.0f)
		{
			return;
		}
		PlayerLife = Mathf.Clamp01(PlayerLife - fDamages);
		if (m_hud != null)
		{
			m_hud.ShowDamagesOnCorners(fDamages);
		}
		if (CarFX != null && PlayerLife < 0.2f)
		{
			CarFX.PlayDamageAlarmSFX();
		}
		if (PlayerLife <= 0.0f)
		{
			// dead: the race ends here, the boss did not escape
			Debug.Log("FF_CarGameplay: the player car is destroyed");
			GameSingleton.Instance.gameState.m_bEndOfRace = true;
		}
	}

	public void AddLife(float fLife)
	{
		if (PlayerLife <= 0.0f)
		{
			return;
		}
		PlayerLife = Mathf.Clamp01(PlayerLife + fLife);
		if (CarFX != null && PlayerLife >= 0.2f)
		{
			CarFX.StopDamageAlarmSFX();
		}
	}

	public void CollectShootBonus(float fSeconds)
	{
		m_fExtraShootTimeLeft += fSeconds;
		m_fOverheating = 0.0f;
		if (m_bOverheated && m_hud != null)
		{
			m_hud.StopShowOverheatingLogo();
		}
		m_bOverheated = false;
		SetExtraPower(true);
	}

	public void StartShowCollectibleEffect(Color color)
	{
		if (CarFX != null)
		{
			CarFX.PlayOneShotSFX(CLIP.COLLECTIBLE_PICKUP);
		}
	}

	public void MultiplySpeed(float fCoef)
	{
		m_fSpeedCoef *= fCoef;
		speed *= fCoef;
	}

	public IEnumerator LaunchShiver(float fStrength)
	{
		m_fShiverDuration = Mathf.Max(m_fShiverDuration, Mathf.Clamp01(fStrength));
		yield return null;
	}

	public void PlayDamageParticles()
	{
		if (CarFX != null)
		{
			CarFX.OnCollision(lwCar_FX.ShockType.Obstacle, Vector3.zero);
		}
	}

	/// <summary>
	/// Ratio of the player's shots that touched something, 0 when none was fired.
	/// </summary>
	public float ComputeShootPrecisionRatio()
	{
		int nFired = 0;
		int nTouched = 0;
		if (m_shoots != null)
		{
			foreach (FF_ShootsBase shoots in new FF_ShootsBase[] { m_shoots[0], m_shoots[1], m_missiles })
			{
				nFired += shoots.m_nFiredShootCount;
				nTouched += shoots.m_nTouchedShootCount;
			}
		}
		return nFired > 0 ? Mathf.Clamp01((float)nTouched / nFired) : 0.0f;
	}

	/// <summary>
	/// The slots of the end score the car knows (EndScoreType ENEMIES, OBSTACLES, BONUS): count and points.
	/// </summary>
	public EndScoreData CurrentScoreData
	{
		get { return m_scoreData; }
	}

	void SetScore(EndScoreType type, int nScore)
	{
		if (nScore > m_scoreData.m_data[(int)type].nScore)
		{
			m_scoreData.m_data[(int)type].fValue += 1.0f;
		}
		m_scoreData.m_data[(int)type].nScore = nScore;
	}

	public void Respawn(Vector3 v3Pos, Quaternion qRot)
	{
		transform.position = v3Pos + qRot * Vector3.up * m_fRideHeight;
		transform.rotation = qRot;
		speed *= 0.5f;
		kinematicVelocity = Vector3.zero;
		FlyingHeight = 0.0f;
		ChangeFlyingState(false);
		contacts = null;
	}

	// A crash into a traffic or enemy car runs the crash cut scene with it (the replay looks for the hit again).
	void OnCollisionEnter(Collision collision)
	{
		contacts = collision.contacts;
		m_lastHitTransform = collision.transform.root;
		if (m_bIsSeekingReplayHit && (m_ReplayRigidbody == null || collision.rigidbody == m_ReplayRigidbody))
		{
			m_bReplayHit = true;
			m_bIsSeekingReplayHit = false;
		}
		if (bUsedInCutScene || CurrentPhase != GameState.Phase.Racing)
		{
			return;
		}
		if (collision.transform.GetComponent(typeof(ICutSceneable)) != null && collision.contacts.Length > 0)
		{
			Debug.Log("FF_CarGameplay: the car crashes into " + collision.gameObject.name);
			if (CarFX != null)
				CarFX.OnCollision(lwCar_FX.ShockType.Car, collision.impactForceSum);
			if (m_stats != null)
				m_stats.AddCrash();
			GameSingleton.Instance.gameState.Crash(transform, collision.transform, collision.contacts[0].point, collision.relativeVelocity, true);
		}
	}
}
