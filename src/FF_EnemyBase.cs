/*
 * Controls one pooled road enemy from setup to release. A spawner is expected to call SetInstance,
 * then SetPreset, then CreateAIBrain, which links the AI instance, its steering and visual to this
 * component and leaves steering off until EnableSteering(true). Each frame Update caps the AI
 * speed by the 2D distance to the player, refreshes the distance, direction and centre values that
 * the targeting and scoring methods read, and kills the enemy once it falls behind. ApplyDamages
 * subtracts HP from the per-enemy preset copy and, at zero, awards score and explodes. Destroy and
 * DestroyNow restore the visual and AI instance to their pools and remove the added components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//-------------------------------------------------------------------------
public class FF_EnemyBase : MonoBehaviour
{
	//-------------------------------------------------------------------------
	public delegate void OnDestroyDelegate(FF_EnemyBase enemy);
	//-------------------------------------------------------------------------
	static int				s_nEnemyId				 = 0;
	/// <summary>
	/// Detection range in world units. It is the distance at which both player-target scores fall
	/// to zero.
	/// </summary>
	static float			s_fMaxDistanceDetection	 = 500;

	public OnDestroyDelegate m_onDestroyCbk			= null;
	public FF_EnemyType		m_type					= FF_EnemyType.MOVING; 
	public Transform		m_visualTransform		= null;
	public Transform		m_interpolateRoot		= null;
	public Transform		m_visualParentTransform	= null;
	public Vector3			m_v3StartPosition		= Vector3.zero;
	public Quaternion		m_qStartRotation		= Quaternion.identity;
	public float			m_fGlobalPathIndex		= 0f;
	public float			m_fLaneIndex			= 0f;
	public float			m_fHeightOnRoad			= 2f;
	public GameObject		m_aiInstance			= null;
	public AIBrain			m_aiBrain				= null;
	public AICollider		m_aiCollider			= null;
	public AIVisual			m_aiVisual				= null;
	public Vector3			m_v3RoadPosition		= Vector3.zero;		// Road Position
	public Vector3			m_v3RoadDirection		= Vector3.zero;		// Normalized vector
	public Vector3			m_v3RoadRightDir		= Vector3.zero;		// Normalized vector
	public Vector3			m_v3RoadNormal			= Vector3.zero;		// Normalized vector
	public FF_EnemyPreset	m_enemyPreset			= null;
	public FF_ShootPreset	m_shootPreset			= null;
	public FF_ShootsBase	m_shoots				= null;
	public FF_CarGameplay	m_playerCar				= null;
	public lwCar_FX			m_playerFX				= null;
	/// <summary>
	/// Refreshed in Update only while a player car is set, so it keeps its last value otherwise.
	/// </summary>
	public float m_fDistanceToPlayerCar		{ get; private set; }
	public Vector3 m_v3DirectionToPlayerCar	{ get; private set; }
	/// <summary>
	/// World centre used for aiming, life slider and explosions: the interpolate root position plus
	/// the box collider offset rotated into world space.
	/// </summary>
	public Vector3 m_v3CenterPosition		{ get; private set; }

	protected float		m_fHeightSpeed		= 3f;
	/// <summary>
	/// Box collider centre scaled to the visual, raised by 40% of the collider height. It is
	/// computed once in CreateAIBrain.
	/// </summary>
	private Vector3		m_v3BoxColliderCenter		= Vector3.zero;

	private FF_InterpolateMove m_interpolateMove = null;

	//-------------------------------------------------------------------------
	// Use this for initialization
	protected virtual void Start()
	{

	}
	//-------------------------------------------------------------------------
	public virtual void Destroy()
	{
		// The callback runs first, while every field is still set, so a listener can still read
		// this enemy.
		if (m_onDestroyCbk != null) {
			m_onDestroyCbk(this);
		}
		// Hiding renderers and colliders right away stops a deferred destroy from leaving a
		// visible or hittable wreck for a frame.
		if (m_visualTransform != null) {
			lwUtils.SetColliderRecursively(m_visualTransform, false);
			lwUtils.SetRendererRecursively(m_visualTransform, false);
		}
		// The deferred path needs an active object because a coroutine cannot run on an inactive
		// one.
		if (GameContext.USE_LATE_DESTROY && gameObject.active) {
			StartCoroutine(LateDestroy());
			enabled = false;	// no Update (which would destroy it again) until the late destroy
		} else {
			DestroyNow();
		}
	}
	//-------------------------------------------------------------------------
	IEnumerator LateDestroy() {
		yield return null;
		DestroyNow();
	}
	//-------------------------------------------------------------------------
	public void DestroyNow()
	{
		// All cleanup here, including removing this component, runs only when a visual is still
		// attached. Colliders, renderers, layer and colour are restored first so the visual comes
		// back from the pool ready for reuse.
		if (m_visualTransform != null) {
			lwUtils.SetColliderRecursively(m_visualTransform, true);
			lwUtils.SetLayerRecursively(m_visualTransform, 0);
			lwUtils.SetRendererRecursively(m_visualTransform, true);
			SetColor(Color.white);
			if (m_interpolateMove != null) {
				Destroy(m_interpolateMove);
				m_interpolateMove = null;
			}
			// The root's local pose is reset so the next enemy that takes this visual from the
			// pool starts with no leftover offset.
			if (m_interpolateRoot != null) {
				m_interpolateRoot.localPosition = Vector3.zero;
				m_interpolateRoot.localRotation = Quaternion.identity;
				m_interpolateRoot = null;
			}

			FF_ObjectPool pool = null;

			// Take Back All Pools and Put Instances !!!
			pool = FF_EnemyFactory.GetPool(m_type);
			// The visual goes back to the pool chosen by m_type, so subclasses must set m_type to
			// match the pool the visual came from.
			if (pool != null) {
				pool.PoolObject(m_visualTransform.gameObject);
				m_visualTransform = null;
			}
			pool = FF_EnemyFactory.GetAiPool();
			if (pool != null && m_aiInstance != null) {
				pool.PoolObject(m_aiInstance);
				m_aiInstance = null;
			}

			// Destroy Compoennts
			if (m_aiCollider != null) {
				m_aiCollider.Destroy();
				m_aiCollider = null;
			}
			// The presets and shoots were added as components by SetPreset and subclasses, so they
			// are destroyed rather than pooled.
			if (m_enemyPreset != null) {
				Destroy(m_enemyPreset);
				m_enemyPreset = null;
			}
			if (m_shootPreset != null) {
				Destroy(m_shootPreset);
				m_shootPreset = null;
			}
			if (m_shoots != null) {
				Destroy(m_shoots);
				m_shoots = null;
			}
			if (m_aiVisual != null) {
				var audioSource = m_aiVisual.GetComponent<AudioSource>();
				if (audioSource != null) {
					audioSource.Stop();
				}
				m_aiVisual.DestoyInstance();
				m_aiVisual = null;
			}
			m_aiBrain = null;
			m_onDestroyCbk = null;
			Destroy(this);
		}
	}

	//-------------------------------------------------------------------------
	protected virtual void Update()
	{
		if (m_visualTransform != null)
		{
			// Lerp clamps its factor, so speed runs from max at distance 0 to min at 50 units and
			// beyond. For example, at 25 units the factor is 0.5, which gives the midpoint of the
			// two speeds.
			float fPlayerDistance2D = m_aiBrain.GetPlayerDistance2D();
			float fMaxSpeed = Mathf.Lerp(m_enemyPreset.m_fMaxSpeed, m_enemyPreset.m_fMinSpeed, Mathf.Abs(fPlayerDistance2D * 0.02f));
			// The preset speed is in meters and is converted into path index units for the brain.
			// GetSpeed divides by the same factor.
			m_aiBrain.SetMaxSpeed(fMaxSpeed * GameSingleton.Instance.pathAdapter.meter2VisualPathIndex);

			if (m_playerCar != null) {
				Vector3 v3DistanceToPlayerCar = m_playerCar.m_interpolateRoot.position - m_interpolateRoot.position;
				m_fDistanceToPlayerCar = v3DistanceToPlayerCar.magnitude;
				m_v3DirectionToPlayerCar = v3DistanceToPlayerCar / m_fDistanceToPlayerCar;
			}

			if (m_interpolateRoot != null) {
				m_v3CenterPosition = m_interpolateRoot.position;
				m_v3CenterPosition += m_interpolateRoot.TransformDirection(m_v3BoxColliderCenter);
			}

			if (m_aiVisual) {
				m_aiVisual.UpdateLifeSliderPosition(m_v3CenterPosition);
			}

			// Kill is too behind !!!
			if (m_aiBrain.Steering.Position.z - GetPlayerPosition().z < -10f) {
				Destroy();
			}
		}
	}
	//-------------------------------------------------------------------------
	protected void FixedUpdate() {
		if (GameContext.USE_NO_JERKS && m_interpolateMove != null) {
			// Interpolation only gets a new target on physics steps, which matches when the visual
			// is moved.
			m_interpolateMove.UpdatePosition(m_visualTransform.position);
		}
	}
	//-------------------------------------------------------------------------
	public void ApplyStartTransform()
	{
		if (m_visualTransform != null) {
			m_visualTransform.position = m_v3StartPosition;
			m_visualTransform.rotation = m_qStartRotation;
		} else {
			Debug.LogError("m_visualTransform at null !!!");
		}
	}
	//-------------------------------------------------------------------------
	public void	SetInstance(GameObject aiInstance, string sName)
	{
		m_aiInstance = aiInstance;
		m_aiInstance.name = sName;
	}
	//-------------------------------------------------------------------------
	public virtual void	SetPreset(int nNumPreset)
	{
		if (m_aiInstance != null) {
			// The shared preset from AssetHolder is copied into a new component on the AI
			// instance, so damage to m_fHP changes only this enemy.
			FF_EnemyPreset enemyPreset = AssetHolder.get().GetEnemyPreset(nNumPreset);
			if (enemyPreset != null) {
				m_enemyPreset = m_aiInstance.AddComponent<FF_EnemyPreset>();
				m_enemyPreset.CopyPreset(enemyPreset);
			}

			FF_ShootPreset shootPreset = AssetHolder.get().GetShootPreset(nNumPreset);
			if (shootPreset != null) {
				m_shootPreset = m_aiInstance.AddComponent<FF_ShootPreset>();
				m_shootPreset.CopyPreset(shootPreset);
			}
		}
	}
	//-------------------------------------------------------------------------
	public virtual void CreateAIBrain()
	{
		if (m_aiInstance != null) {
			if (m_visualTransform == null) {
				Debug.LogError("EnemyBase : no m_visualTransform !!!");
			}
			if (m_interpolateRoot == null) {
				Debug.LogError("EnemyBase : no m_interpolateRoot !!!");
			}
			// The brain must exist in the AI instance's children. The calls after this line use it
			// without a null check.
			m_aiBrain = m_aiInstance.GetComponentInChildren<AIBrain>();
			m_aiBrain.Steering.m_enemyBase = this;
			m_aiBrain.Steering.m_bAmIBoss = m_type == FF_EnemyType.BOSS;
			// The static counter gives each brain a distinct, increasing id across all enemies.
			m_aiBrain.Init(s_nEnemyId++, DifficultyLevel.EASY, 0, m_fGlobalPathIndex, m_fLaneIndex, m_fHeightOnRoad);
			m_aiVisual = m_aiBrain.Steering.visual;
			// The AI visual and steering both start at the enemy's visual pose so the brain begins
			// where the enemy is drawn.
			Transform trVisualInstance = m_aiVisual.transform;
			trVisualInstance.position = m_visualTransform.position;
			trVisualInstance.rotation = m_visualTransform.rotation;
			Transform steeringTransform = m_aiBrain.Steering.transform;
			steeringTransform.position = m_visualTransform.position;
			steeringTransform.rotation = m_visualTransform.rotation;
			m_aiVisual.visualPrefab = m_visualTransform.gameObject;

			// Bosses get a wider, taller life slider drawn higher above the enemy.
			if (m_type == FF_EnemyType.BOSS) {
				m_aiVisual.m_lifeSlider.width = 40;
				m_aiVisual.m_lifeSlider.height = 2;
				m_aiVisual.m_fLifeSliderHeight = 5;
			} else {
				m_aiVisual.m_lifeSlider.width = 10;
				m_aiVisual.m_lifeSlider.height = 1;
				m_aiVisual.m_fLifeSliderHeight = 2;
			}
			var audioSource = m_aiVisual.GetComponent<AudioSource>();
			if (audioSource != null) {
				// On low platforms the engine sound is removed, not just muted.
				if (GameContext.LOW_PLATFORM) {
					Destroy(audioSource);
				} else {
					audioSource.Play();
				}
			}

			m_aiCollider = (AICollider) trVisualInstance.gameObject.GetComponent(typeof(AICollider));
			if (m_aiCollider != null) {
				m_aiCollider.m_enemyBase = this;
			}
			m_aiVisual.rigidbody.mass = 1000f;
			m_aiVisual.Init();
			m_visualParentTransform = trVisualInstance;

			// find BoxCollider Center
			m_v3BoxColliderCenter = Vector3.zero;
			// Example: a collider with center (0,0.5,0), size.y 2 and unit scale gives (0,0.5,0)
			// plus 0.8 up, which is (0,1.3,0).
			BoxCollider boxCollider = m_visualTransform.GetComponent<BoxCollider>();
			if (boxCollider != null) {
				m_v3BoxColliderCenter = Vector3.Scale(boxCollider.center, m_visualTransform.localScale);
				m_v3BoxColliderCenter += Vector3.up * boxCollider.size.y * 0.4f * m_visualTransform.localScale.y;
			}

			// Inactive AIBrain
			EnableSteering(false);

			// Interpolate Component
			if (GameContext.USE_NO_JERKS) {
				m_interpolateMove = gameObject.AddComponent<FF_InterpolateMove>();
				if (m_interpolateMove != null) {
					// Only the position is smoothed. The rotation is left to the root.
					m_interpolateMove.m_visualTr = m_interpolateRoot;
					m_interpolateMove.m_bUpdatePos = true;
					m_interpolateMove.m_bUpdateRot = false;
				}
			}
		}
	}
	//-------------------------------------------------------------------------
	public void SetSkirtObstacles(bool bSkirtObstacles)
	{
		if (m_aiBrain != null) {
			TrafficRadar radar = m_aiBrain.GetComponent<TrafficRadar>();
			if (radar != null) {
				// The two settings are kept opposite: when the radar does not skirt obstacles,
				// steering changes lane directly.
				radar.m_bSkirtObstacles = bSkirtObstacles;
			}
			m_aiBrain.Steering.m_bDirectChangeLaneIndex = !bSkirtObstacles;
		}
	}
	//-------------------------------------------------------------------------
	public bool IsSkirtObstacles()
	{
		if (m_aiBrain != null) {
			TrafficRadar radar = m_aiBrain.GetComponent<TrafficRadar>();
			if (radar != null) {
				return radar.m_bSkirtObstacles;
			}
		}
		return false;
	}
	//-------------------------------------------------------------------------
	public void EnableSteering(bool bEnable)
	{
		if (m_aiBrain != null) {
			m_aiBrain.Steering.enabled = bEnable;
		}
	}
	//-------------------------------------------------------------------------
	public void SetColor(Color color)
	{
		if (m_interpolateRoot != null && m_interpolateRoot.renderer != null) {
			m_interpolateRoot.renderer.material.color = color;
		}
	}
	//-------------------------------------------------------------------------
	public float GetSpeed()
	{
		if (m_aiBrain != null && m_aiBrain.Steering != null) {
			// Converts the brain's path index speed back into meters, the reverse of the
			// conversion in Update.
			return m_aiBrain.Steering.MaxSpeed / GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;
		}
		return 0f;
	}
	//-------------------------------------------------------------------------
	public Vector3 GetVelocity()
	{
		return	m_v3RoadDirection * GetSpeed();
	}
	//-------------------------------------------------------------------------
	protected float GetPlayerSpeed()
	{
		return GameSingleton.Instance.gameState.playerObj.GetComponent<VehicleAdapter>().RoadSpeed;
	}
	//-------------------------------------------------------------------------
	protected Vector3 GetPlayerPosition()
	{
		VehicleAdapter vehicleAdapter = GameSingleton.Instance.gameState.playerObj.GetComponent<VehicleAdapter>();
		if (vehicleAdapter != null) {
			return vehicleAdapter.Position;
		}
		// Returns the origin when the player object has no VehicleAdapter.
		return Vector3.zero;
	}
	//-------------------------------------------------------------------------
	// Targeting --------------------------------------------------------------
	//-------------------------------------------------------------------------
	public Vector3 ComputePlayerTarget()
	{
		Vector3 v3PlayerShootTarget = Vector3.zero;

		if (m_playerCar != null && m_shoots != null) {
			// Lead time is distance over closing speed. Example: 100 units, shot speed 80 and
			// player speed 20 give 1 second, so the aim point is the player position plus one
			// second of its velocity.
			float fImpactTime = m_fDistanceToPlayerCar / (m_shoots.m_fShootSpeed + m_playerCar.kinematicVelocityMagnitude);
			Vector3 playerVelocity = m_playerCar.kinematicVelocity;
			// The aim point is half a unit above the player root, along the root's own up axis.
			Vector3 playerInterpolatePos = m_playerCar.m_interpolateRoot.position + m_playerCar.m_interpolateRoot.TransformDirection(Vector3.up * 0.5f);
			v3PlayerShootTarget = playerInterpolatePos + playerVelocity * fImpactTime;
		}
		// Returns Vector3.zero when no player car or shoots are set.
		return v3PlayerShootTarget;
	}
	//-------------------------------------------------------------------------
	public float ComputeTargetScoreForPlayer()
	{
		if (m_playerCar != null) {
			float fMaxDistance		= s_fMaxDistanceDetection;
			Vector3 v3DirectionFF	= m_playerCar.m_interpolateRoot.forward;
			// Dot of the player's forward with the direction from the player to this enemy. It is
			// 1 when the enemy is straight ahead.
			float fDirectionFactor	= Vector3.Dot(v3DirectionFF, -m_v3DirectionToPlayerCar);
			float fDistanceFactor	= Mathf.Clamp(fMaxDistance - m_fDistanceToPlayerCar, 0f, fMaxDistance);

			// The distance factor falls linearly from 1 at zero distance to 0 at the detection
			// range. The direction factor is 0 at a dot of 0.8 or less. Example: 250 units away
			// with a dot of 0.9 scores 0.5 × 0.5 = 0.25.
			float fNormalisedScore = (fDistanceFactor / fMaxDistance) * Mathf.InverseLerp(0.8f, 1.0f, fDirectionFactor);
			return fNormalisedScore;
		}
		return 0f;
	}
	//-------------------------------------------------------------------------
	public virtual bool ChooseMeForPlayerTarget()
	{
		if (m_playerCar != null) {
			var shoots = m_playerCar.m_shoots;
			if (shoots != null) {
				Vector3 v3DirectionFF = m_playerCar.m_interpolateRoot.forward;
				bool bMobile = GameContext.MOBILE_VERSION;
				foreach (FF_ShootsBase laser in shoots) {
					// When a laser has no positive speed, one second of lead is used.
					float fImpactTime = laser.m_fShootSpeed > 0f ? (m_fDistanceToPlayerCar / laser.m_fShootSpeed) : 1f;
					Vector3 v3Velocity = GetVelocity();
					// Each laser aims at where this enemy's centre will be after the laser's
					// travel time, moving along the road direction.
					Vector3 v3Target = m_v3CenterPosition + v3Velocity * fImpactTime;

					laser.m_v3ShootTarget = v3Target;
					Vector3 v3Dir		= v3Target - laser.m_v3ShootStartingWorldPosition;
					float fDistance		= v3Dir.magnitude;
					Vector3 v3DirNorm	= v3Dir / fDistance;
					float fDirectionFactor	= Vector3.Dot(v3DirNorm, v3DirectionFF);
					float fAngleMin = bMobile ? 0.85f : 0.9f;
					float fAngleMax = 0.995f;
					float fAngleFactor = Mathf.InverseLerp(fAngleMin, fAngleMax, fDirectionFactor);
					float fDistanceMax = bMobile ? 40f : 30f;
					float fDetectRange = s_fMaxDistanceDetection * (bMobile ? 1.5f : 1f);
					// The arguments are reversed, so the factor is 1 at or inside 30 units (40 on
					// mobile) and 0 at or beyond the detection range (1.5 times larger on mobile).
					float fDistanceFactor = Mathf.InverseLerp(fDetectRange, fDistanceMax, fDistance);
					// Magnetization is 0 unless the target is within the angle cone and the
					// detection range. Example: dot 0.9475 on desktop gives an angle factor of
					// 0.5.
					laser.m_fShootMagnetization = fAngleFactor * fDistanceFactor;
					laser.m_fShootPrecision = 1f;
				}
			}

			var missiles = m_playerCar.m_missiles;
			if (missiles != null) {
				// Missiles follow the interpolate root and aim at the same collider offset used
				// for the centre position.
				missiles.TargetTransform = m_interpolateRoot;
				missiles.m_v3TargetOffset = m_v3BoxColliderCenter;
			}

			// Returns true whenever a player car is set, even if it has no lasers or missiles.
			return true;
		}
		return false;
	}
	//-------------------------------------------------------------------------
	// Various Action ---------------------------------------------------------
	//-------------------------------------------------------------------------
	public void ChangeLaneIndex(float fLaneIndex, float fSpeed)
	{
		m_fLaneIndex = fLaneIndex;

		if (m_aiBrain != null) {
			m_aiBrain.Steering.targetLaneIndex = fLaneIndex;

			// Enemy Car
			if (fSpeed <= 0f) {
				// A non-positive speed snaps the instance to the new lane at once instead of
				// steering toward it.
				m_aiBrain.Steering.Instance.fLaneIndex = fLaneIndex;
			} else {
				// fSpeed [0.0 ; 1.0] 0.2f = Smooth correction, 1.0f = Direct
				m_aiBrain.Steering.m_fTargetLaneCoef = fSpeed;
			}
		}
	}
	//-------------------------------------------------------------------------
	public float GetMaxOffsetLaneIndex()
	{
		if (m_aiBrain != null) {
			return m_aiBrain.Steering.m_fMaxOffsetLaneIndex;
		}
		// Without a brain, 2 lanes is used as the default offset.
		return 2f;
	}
	//-------------------------------------------------------------------------
	public float GetPlayerLaneIndex()
	{
		if (m_playerCar != null) {
			// Converts the player's lateral road position into a lane index. Example: 7 units at a
			// lane width of 3.5 gives lane 2.
			return m_playerCar.DynRoad.m_fLateralRoadPos / GameContext.LANE_WIDTH;
		}
		return 0f;
	}
	//-------------------------------------------------------------------------
	protected void SetActiveVisualAndCollider(Transform tr, bool bVisible, bool bActiveBC)
	{
		if (tr != null) {
			if (tr.renderer != null) {
				tr.renderer.enabled = bVisible;
			}
			if (tr.collider != null) {
				tr.collider.enabled = bActiveBC;
			}
			// Applies the same settings depth first to every descendant.
			foreach (Transform child in tr) { 
				SetActiveVisualAndCollider(child, bVisible, bActiveBC);
			}
		}
	}
	//-------------------------------------------------------------------------
	public bool IsVisible()
	{
		bool bRet = false;
		// Only the first renderer found on this object or its children decides the result.
		Renderer renderer = GetComponentInChildren<Renderer>();
		if (renderer != null) {
			bRet = renderer.enabled;
		}
		return bRet;
	}
	//-------------------------------------------------------------------------
	protected void PlaySFX(CLIP clip, float fPitch)
	{
		if (m_playerFX != null) {
			m_playerFX.PlayOneShotSFX(clip, 0.8f, fPitch);
		}
	}
	//-------------------------------------------------------------------------
	protected bool CloseInHeight(float fHeight)
	{
		bool bRet = false;

		if (m_visualTransform != null) {
			// The target height moves toward fHeight by at most m_fHeightSpeed per second.
			// Example: speed 3 at 0.02 s per frame gives 0.06 per call, so going from 2 to 3 takes
			// about 17 calls.
			float fDeltaHeight = m_fHeightSpeed * Time.deltaTime;
			if (fHeight > m_aiBrain.Steering.m_fTargetHeight + fDeltaHeight) {
				m_aiBrain.Steering.m_fTargetHeight += fDeltaHeight;
			} else if (fHeight < m_aiBrain.Steering.m_fTargetHeight - fDeltaHeight) {
				m_aiBrain.Steering.m_fTargetHeight -= fDeltaHeight;
			} else {
				// Within one step the height snaps to the goal, and true tells the caller the
				// height has been reached.
				m_aiBrain.Steering.m_fTargetHeight = fHeight;
				bRet = true;
			}
		}
		return bRet;
	}
	//-------------------------------------------------------------------------
	// Life Management --------------------------------------------------------
	//-------------------------------------------------------------------------
	public virtual void ApplyDamages(float fDamages)
	{
		if (m_visualTransform != null) {
			if (GameContext.DEBUG_NO_DAMAGES_FOR_ENEMIES) {
				fDamages = 0f;
			}
			// The HP is subtracted from the per-enemy copy made in SetPreset.
			m_enemyPreset.m_fHP -= fDamages;

			UpdateLifeSlider();
			// Death is only processed when an AI collider was found in CreateAIBrain.
			if (m_aiCollider != null) {
				m_aiCollider.StopShootReached();

				// Mort ?
				if (m_enemyPreset.m_fHP <= 0.0001f) {
					// Add Score to playerCar
					if (m_playerCar != null) {
						int nScore = m_enemyPreset.m_nScore;
						if (nScore > 0) {
							m_playerCar.EnemyScore += nScore;
							string sText = "+" + nScore + lwLangManager.GetInstance().GetString("str_mnu_pts");
							// Text grows with the log of the score. Example: 100 points with a
							// factor of 1 gives 10 + 4.6 × 2 ≈ 19.2.
							float fTextSize = 10f + Mathf.Log(nScore) * 2f * GameSingleton.Instance.config.m_fTextEffectSizeFactor;
							GameObject goTextTarget = FF_TextEffects.StartInstance(FF_TextEffectType.POINTS, sText, fTextSize, Vector3.forward * 10f, 1f);
							GameSingleton.Instance.gameState.hud.ApplyWorldTargetToScreenPos(m_visualTransform.position, goTextTarget.transform, 1f);
						}
					}
					Explode();
				} else {
					m_aiCollider.StartShootReached();
				}
			}
		}
	}
	//-------------------------------------------------------------------------
	public virtual void Explode()
	{
		// Explode does not call Destroy, so removal is left to the collider, the visual or the
		// caller.
		if (m_aiCollider != null) {
			m_aiCollider.Explode(m_v3CenterPosition);
		}
		if (m_aiVisual != null) {
			m_aiVisual.ShowDestroyedAnim();
		}
	}
	//-------------------------------------------------------------------------
	protected virtual void UpdateLifeSlider()
	{
		if (m_aiVisual != null) {
			m_aiVisual.UpdateLifeSliderValue(m_enemyPreset.m_fHP);
		}
	}
	//-------------------------------------------------------------------------
}
//-------------------------------------------------------------------------
