// Combat assets: the enemy visuals and the AI prefab the enemy factory pools, the obstacles, the explosions, the enemy,
// shoot and obstacle presets, the collectible resources "Collectibles/..." and the enemies, obstacles and collectibles
// each track's segment data names. Art is blank.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterCombat()
		{
			for (int i = 0; i < (int)FF_CollectiblePoolType.Count; ++i)
			{
				FF_CollectiblePoolType type = (FF_CollectiblePoolType)i;
				Runtime.RegisterResource("Collectibles/" + type, () => Collectible(type));
			}
			Runtime.RegisterResource("Collectibles/Preset", () => Obj("CollectiblePreset").AddComponent<FF_CollectiblePreset>().gameObject);
			// Physics layer matrix: shots pass through shots (the twin lasers converge on their target), the player's
			// low-flying shots over the road.
			int nShoot = LayerMask.NameToLayer("Shoot"), nEnemyShoot = LayerMask.NameToLayer("EnemyShoot");
			Physics.IgnoreLayerCollision(nShoot, LayerMask.NameToLayer("Road"), true);
			Physics.IgnoreLayerCollision(nShoot, nShoot, true);
			Physics.IgnoreLayerCollision(nShoot, nEnemyShoot, true);
			Physics.IgnoreLayerCollision(nEnemyShoot, nEnemyShoot, true);
		}

		// A trigger on the "RoadTrigger" layer: only the player's trigger collider meets it.
		static GameObject Collectible(FF_CollectiblePoolType type)
		{
			GameObject go = Blank("Collectible_" + type);
			go.layer = LayerMask.NameToLayer("RoadTrigger");
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(3f, 3f, 3f);
			return go;
		}

		static partial void FillCombatAssets(AssetHolder holder)
		{
			using (Runtime.AssetScope())
			{
				int nEnemyTypes = (int)FF_EnemyType.Count;
				holder.m_enemyArray = new GameObject[nEnemyTypes];
				holder.m_enemyPresetArray = new FF_EnemyPreset[nEnemyTypes];
				holder.m_shootPresetArray = new FF_ShootPreset[nEnemyTypes];
				for (int i = 0; i < (int)FF_EnemyType.BOSS; ++i)
					holder.m_enemyArray[i] = EnemyVisual((FF_EnemyType)i);
				//                                    HP    score size min  max  detect state action height lane reverse
				EnemyPreset(holder, FF_EnemyType.MOVING, 0.6f, 100, 1f, 10f, 35f, 100f, 0f, 0f, 0f, 0f, 0f);
				EnemyPreset(holder, FF_EnemyType.STICKY, 0.8f, 150, 1f, 10f, 40f, 60f, 8f, 1f, 0f, 0f, 0f);
				EnemyPreset(holder, FF_EnemyType.TELEPORTING, 0.5f, 200, 1f, 20f, 40f, 80f, 10f, 2f, 3f, 0f, 0f);
				EnemyPreset(holder, FF_EnemyType.BOMBER, 0.5f, 200, 1f, 20f, 45f, 80f, 0f, 0f, 3f, 0f, 0f);
				EnemyPreset(holder, FF_EnemyType.KAMIKAZE, 0.3f, 120, 1f, 10f, 60f, 80f, 3f, 0f, 3f, 8f, -10f);
				//                                                                   damage delay speed range
				holder.m_shootPresetArray[(int)FF_EnemyType.STICKY] = EnemyShootPreset("Sticky", FF_ShootType.BULLET, 0.02f, 0.3f, 120f, 3f);
				holder.m_shootPresetArray[(int)FF_EnemyType.TELEPORTING] = EnemyShootPreset("Teleporting", FF_ShootType.MISSILE, 0.05f, 1f, 60f, 6f);
				holder.m_shootPresetArray[(int)FF_EnemyType.BOMBER] = EnemyShootPreset("Bomber", FF_ShootType.BOMB, 0.1f, 1f, 20f, 10f);
				holder.m_aiPrefab = AIPrefab();

				holder.m_obstacleArray = new GameObject[(int)FF_ObstacleType.Count];
				holder.m_obstaclePresetArray = new FF_ObstaclePreset[(int)FF_ObstacleType.Count];
				for (int i = 0; i < (int)FF_ObstacleType.Count; ++i)
				{
					FF_ObstacleType type = (FF_ObstacleType)i;
					bool bMine = type == FF_ObstacleType.MINE || type == FF_ObstacleType.BOSSMINE;
					GameObject obstacle = Blank("Obstacle_" + type);
					obstacle.AddComponent<BoxCollider>().size = bMine ? new Vector3(1.5f, 0.5f, 1.5f) : new Vector3(2f, 2f, 2f);
					holder.m_obstacleArray[i] = obstacle;
					FF_ObstaclePreset preset = Obj("ObstaclePreset_" + type).AddComponent<FF_ObstaclePreset>();
					preset.m_explosionSource = FF_ExplosionSource.OBSTACLE;
					preset.m_fExplosionRange = bMine ? 8f : 10f;
					preset.m_fExplosionDamage = 0.5f;
					preset.m_fExplosionPlayerVulnerability = 0.3f;
					preset.m_fMinSpeedDamagingPlayer = 10f;
					preset.m_fDamageSpeedCoeff = 0.005f;
					preset.m_fSlowFactor = 0.7f;
					preset.m_nScore = bMine ? 10 : 25;
					holder.m_obstaclePresetArray[i] = preset;
				}
				holder.m_tankTruckBurnedMat = new Material(Shader.Find("Diffuse"));

				holder.m_explosionArray = new GameObject[(int)FF_ExplosionType.Count];
				for (int i = 0; i < (int)FF_ExplosionType.Count; ++i)
				{
					// RANGE is the damage sphere; the others are particle systems with their renderer
					holder.m_explosionArray[i] = Blank("Explosion_" + (FF_ExplosionType)i);
					if (i != (int)FF_ExplosionType.RANGE)
						holder.m_explosionArray[i].AddComponent<ParticleSystem>();
				}
			}
			// The segment data names what each road segment holds (every track's 3 segments alike).
			foreach (GameObject track in holder.m_trackConfigArray)
			{
				SegmentData[] segments = track.GetComponent<TrackConfig>().TrackAsset.segmentDataArray;
				for (int i = 0; i < segments.Length; ++i)
				{
					segments[i].enemyDataArray = s_segmentEnemies[i % s_segmentEnemies.Length];
					segments[i].obstacleDataArray = s_segmentObstacles[i % s_segmentObstacles.Length];
					segments[i].collectibleDataArray = s_segmentCollectibles[i % s_segmentCollectibles.Length];
				}
			}
		}

		static FF_EnemyData Enemy(FF_EnemyType type, float fSegmentPos, float fLane, float fHeight)
		{
			return new FF_EnemyData { m_type = type, m_fSegmentPos = fSegmentPos, m_fRoadPos = fLane, m_fHeightPos = fHeight };
		}

		static FF_ObstacleData Obstacle(FF_ObstacleType type, float fSegmentPos, float fLane)
		{
			return new FF_ObstacleData { m_type = type, m_fSegmentPos = fSegmentPos, m_fRoadPos = fLane };
		}

		static FF_CollectibleData Pickup(FF_CollectibleType type, FF_CollectibleLevel level, float fSegmentPos)
		{
			return new FF_CollectibleData { m_type = type, m_level = level, m_fSegmentPos = fSegmentPos };
		}

		static readonly FF_EnemyData[][] s_segmentEnemies =
		{
			new[] { Enemy(FF_EnemyType.MOVING, 0.3f, 0f, 0.5f), Enemy(FF_EnemyType.MOVING, 0.7f, 1f, 0.5f) },
			new[] { Enemy(FF_EnemyType.STICKY, 0.3f, -1f, 0f), Enemy(FF_EnemyType.BOMBER, 0.7f, 1f, 5f) },
			new[] { Enemy(FF_EnemyType.TELEPORTING, 0.4f, 1f, 1f), Enemy(FF_EnemyType.KAMIKAZE, 0.8f, 0f, 3f) },
		};

		static readonly FF_ObstacleData[][] s_segmentObstacles =
		{
			new[] { Obstacle(FF_ObstacleType.BARRELS, 0.85f, 1.5f), Obstacle(FF_ObstacleType.MINE, 0.95f, 0f) },
			new[] { Obstacle(FF_ObstacleType.MINE, 0.5f, -1.5f) },
			new[] { Obstacle(FF_ObstacleType.BARRELS, 0.6f, -1.5f), Obstacle(FF_ObstacleType.MINE, 0.9f, 1.5f) },
		};

		static readonly FF_CollectibleData[][] s_segmentCollectibles =
		{
			new[] { Pickup(FF_CollectibleType.POINT, FF_CollectibleLevel.LEVEL2, 0.15f), Pickup(FF_CollectibleType.MISSILE, FF_CollectibleLevel.LEVEL1, 0.55f) },
			new[] { Pickup(FF_CollectibleType.LIFE, FF_CollectibleLevel.LEVEL1, 0.5f), Pickup(FF_CollectibleType.SHOOT, FF_CollectibleLevel.LEVEL2, 0.9f) },
			new[] { Pickup(FF_CollectibleType.POINT, FF_CollectibleLevel.LEVEL3, 0.3f) },
		};

		// An enemy visual: its box and the moving part "VisualRoot" (with 4 wheels, the sticky enemy spins them).
		static GameObject EnemyVisual(FF_EnemyType type)
		{
			GameObject go = Obj("Enemy_" + type);
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
			Transform root = Blank("VisualRoot", go.transform).transform;
			for (int i = 0; i < 4; ++i)
				Blank("Wheel_" + i, root).transform.localPosition = new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0.3f, i < 2 ? 1.3f : -1.3f);
			return go;
		}

		static void EnemyPreset(AssetHolder holder, FF_EnemyType type, float fHP, int nScore, float fSize, float fMinSpeed, float fMaxSpeed,
			float fDetect, float fState, float fAction, float fHeightSpeed, float fLaneSpeed, float fReverse)
		{
			FF_EnemyPreset p = Obj("EnemyPreset_" + type).AddComponent<FF_EnemyPreset>();
			p.m_fHP = fHP;
			p.m_nScore = nScore;
			p.m_fSizeCoeff = fSize;
			p.m_fMinSpeed = fMinSpeed;
			p.m_fMaxSpeed = fMaxSpeed;
			p.m_fDetectRange = fDetect;
			p.m_fStateDuration = fState;
			p.m_fActionDuration = fAction;
			p.m_fHeightSpeed = fHeightSpeed;
			p.m_fLaneSpeed = fLaneSpeed;
			p.m_fReverseSpeed = fReverse;
			p.m_explosionSource = FF_ExplosionSource.ENEMY;
			p.m_fExplosionRange = 8f;
			p.m_fExplosionDamage = 0.5f;
			p.m_fExplosionPlayerVulnerability = 0.2f;
			holder.m_enemyPresetArray[(int)type] = p;
		}

		static FF_ShootPreset EnemyShootPreset(string sName, FF_ShootType type, float fDamage, float fDelay, float fSpeed, float fRange)
		{
			FF_ShootPreset p = Obj("ShootPreset_" + sName).AddComponent<FF_ShootPreset>();
			p.m_shootType = type;
			p.m_explosionSource = FF_ExplosionSource.SHOOT;
			p.m_fFireDamage = fDamage;
			p.m_fFireDelay = fDelay;
			p.m_fFireSpeed = fSpeed;
			p.m_fFireMagnetization = 0.5f;
			p.m_fFirePrecision = 0.8f;
			p.m_fExtraPowerShootFactor = 1f;
			p.m_fExplosionRange = fRange;
			p.m_fExplosionDamage = fDamage;
			p.m_fExplosionPlayerVulnerability = 1f;
			return p;
		}

		// The AI car: under an empty root, "Steering" is the kinematic body steered in traffic space with its behaviours,
		// radar and brain; "Visual", beside it, the physics visual the enemy model goes under, jointed to the body, with
		// its collider relay, life bar and destroyed ghost.
		static GameObject AIPrefab()
		{
			GameObject root = Obj("AI");
			GameObject ai = Obj("Steering", root.transform);
			Rigidbody body = ai.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
			GameObject visualObj = Obj("Visual", root.transform);
			visualObj.AddComponent<Rigidbody>().useGravity = false;
			visualObj.AddComponent<Joint>().connectedBody = body;
			AIVisual visual = visualObj.AddComponent<AIVisual>();
			visual.m_lifeSlider = Sprite<UISlider>("LifeSlider", visualObj.transform);
			visual.m_destroyedGo = Blank("Destroyed", visualObj.transform);
			Animation anim = visual.m_destroyedGo.AddComponent<Animation>();
			anim.clip = new AnimationClip();
			anim.AddClip(anim.clip, "Explosion");
			SteeringAI steering = ai.AddComponent<SteeringAI>();
			steering.visual = visual;
			visualObj.AddComponent<AICollider>().steering = steering;
			ai.AddComponent<SteerForSphericalObstacleAvoidance>();
			ai.AddComponent<SteerForNeighborAvoidance>();
			ai.AddComponent<SteerForSeparation>();
			TrafficRadar radar = ai.AddComponent<TrafficRadar>();
			radar.ObstacleLayer = LayerMask.GetMask("Decor");
			radar.LayersChecked = LayerMask.GetMask("Default");
			ai.AddComponent<AIBrain>();
			return root;
		}
	}
}
