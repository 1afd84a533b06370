// Scene content: the "Race" scene (GameState) and the race assets the AssetHolder hands out: playable cars, HUD,
// camera, finish line, shadows, skidmarks, track configs with small track data, decor and road props, text effects,
// the player's shot prefabs. Art is blank.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		const int TRACK_SEGMENTS = 3;			// 4 control points each, 100 m apart
		/// <summary>
		/// CP_SPACING is the z step between consecutive control points in BuildTrackConfig.
		/// </summary>
		const float CP_SPACING = 100f;

		/// <summary>
		/// Besides binding the scene, this sets the physics layer matrix once, when registration
		/// runs, rather than each time the scene is built.
		/// </summary>
		static partial void RegisterRace()
		{
			Runtime.RegisterScene("Race", () =>
			{
				Obj("GameState").AddComponent<GameState>();
				// The scene's listener with the ambiance and effects sources (GameContext.AUDIOSRC_AMB, AUDIOSRC_SFX)
				GameObject listener = Obj("AudioListener");
				// One AudioListener with two AudioSources. Their order gives the ambiance and
				// effects sources named in the comment above.
				listener.AddComponent<AudioListener>();
				listener.AddComponent<AudioSource>();
				listener.AddComponent<AudioSource>();
			});
			// Physics layer matrix: the road triggers only meet the player's trigger collider.
			int nRoadTrigger = LayerMask.NameToLayer("RoadTrigger");
			// For every layer 0..31, collisions with RoadTrigger are ignored unless that layer is
			// PlayerTrigger. This also turns off RoadTrigger against itself.
			for (int i = 0; i < 32; ++i)
				Physics.IgnoreLayerCollision(nRoadTrigger, i, i != LayerMask.NameToLayer("PlayerTrigger"));
		}

		// The HUD's end box (end panels and their buttons), built by the boss part.
		static partial void BuildEndBox(Transform hudRoot);

		static partial void FillRaceAssets(AssetHolder holder)
		{
			// Everything in the block is made inside Runtime.AssetScope. The using statement
			// disposes the scope at the end, even if a builder throws.
			using (Runtime.AssetScope())
			{
				holder.m_playableCarArray = new GameObject[GameContext.CAR_COUNT];
				holder.m_carClipsArray = new Clips[GameContext.CAR_COUNT];
				for (int i = 0; i < GameContext.CAR_COUNT; ++i)
				{
					holder.m_playableCarArray[i] = BuildPlayableCar(i);
					// Each car gets 60 clips, CarClip0 to CarClip59, and a fresh CarSoundData.
					holder.m_carClipsArray[i] = new Clips { clips = Clips(60, "CarClip"), data = new CarSoundData() };
				}
				holder.Hud_Prefab = BuildHud();
				holder.Camera_Prefab = BuildRaceCamera();
				holder.m_finishLine = Obj("FinishLine");
				holder.m_finishLine.AddComponent<FinishLineTrigger>();
				holder.m_finishLine.layer = LayerMask.NameToLayer("RoadTrigger");	// only the player's trigger crosses it
				BoxCollider line = holder.m_finishLine.AddComponent<BoxCollider>();
				line.isTrigger = true;
				line.size = new Vector3(2f * GameContext.LANE_WIDTH, 30f, 2f);	// up to 15 m: over a car flying at GameConfig.flyingHeightMax
				holder.m_hardShadowPrefab = Blank("HardShadow");
				holder.m_softShadowPrefab = Blank("SoftShadow");
				// The projected shadow has only a Projector, with no mesh.
				holder.m_projShadowPrefab = Obj("ProjShadow");
				holder.m_projShadowPrefab.AddComponent<Projector>();
				holder.m_skidmarksPrefab = Obj("Skidmarks");
				holder.m_skidmarksPrefab.AddComponent<Skidmarks>();
				holder.m_splinterPrefab = Obj("Splinters");
				holder.m_splinterPrefab.AddComponent<ParticleEmitter>();
				holder.m_smokeParticlesPrefab = Obj("SmokeParticles");
				holder.m_smokeParticlesPrefab.AddComponent<ParticleEmitter>();
				holder.m_ambianceSoundArray = Clips(3, "Ambiance");
				holder.m_wallMaterial = new PhysicMaterial();
				// Ten track materials, each its own Diffuse Material object.
				holder.m_trackMaterialArray = new Material[10];
				for (int i = 0; i < holder.m_trackMaterialArray.Length; ++i)
					holder.m_trackMaterialArray[i] = new Material(Shader.Find("Diffuse"));
				// One blank per Props value below Count, named after the value, so the prop for
				// (Props)i sits at index i.
				holder.m_borderPropsArray = new GameObject[(int)Props.Count];
				for (int i = 0; i < holder.m_borderPropsArray.Length; ++i)
					holder.m_borderPropsArray[i] = Blank(((Props)i).ToString());
				holder.m_textEffectPrefabArray = new GameObject[(int)FF_TextEffectType.Count];
				for (int i = 0; i < holder.m_textEffectPrefabArray.Length; ++i)
				{
					// Each text effect is named after its FF_TextEffectType and has a Text child
					// carrying a UIPanel.
					GameObject effect = Obj("TextEffect_" + (FF_TextEffectType)i);
					Text("Text", effect.transform).gameObject.AddComponent<UIPanel>();
					holder.m_textEffectPrefabArray[i] = effect;
				}
				holder.m_shootPrefabArray = new GameObject[(int)FF_ShootPrefab.Count];
				for (int i = 0; i < holder.m_shootPrefabArray.Length; ++i)
				{
					GameObject shot = Blank("Shot_" + (FF_ShootPrefab)i);
					// The shot collider is 0.3 wide and high and 1.5 long along z.
					shot.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1.5f);
					holder.m_shootPrefabArray[i] = shot;
				}
				if (holder.m_obstacleArray == null) // blank stand-ins until the combat part (FillCombatAssets, after this) fills them
				{
					// Makes 9 obstacles, each with a BoxCollider, 8 explosions, 6 enemies and one
					// AI prefab. The whole block is skipped when m_obstacleArray is already set.
					holder.m_obstacleArray = new GameObject[9];
					holder.m_explosionArray = new GameObject[8];
					holder.m_enemyArray = new GameObject[6];
					for (int i = 0; i < 9; ++i) { holder.m_obstacleArray[i] = Blank("Obs" + i); holder.m_obstacleArray[i].AddComponent<BoxCollider>(); }
					for (int i = 0; i < 8; ++i) holder.m_explosionArray[i] = Blank("Explo" + i);
					for (int i = 0; i < 6; ++i) holder.m_enemyArray[i] = Blank("Enemy" + i);
					holder.m_aiPrefab = Blank("AI");
				}
				// Ten track configs, one for each track index 0..9.
				holder.m_trackConfigArray = new GameObject[10];
				for (int i = 0; i < holder.m_trackConfigArray.Length; ++i)
					holder.m_trackConfigArray[i] = BuildTrackConfig(i);
			}
		}

		/// <summary>
		/// Clip names run from sName0 to sName(nCount-1); for example, Clips(3, "Ambiance") gives
		/// Ambiance0 to Ambiance2.
		/// </summary>
		static AudioClip[] Clips(int nCount, string sName)
		{
			AudioClip[] clips = new AudioClip[nCount];
			for (int i = 0; i < nCount; ++i)
			{
				clips[i] = new AudioClip();
				clips[i].name = sName + i;
			}
			return clips;
		}

		// A blank visual: a mesh renderer with its material.
		static GameObject Blank(string sName, Transform parent = null)
		{
			GameObject go = Obj(sName, parent);
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			return go;
		}

		// The playable car: kinematic body, gameplay, control, FX, visuals, stats and road adapter; the visual root with
		// the body, the wings and the wheel pivots the flying car folds; a trigger collider (layer PlayerTrigger) and the
		// body's capsule along the car on the visual root (layer PlayerCarRenderer, as GameState sets it).
		static GameObject BuildPlayableCar(int nCar)
		{
			GameObject car = Obj("PlayableCar_" + nCar);
			Rigidbody body = car.AddComponent<Rigidbody>();
			// Kinematic and without gravity, so physics forces do not move the body; it moves only
			// when scripts set it.
			body.isKinematic = true;
			body.useGravity = false;
			body.mass = 1200f;
			Transform visualRoot = Obj("VisualRoot", car.transform).transform;
			visualRoot.gameObject.layer = LayerMask.NameToLayer("PlayerCarRenderer");
			CapsuleCollider hull = visualRoot.gameObject.AddComponent<CapsuleCollider>();
			// direction 2 lays the capsule along z. Radius 0.8 with center y 0.8 puts its bottom
			// at 0, and height 4.2 spans z -2.1 to 2.1, the same length as the trigger box below.
			hull.direction = 2;
			hull.radius = 0.8f;
			hull.height = 4.2f;
			hull.center = new Vector3(0f, 0.8f, 0f);
			Transform interpolateRoot = Obj("InterpolateRoot", visualRoot).transform;
			Transform carBody = Blank("TM_Body_Default", interpolateRoot).transform;
			Blank("Wing_L", carBody).transform.localPosition = new Vector3(-1f, 0.5f, 0f);
			Blank("Wing_R", carBody).transform.localPosition = new Vector3(1f, 0.5f, 0f);
			GameObject trigger = Obj("PlayerTrigger", car.transform);
			trigger.layer = LayerMask.NameToLayer("PlayerTrigger");
			// The box spans y 0 to 1.4 (center 0.7, size 1.4) and is 2 wide and 4.2 long.
			BoxCollider box = trigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 0.7f, 0f);
			box.size = new Vector3(2f, 1.4f, 4.2f);

			FF_CarGameplay gameplay = car.AddComponent<FF_CarGameplay>();
			gameplay.VisualRoot = visualRoot;
			gameplay.m_interpolateRoot = interpolateRoot;
			gameplay.FixedCamPos = Obj("FixedCamPos", interpolateRoot).transform;
			// Top speed grows by 2 per car index: car 0 has 38 and car 3 has 44. Boost adds 15,
			// giving 53 and 59.
			gameplay.MaxSpeed = 38f + 2f * nCar;
			gameplay.MaxBoostSpeed = gameplay.MaxSpeed + 15f;
			gameplay.m_laserPreset = ShootPreset(Obj("Preset_BULLET", car.transform), FF_ShootType.BULLET, 0.1f, 0.15f, 200f, 5f, 0f, 1f, 2f, 0f);
			gameplay.m_missilePreset = ShootPreset(Obj("Preset_MISSILE", car.transform), FF_ShootType.MISSILE, 0.5f, 0.5f, 80f, 10f, 0f, 1f, 2f, 0f);
			// CoM is created inside the AddComponent line, then found by name on the next line to
			// set it 0.6 up. transform.Find finds it because it is a direct child of the car.
			car.AddComponent<lwCar_Control>().CenterOfMass = Obj("CoM", car.transform).transform;
			car.transform.Find("CoM").localPosition = Vector3.up * 0.6f;

			lwCar_FX fx = car.AddComponent<lwCar_FX>();
			if (nCar < GameContext.CAR_COUNT - 1)	// the last car has no boost exhaust nor boost particles
			{
				fx.m_BoostExhaust = Blank("BoostExhaust", interpolateRoot).transform;
				fx.m_BoostParticles = Obj("BoostParticles", interpolateRoot).AddComponent<ParticleEmitter>();
			}
			lwCar_Visuals visuals = car.AddComponent<lwCar_Visuals>();
			// Wheel pivots sit at x ±0.8 and z ±1.3 (front positive), at height 0.35. Each pivot's
			// Wheel mesh comes back through out into the matching Mesh field.
			visuals.PivotFL = Wheel("Pivot_FL", interpolateRoot, -0.8f, 1.3f, out visuals.MeshFL);
			visuals.PivotFR = Wheel("Pivot_FR", interpolateRoot, 0.8f, 1.3f, out visuals.MeshFR);
			visuals.PivotRL = Wheel("Pivot_RL", interpolateRoot, -0.8f, -1.3f, out visuals.MeshRL);
			visuals.PivotRR = Wheel("Pivot_RR", interpolateRoot, 0.8f, -1.3f, out visuals.MeshRR);
			// Stats, upgrades, custom look and adapter are added with their fields left at their
			// defaults.
			car.AddComponent<lwCar_Stats>();
			car.AddComponent<lwCar_Upgrades>();
			car.AddComponent<lwCar_Custom>();
			car.AddComponent<VehicleAdapter>();
			return car;
		}

		static Transform Wheel(string sName, Transform parent, float fX, float fZ, out Transform mesh)
		{
			Transform pivot = Obj(sName, parent).transform;
			pivot.localPosition = new Vector3(fX, 0.35f, fZ);
			mesh = Blank("Wheel", pivot).transform;
			return pivot;
		}

		static GameObject BuildRaceCamera()
		{
			GameObject go = Obj("RaceCamera");
			// The race camera's field of view is 60°.
			go.AddComponent<Camera>().fieldOfView = 60f;
			go.AddComponent<CamSmoothFollow>();
			go.AddComponent<CZCamera>();
			go.AddComponent<GlowEffect>();
			go.AddComponent<ContrastStretchEffect>();
			go.AddComponent<CamFogLayer>();
			return go;
		}

		// A track: 3 segments of 4 control points 100 m apart (plus the 2 padding points), swaying sideways and
		// ending in line with its start so that the never ending path chains it to the next one.
		static GameObject BuildTrackConfig(int nTrack)
		{
			// The object name and the data name come from casting the index to TrackID, so each
			// index 0..9 should be a TrackID value.
			GameObject go = Obj("TrackConfig_" + (TrackID)nTrack);
			TrackConfig config = go.AddComponent<TrackConfig>();
			TrackData data = ScriptableObject.CreateInstance<TrackData>();
			data.name = ((TrackID)nTrack).ToString();
			// 3 × 4 + 3 = 15 points. Point i sits at z = 100 × (i - 1), so point 0 is at -100,
			// before the start, and point 14 is at 1300.
			int nCount = TRACK_SEGMENTS * 4 + 3;
			// The sway amplitude cycles through 10, 15 and 20 with nTrack % 3; track 4 gets 15.
			float fSway = 10f + 5f * (nTrack % 3);
			data.controlPointDataArray = new ControlPointData[nCount];
			for (int i = 0; i < nCount; ++i)
			{
				ControlPointData cp = new ControlPointData();
				// x completes one full sine period over the 12 steps from point 1 to point 13, so
				// both of those points are at x 0. With sway 15, point 4 (z 300) is at x 15, point
				// 0 at -7.5 and point 14 at +7.5.
				cp.localPosition = new Vector3(fSway * Mathf.Sin(2f * Mathf.PI * (i - 1) / (nCount - 3)), 0f, CP_SPACING * (i - 1));
				// Width varies from 30 to 40 with |sin(i)|, within the segments' minWidth and
				// maxWidth below.
				cp.width = 30f + 10f * Mathf.Abs(Mathf.Sin(i));
				cp.wallHeight = 10f;
				data.controlPointDataArray[i] = cp;
			}
			data.segmentDataArray = new SegmentData[TRACK_SEGMENTS];
			for (int i = 0; i < TRACK_SEGMENTS; ++i)
				data.segmentDataArray[i] = new SegmentData { minWidth = 30f, maxWidth = 40f, maxHeight = 10f, borderMaterial = (RoadBorderMaterial)(nTrack % 6) };
			config.TrackAsset = data;
			config.environment = (TrackEnvironment)(nTrack % 5);
			config.MainLight = Obj("MainLight");
			config.MainLight.AddComponent<Light>().type = LightType.Directional;
			config.Decor1 = Blank("Decor1").transform;
			config.Decor2 = Blank("Decor2").transform;
			config.Decor1SplitIndex = 8;
			config.Decor2SplitIndex = 4;
			// The finish is on the last segment, at its control point 2.
			config.finishSegmentIndex = TRACK_SEGMENTS - 1;
			config.finishControlPointIndex = 2;
			config.glowTint = Color.white;
			return go;
		}

		// The race HUD: countdown, fader, touch buttons, score / missiles, distance to the boss, damages, flight and
		// overheat gauges, reticles and effect sprites, collectible visuals, the pause menu; the end box comes from
		// BuildEndBox.
		static GameObject BuildHud()
		{
			GameObject go = Obj("Hud");
			Transform root = go.transform;
			FF_Hud hud = go.AddComponent<FF_Hud>();
			GameObject camObj = Obj("HudCamera", root);
			hud.HudCamera = camObj.AddComponent<Camera>();
			hud.HudCamera.orthographic = true;
			// Orthographic size 160 makes the HUD view 320 units high.
			hud.HudCamera.orthographicSize = 160f;
			// READY is at index 0 and GO at index 1.
			hud.CountDownSpriteArray = new PackedSprite[] { Sprite<PackedSprite>("READY", root), Sprite<PackedSprite>("GO", root) };
			hud.m_Fader = Sprite<PackedSprite>("Fader", root);

			// The touch buttons share one parent, so deactivating that object hides all four.
			hud.iOSButtons = Obj("TouchButtons", root);
			Transform buttons = hud.iOSButtons.transform;
			hud.m_gunButton = Sprite<UIButton>("Gun", buttons);
			hud.m_missileButton = Sprite<UIButton>("Missile", buttons);
			hud.m_flyUpButton = Sprite<UIButton>("FlyUp", buttons);
			hud.m_flyDownButton = Sprite<UIButton>("FlyDown", buttons);

			hud.m_goTopLeftBlock = Obj("TopLeft", root);
			Transform left = hud.m_goTopLeftBlock.transform;
			hud.ScoreText = Text("Score", left, "0");
			hud.PreviousScoreText = Text("PreviousScore", left);
			hud.PreviousScoreText.gameObject.AddComponent<UIPanel>();
			Transform other = Obj("OtherScoreBox", left).transform;
			hud.OtherScoreText = Text("OtherScore", other);
			hud.OtherPreviousScoreText = Text("OtherPreviousScore", other);
			hud.MissilesText = Text("Missiles", left);

			hud.m_goTopCenterBlock = Obj("TopCenter", root);
			Transform distance = Obj("DistanceBox", hud.m_goTopCenterBlock.transform).transform;
			hud.DistanceToBossText = Text("DistanceToBoss", distance);
			Text("DistanceTitle", distance);
			hud.BossLifeSlider = Sprite<UISlider>("BossLife", hud.m_goTopCenterBlock.transform);

			hud.m_goTopRightBlock = Obj("TopRight", root);
			Transform dam = Obj("DAM", hud.m_goTopRightBlock.transform).transform;
			hud.DamagesText = Text("Damages", dam);
			hud.DamagesPreviousText = Text("PreviousDamages", dam);
			hud.DamagesPreviousText.gameObject.AddComponent<UIPanel>();
			hud.DamagesSprite = Sprite<PackedSprite>("DamagesIcon", dam);
			hud.DamagesSprite.gameObject.AddComponent<UIPanel>();
			hud.DamagesSlider = Sprite<UISlider>("DamagesGauge", dam);
			hud.FlightTimeText = Text("FlightTime", hud.m_goTopRightBlock.transform);
			hud.FlightTimeSlider = Sprite<UISlider>("FlightGauge", hud.m_goTopRightBlock.transform);
			hud.OverheatSlider = Sprite<UISlider>("OverheatGauge", hud.m_goTopRightBlock.transform);

			Transform altitude = Obj("Altitude", root).transform;
			hud.AltitudeSprite = Sprite<PackedSprite>("AltitudeIcon", altitude);
			hud.AltitudeBkgSprite = Sprite<PackedSprite>("AltitudeBkg", altitude);
			hud.SpeedSprite = Sprite<PackedSprite>("SpeedIcon", Obj("Speed", root).transform);
			hud.KamikazeSprite = Sprite<PackedSprite>("Kamikaze", root);
			hud.BonusEffect = Sprite<PackedSprite>("BonusEffect", root);
			hud.m_bloodSpriteArray = new PackedSprite[4];
			for (int i = 0; i < 4; ++i)
				hud.m_bloodSpriteArray[i] = Sprite<PackedSprite>("Blood_" + i, root);
			hud.m_reticleSprite = Sprite<PackedSprite>("Reticle", root);
			hud.m_reticle2Sprite = Sprite<PackedSprite>("Reticle2", root);
			hud.m_enemyLockSprite = Sprite<PackedSprite>("EnemyLock", root);
			hud.m_gameOverSprite = Sprite<PackedSprite>("GameOver", root);
			hud.m_overheatingSprite = Sprite<PackedSprite>("Overheating", root);
			hud.m_collectibleSprite = Sprite<PackedSprite>("CollectibleLogo", root);
			// Four animations in this order: Points, Life, Missile, Shoot.
			hud.m_collectibleSprite.textureAnimations = new TextureAnim[4];
			string[] anims = { "Points", "Life", "Missile", "Shoot" };
			for (int i = 0; i < 4; ++i)
				hud.m_collectibleSprite.textureAnimations[i] = new TextureAnim { name = anims[i] };
			hud.m_targetReachedGo = Obj("TargetReached", root);
			Sprite<PackedSprite>("ICO", hud.m_targetReachedGo.transform);
			hud.m_gameOverSkipText = Text("SkipText", root);
			hud.m_colVisualArray = new FF_CollectibleVisual[4];
			// One visual per FF_CollectibleType 0..3, each named from the enum and given a Value
			// text.
			for (int i = 0; i < 4; ++i)
			{
				FF_CollectibleVisual visual = Obj("Collected_" + (FF_CollectibleType)i, root).AddComponent<FF_CollectibleVisual>();
				visual.m_bonusText = Text("Value", visual.transform);
				hud.m_colVisualArray[i] = visual;
			}

			hud.PauseMenu = Obj("PauseMenu", root);
			Transform pause = hud.PauseMenu.transform;
			hud.ResumeButton = Sprite<UIButton>("Resume", pause);
			hud.RestartButton = Sprite<UIButton>("Restart", pause);
			hud.MenuButton = Sprite<UIButton>("Menu", pause);
			hud.AbortButton = Sprite<UIButton>("Abort", pause);
			hud.ControlsButton = Sprite<UIButton>("Controls", pause);
			hud.m_pauseHighScoreText = Text("HighScore", Obj("HighScoreBox", pause).transform);
			hud.m_pauseStarScoreText = Text("StarScore", Obj("StarScoreBox", pause).transform);

			// The end box is built last, under the HUD root.
			BuildEndBox(root);
			return go;
		}
	}
}
