/*
 * Gameplay of the player's car: it drives along the generated road (the road gives the position,
 * direction and side of the car's path point), steered by lwCar_Control, can fly when the fly button
 * is held, fires its lasers and missiles from the HUD buttons, and keeps the race figures: life and
 * damage, missiles, enemy / obstacle / bonus scores, shot precision and the flight time. Death ends the
 * race. It keeps the last three physics poses for the crash replay (ICutSceneable).
 * The plain driving model (no wheel physics) is a starting point: the car holds the road surface
 * at its height while grounded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Crazy Cars/Car/Gameplay")]
public class FF_CarGameplay : MonoBehaviour, ICutSceneable
{
	// Driving
	public float MaxSpeed = 40.0f;
	public float MaxBoostSpeed = 60.0f;
	public float m_fAcceleration = 10.0f;
	public float m_fBrake = 30.0f;
	public float m_fLateralSpeed = 12.0f;
	public float m_fRideHeight = 0.5f;
	public float FlyingHeight = 0.0f;
	public float m_fFlyingHeightMax = 20.0f;
	public float m_fFlyingSpeed = 10.0f;
	public float m_fFlyingTimeMax = 10.0f;
	public float m_fOverheatDuration = 5.0f;

	public Transform VisualRoot = null;
	public Transform m_interpolateRoot = null;
	public Transform FixedCamPos = null;

	public DynamicRoad DynRoad { get; set; }
	public FF_DifficultyPreset DifficultyPreset { get; set; }
	public FF_FlyingCar FlyingCar { get; set; }
	public lwCar_Control CarControl { get; private set; }
	public lwCar_FX CarFX { get; private set; }

	// State read by the FX, the camera and the HUD
	public float speed { get; private set; }
	public bool isGrounded { get { return !isFlying && FlyingHeight <= 0.0f; } }
	public bool isFlying { get; private set; }
	public bool isBoosting { get; private set; }
	public bool isDrifting { get; private set; }
	public bool isJumping { get; private set; }
	public bool isInSuction { get; private set; }
	public bool isSmoking { get; set; }
	public bool isBackTrack { get; private set; }
	public float driftVelAngle { get; private set; }
	public float driftDuration { get; private set; }
	public float FakeDriftAmount { get; private set; }
	public int CollidingWallsCount { get; private set; }
	public ContactPoint[] contacts { get; private set; }
	public Vector3 kinematicVelocity { get; private set; }
	public float kinematicVelocityMagnitude { get { return kinematicVelocity.magnitude; } }
	public float kinematicVelocitySqrMagnitude { get { return kinematicVelocity.sqrMagnitude; } }
	public float velocityMagnitude { get { return rigidbody != null ? rigidbody.velocity.magnitude : speed; } }
	public float FlyingHeightCoef { get { return m_fFlyingHeightMax > 0.0f ? Mathf.Clamp01(FlyingHeight / m_fFlyingHeightMax) : 0.0f; } }

	// Race figures
	public float PlayerLife { get; private set; }
	public float DamagesValue { get { return 1.0f - PlayerLife; } }
	public float DamagesPercent { get { return DamagesValue * 100.0f; } }
	public float FlyingTime { get; private set; }
	public float FlyingValue { get { return m_fFlyingTimeMax > 0.0f ? Mathf.Clamp01(FlyingTime / m_fFlyingTimeMax) : 0.0f; } }
	public int m_nMissileCount = 0;
	public int EnemyScore { get; set; }
	public int ObstacleScore { get; set; }
	public int BonusScore { get; set; }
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
	float m_fSpeedCoef = 1.0f;
	float m_fLateralPos = 0.0f;
	bool m_bOverheated = false;
	bool m_bIsDead = false;

	void Awake()
	{
		PlayerLife = 1.0f;
		CarControl = GetComponent<lwCar_Control>();
		CarFX = GetComponent<lwCar_FX>();
		if (VisualRoot == null)
			VisualRoot = transform.Find("VisualRoot") != null ? transform.Find("VisualRoot") : transform;
		if (m_interpolateRoot == null)
			m_interpolateRoot = VisualRoot.Find("InterpolateRoot") != null ? VisualRoot.Find("InterpolateRoot") : VisualRoot;
		if (FixedCamPos == null)
			FixedCamPos = m_interpolateRoot;
		v3PrevFramePosition = new Vector3[3];
		qPrevFrameRotation = new Quaternion[3];
		v3PrevFrameVelocity = new Vector3[3];
		v3PrevFrameAngularV = new Vector3[3];
	}

	void Start()
	{
		if (DifficultyPreset != null)
			m_nMissileCount = DifficultyPreset.m_nStartingMissileCount;
		m_shoots = new FF_ShootsBase[] { AddWeapon(FF_ShootType.BULLET, FF_ShootPrefab.BULLET_PLAYER) };
		m_missiles = AddWeapon(FF_ShootType.MISSILE, FF_ShootPrefab.MISSILE);
		m_missiles.m_bIsAutoGuided = true;
		m_missiles.m_nShootCountMax = 1;
	}

	FF_ShootsBase AddWeapon(FF_ShootType type, FF_ShootPrefab prefab)
	{
		FF_ShootsBase shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
		shoots.m_type = type;
		shoots.m_shootPrefab = prefab;
		shoots.m_shootSource = FF_ShootSource.PLAYER;
		shoots.m_ownerObj = gameObject;
		shoots.m_v3ShootOffset = Vector3.forward * 2.0f;
		shoots.m_shootPreset = GetComponent<FF_ShootPreset>();
		return shoots;
	}

	public void SetHud(FF_Hud hud)
	{
		m_hud = hud;
	}

	void FixedUpdate()
	{
		for (int i = 2; i > 0; --i) {
			v3PrevFramePosition[i] = v3PrevFramePosition[i - 1];
			qPrevFrameRotation[i] = qPrevFrameRotation[i - 1];
			v3PrevFrameVelocity[i] = v3PrevFrameVelocity[i - 1];
			v3PrevFrameAngularV[i] = v3PrevFrameAngularV[i - 1];
		}
		v3PrevFramePosition[0] = transform.position;
		qPrevFrameRotation[0] = transform.rotation;
		if (rigidbody != null) {
			v3PrevFrameVelocity[0] = rigidbody.velocity;
			v3PrevFrameAngularV[0] = rigidbody.angularVelocity;
		}
	}

	void Update()
	{
		if (bUsedInCutScene || DynRoad == null || CarControl == null)
			return;
		GameState gameState = GameSingleton.Instance.gameState;
		bool bRacing = gameState != null && gameState.phase == GameState.Phase.Racing;
		float dt = Time.deltaTime;

		// speed along the road
		float fThrottle = bRacing || m_bIsInEndMode ? CarControl.ThrottleAxis : 0.0f;
		float fMax = (isBoosting ? MaxBoostSpeed : MaxSpeed) * m_fSpeedCoef;
		if (fThrottle >= 0.0f)
			speed = Mathf.MoveTowards(speed, fMax * fThrottle, m_fAcceleration * dt);
		else
			speed = Mathf.MoveTowards(speed, 0.0f, m_fBrake * -fThrottle * dt);
		m_fSpeedCoef = Mathf.MoveTowards(m_fSpeedCoef, 1.0f, 0.5f * dt);

		// lateral position, kept inside the road
		float fLimit = Mathf.Max(0.0f, DynRoad.m_fLimitLateralRoad * 0.5f - 1.0f);
		m_fLateralPos = Mathf.Clamp(DynRoad.m_fLateralRoadPos + CarControl.SteerAxis * m_fLateralSpeed * dt, -fLimit, fLimit);

		UpdateFlight(bRacing, dt);

		Vector3 v3Forward = DynRoad.currentWorldRoadDirection;
		Vector3 v3Pos = DynRoad.m_v3CurrentWorldPosition + DynRoad.m_v3CurrentWorldRoadRightDir * m_fLateralPos
			+ DynRoad.m_v3CurrentWorldRoadNormal * (m_fRideHeight + FlyingHeight);
		v3Pos += v3Forward * speed * dt;
		kinematicVelocity = (v3Pos - transform.position) / Mathf.Max(dt, 0.0001f);
		transform.position = v3Pos;
		if (v3Forward != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(v3Forward, DynRoad.m_v3CurrentWorldRoadNormal);
		if (rigidbody != null)
			rigidbody.velocity = Vector3.zero;

		UpdateWeapons(bRacing, dt);
		m_fShiverDuration = Mathf.Max(0.0f, m_fShiverDuration - dt);
	}

	void UpdateFlight(bool bRacing, float dt)
	{
		bool bWantFly = bRacing && m_hud != null && m_hud.m_bIsUsingFlyButton && FlyingTime < m_fFlyingTimeMax;
		if (bWantFly != isFlying)
			ChangeFlyingState(bWantFly);
		float fCoeff = GameSingleton.Instance.context != null ? GameSingleton.Instance.context.GetFlightCoeff() : 1.0f;
		if (isFlying) {
			FlyingTime += dt;
			FlyingHeight = Mathf.Clamp(FlyingHeight + m_fFlyingSpeed * fCoeff * dt, 0.0f, m_fFlyingHeightMax);
		}
		else {
			FlyingHeight = Mathf.Max(0.0f, FlyingHeight - m_fFlyingSpeed * dt);
		}
	}

	void UpdateWeapons(bool bRacing, float dt)
	{
		m_fExtraShootTimeLeft = Mathf.Max(0.0f, m_fExtraShootTimeLeft - dt);
		bool bGun = bRacing && m_hud != null && m_hud.m_bIsUsingGunButton && !m_bOverheated;
		if (bGun) {
			// the extra-shoot bonus lets the gun fire without heating
			if (m_fExtraShootTimeLeft <= 0.0f)
				m_fOverheating = Mathf.Min(1.0f, m_fOverheating + dt / m_fOverheatDuration);
			foreach (FF_ShootsBase laser in m_shoots) {
				if (laser.CanShoot())
					laser.Shoot();
			}
			if (m_fOverheating >= 1.0f) {
				m_bOverheated = true;
				if (m_hud != null)
					m_hud.StartShowOverheatingLogo();
			}
		}
		else {
			m_fOverheating = Mathf.Max(0.0f, m_fOverheating - 0.5f * dt / m_fOverheatDuration);
			if (m_bOverheated && m_fOverheating <= 0.0f) {
				m_bOverheated = false;
				if (m_hud != null)
					m_hud.StopShowOverheatingLogo();
			}
		}
		if (bRacing && m_hud != null && m_hud.m_bIsUsingMissileButton && m_nMissileCount > 0 && m_missiles.CanShoot()) {
			m_missiles.Shoot();
			m_nMissileCount--;
		}
	}

	public void ChangeFlyingState(bool bFly)
	{
		isFlying = bFly;
		if (FlyingCar != null) {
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

	public void StopShoots()
	{
		if (m_shoots != null) {
			foreach (FF_ShootsBase laser in m_shoots)
				laser.SetActive(false);
		}
		if (m_missiles != null)
			m_missiles.SetActive(false);
	}

	public void StopSFX()
	{
		if (CarFX != null) {
			CarFX.StopOverheatSFX();
			CarFX.StopDamageAlarmSFX();
			CarFX.StopMissileLockSFX();
		}
	}

	public void AddDamages(float fDamages)
	{
		if (m_bIsDead || m_bIsInEndMode)
			return;
		PlayerLife = Mathf.Clamp01(PlayerLife - fDamages);
		if (m_hud != null)
			m_hud.ShowDamagesOnCorners(fDamages);
		if (CarFX != null && PlayerLife < 0.2f)
			CarFX.PlayDamageAlarmSFX();
		if (PlayerLife <= 0.0f) {
			// the player is dead: the race ends without the boss escaping
			m_bIsDead = true;
			GameSingleton.Instance.gameState.m_bEndOfRace = true;
		}
	}

	public void AddLife(float fLife)
	{
		PlayerLife = Mathf.Clamp01(PlayerLife + fLife);
		if (CarFX != null && PlayerLife >= 0.2f)
			CarFX.StopDamageAlarmSFX();
	}

	public void CollectShootBonus(float fSeconds)
	{
		m_fExtraShootTimeLeft += fSeconds;
		m_fOverheating = 0.0f;
	}

	public void StartShowCollectibleEffect(Color color)
	{
		if (CarFX != null)
			CarFX.PlayOneShotSFX(CLIP.COLLECTIBLE_PICKUP);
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
			CarFX.PlayOneShotSFX(CLIP.COL_OBS);
	}

	/// <summary>
	/// Ratio of the player's shots that touched something, 0 when none was fired.
	/// </summary>
	public float ComputeShootPrecisionRatio()
	{
		int nFired = 0;
		int nTouched = 0;
		if (m_shoots != null) {
			foreach (FF_ShootsBase laser in m_shoots) {
				nFired += laser.m_nFiredShootCount;
				nTouched += laser.m_nTouchedShootCount;
			}
		}
		if (m_missiles != null) {
			nFired += m_missiles.m_nFiredShootCount;
			nTouched += m_missiles.m_nTouchedShootCount;
		}
		return nFired > 0 ? Mathf.Clamp01((float)nTouched / nFired) : 0.0f;
	}

	/// <summary>
	/// The gameplay slots of the end score (EndScoreType ENEMIES, OBSTACLES, BONUS).
	/// </summary>
	public EndScoreData CurrentScoreData
	{
		get
		{
			EndScoreData data = new EndScoreData();
			data.m_data[(int)EndScoreType.ENEMIES].nScore = EnemyScore;
			data.m_data[(int)EndScoreType.OBSTACLES].nScore = ObstacleScore;
			data.m_data[(int)EndScoreType.BONUS].nScore = BonusScore;
			return data;
		}
	}

	public void Respawn(Vector3 v3Pos, Quaternion qRot)
	{
		transform.position = v3Pos;
		transform.rotation = qRot;
		speed = 0.0f;
		FlyingHeight = 0.0f;
		if (isFlying)
			ChangeFlyingState(false);
		m_lastHitTransform = null;
	}

	void OnCollisionEnter(Collision collision)
	{
		contacts = collision.contacts;
		m_lastHitTransform = collision.transform.root;
		if (m_bIsSeekingReplayHit && m_ReplayRigidbody != null && collision.rigidbody == m_ReplayRigidbody) {
			m_bReplayHit = true;
			m_bIsSeekingReplayHit = false;
		}
		if (bUsedInCutScene)
			return;
		if (collision.gameObject.GetComponent<TrafficCollider>() != null && contacts.Length > 0)
			GameSingleton.Instance.gameState.Crash(transform, collision.transform, contacts[0].point, collision.relativeVelocity, true);
	}
}
