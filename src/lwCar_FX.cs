/*
 * Drives a car's sound and visual effects each frame from the state of the sibling FF_CarGameplay
 * component: drift smoke, contact and damage sparks, ground shadows, boost exhaust flicker, flying
 * height and a three-layer engine sound. Start reads the platform and quality flags once to decide
 * which lights and particles stay on. InitSounds then adds one AudioSource per CAR_SOUND slot and
 * loads the selected car's clips and tuning data. Update runs the per-frame steps in a fixed
 * order, and UpdateSparks must come before UpdateSounds because it sets the friction flag the
 * sound step reads. The public PlaySFX, PlayOneShotSFX, PlayExplosion and start/stop methods play
 * one-off sounds on the same pooled sources.
 */
using System;
using UnityEngine;

[AddComponentMenu("Crazy Cars/Car/FX")]
[RequireComponent (typeof(AudioSource))]
public class lwCar_FX : MonoBehaviour
{
    public TrailRenderer[] lightTrails;
    public TrailRenderer[] speedTrails;
    public Light forwardLight;
    public Light backLight;
    public GameObject brakeLights;
    /// <summary>
    /// Children of brakeLights in hierarchy order, filled in Start. Index 2 is handled specially by
    /// UpdateLights, and only the first two renderers start enabled.
    /// </summary>
    private Transform[] m_brakeLightsTrArray = null;
    /// <summary>
    /// Braking state last applied, so UpdateLights rescales the brake lights only when braking
    /// starts or stops.
    /// </summary>
    private bool m_bLastBrakeEnableState = false;
    /// <summary>
    /// Drift smoke tints at low, medium and high drift. The Color32 alphas of 10, 50 and 100 out of
    /// 255 set how opaque the smoke gets as the drift builds.
    /// </summary>
    public Color driftSmokeMinColor = new Color32(180, 180, 180, 10);
    public Color driftSmokeMedColor = new Color32(180, 180, 180, 50);
    public Color driftSmokeMaxColor = new Color32(180, 180, 180, 100);
    public ParticleEmitter driftSmokeParticles;
    /// <summary>
    /// Instance material of the smoke renderer, tinted every frame by UpdateSmokes through its
    /// _TintColor property.
    /// </summary>
    private Material m_smokeMaterial = null;
    private Sparks m_sparks = null;
    /// <summary>
    /// Local rotation the smoke emitter had at start. UpdateSmokes reapplies it on top of the
    /// rotation that faces the car's velocity.
    /// </summary>
    private Quaternion m_qInitialRotation = Quaternion.identity;
    public Transform m_BoostExhaust;
    private Renderer m_BoostExhaustRenderer = null;
    public ParticleEmitter m_BoostParticles;
    public ParticleSystem m_damageSparksParticles;

    /// <summary>
    /// Flying height last sent to the car. It starts at 0, so any nonzero first height is pushed on
    /// the first frame.
    /// </summary>
    private float m_fLastFlyingHeight = 0.0f;

    // Sounds
    private AudioClip[] m_ClipArray;
    /// <summary>
    /// Slots of m_SoundArray, one AudioSource each. MOTOR_LOW, MOTOR_MED and MOTOR_COM must stay
    /// consecutive because the motor code indexes them as MOTOR_LOW plus 0 to 2, and Count sizes
    /// the array.
    /// </summary>
    private enum CAR_SOUND
    {
        BOOST = 0,
        DRIFT,
        WIND,
        FRICTION,
        SFX,
        MOTOR_LOW,
        MOTOR_MED,
        MOTOR_COM,
        EXPLOSION,
        MISSILE,
        OVERHEAT,
        DAMAGE_ALARM,
        Count
    };
    /// <summary>
    /// Priority of the explosion last started, or -1 before any. It selects the replacement time
    /// gaps in PlayExplosion.
    /// </summary>
    private int m_nLastExplosionPriority = -1;

    // Sound states
    private enum BOOST_STATE
    {
        NONE = 0,
        BEGIN,
        LOOP,
        END,
    };
    /// <summary>
    /// Boost sound sequence. NONE starts the begin clip, BEGIN moves to the looping clip once that
    /// ends, and LOOP holds until flying stops.
    /// </summary>
    private BOOST_STATE m_BoostState = BOOST_STATE.NONE;
    private enum BOOST_LOAD_STATE
    {
        NONE = 0,
        BEGIN,
        LOOP,
        END,
    };
    private BOOST_LOAD_STATE m_BoostLoadState = BOOST_LOAD_STATE.NONE;

    /// <summary>
    /// Twelve sources added by InitSounds, indexed by CAR_SOUND.
    /// </summary>
    private AudioSource[] m_SoundArray = null;
    /// <summary>
    /// Throttle input for the sound code. Negative values are read as braking or reversing, and
    /// values above 0.99 as full throttle.
    /// </summary>
    [HideInInspector]
    public float m_ThrottleAxis = 0f;
    /// <summary>
    /// Gear the motor sound last committed to. It also slows the rise of the sound speed in higher
    /// gears.
    /// </summary>
    private float m_fCurrentGear = 0;
    private bool m_bIsCarInFriction = false;
    /// <summary>
    /// Gear change speeds, each equal to MaxBoostSpeed times one coefficient of the car sound data.
    /// The array is null when there are fewer than four coefficients, which disables the gear-based
    /// motor branch.
    /// </summary>
    private float[] m_fSpeedArray;
    /// <summary>
    /// Time.time of the last committed gear change, or 0 when no change is in progress. A new gear
    /// is committed only while this is 0.
    /// </summary>
    private float m_fGearChangeTime = 0.0f;
    /// <summary>
    /// Smoothed speed that drives the engine sound, so the pitch lags the real speed instead of
    /// jumping.
    /// </summary>
    private float m_fSoundSpeed = 0.0f;
    /// <summary>
    /// Rev level used at low speed, during the countdown and in jumps, eased toward its target over
    /// several frames.
    /// </summary>
    private float m_fMotorStartRatio = 0.0f;

    // Data
    public CarSoundData m_CarSoundData = null;

    // Explosion
    private float m_fLastExplosionTime = 0.0f;

    // Shadows
    public GameObject m_softShadowObj;
    public GameObject m_hardShadowObj;
    public bool m_bUseBlobShadow = false;
    /// <summary>
    /// Gameplay component on the same object. The update steps read it, and so does
    /// ComputeGearSpeed through InitSounds, so Start sets it first.
    /// </summary>
    private FF_CarGameplay m_car = null;

    // Lights
    private Vector3 m_v3LightDir = Vector3.down;

    /// <summary>
    /// Kind of impact passed to OnCollision, which chooses the collision clip.
    /// </summary>
    public enum ShockType
    {
        None = 0,
        Car,
        Obstacle,
        Tunnel,
        Wall,
    };

    /// <summary>
    /// Caches components, applies the platform effect settings and sets up the sounds. Unity runs
    /// it once before the first Update.
    /// </summary>
    void Start()
    {
        m_car = GetComponent<FF_CarGameplay>();
        m_sparks = GetComponentInChildren<Sparks>();

        if (driftSmokeParticles)
        {
            m_smokeMaterial = driftSmokeParticles.renderer.material;
            m_qInitialRotation = driftSmokeParticles.transform.localRotation;
        }

        if (brakeLights != null)
        {
            m_brakeLightsTrArray = new Transform[brakeLights.transform.childCount];
            int i = 0;
            foreach (Transform brakeLight in brakeLights.transform)
            {
                m_brakeLightsTrArray[i] = brakeLight;
                // Only the first two children start lit. ShowHideVehicle later switches all of
                // them together.
                if (i < 2)
                {
                    m_brakeLightsTrArray[i].renderer.enabled = true;
                }
                else
                {
                    m_brakeLightsTrArray[i].renderer.enabled = false;
                }
                ++i;
            }
        }

        // Particles stay on unless NO_FX or LOW_PLATFORM is set. On Android, quality level 4 or
        // more restores particles and level 3 or more restores lights, so a level 3 Android device
        // gets lights without particles. ShowHideVehicle repeats this test and must stay in step
        // with it.
        bool bUseParticles = !GameContext.NO_FX && !GameContext.LOW_PLATFORM;
        if (!bUseParticles && GameContext.ANDROID_VERSION && !GameContext.NO_FX && QualitySettings.GetQualityLevel() >= 4)
        {
            bUseParticles = true; 
        }
        bool bUseLights = bUseParticles;
        if (!bUseLights && GameContext.ANDROID_VERSION && !GameContext.NO_FX && QualitySettings.GetQualityLevel() >= 3)
        {
            bUseLights = true; 
        }

        if (forwardLight != null)
        {
            forwardLight.enabled = bUseLights;
        }
        if (backLight != null)
        {
            // The back light also stays off on mobile builds.
            backLight.enabled = bUseParticles && !GameContext.MOBILE_VERSION;
        }
        if (m_BoostExhaust != null)
        {
            m_BoostExhaustRenderer = m_BoostExhaust.GetComponentInChildren<Renderer>();
        }

        // Runs after m_car is cached because ComputeGearSpeed reads its MaxBoostSpeed.
        InitSounds();

        m_v3LightDir = GameSingleton.Instance.gameState.MainLight.transform.forward;

        // Both trail sets are destroyed on every platform, whatever the effect settings.
        if (lightTrails != null)
        {
            foreach (TrailRenderer tr in lightTrails)
            {
                Destroy(tr.gameObject);
            }
        }
        if (speedTrails != null)
        {
            foreach (TrailRenderer tr in speedTrails)
            {
                Destroy(tr.gameObject);
            }
        }
        
        // Without particles, each particle source this component drives is switched off once here.
        // UpdateSmokes and UpdateSparks also return early on low platforms unless the Android
        // quality rescue applies.
        if (!bUseParticles)
        {
            if (m_BoostParticles != null)
            {
                m_BoostParticles.enabled = false;
            }
            if (m_damageSparksParticles != null)
            {
                m_damageSparksParticles.enableEmission = false;
            }
            if (m_sparks != null)
            {
                m_sparks.enabled = false;
            }
            if (driftSmokeParticles != null)
            {
                driftSmokeParticles.enabled = false;
            }
        }

        // No soft shadow on low platforms
        if (GameContext.LOW_PLATFORM || GameContext.NO_FX)
        {
            if (m_softShadowObj != null)
            {
                m_softShadowObj.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Drops the references to scene objects when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        lightTrails = null;
        speedTrails = null;
        m_car = null;
        driftSmokeParticles = null;
        m_sparks = null;
    }

    void Update()
    {
        // Order matters: UpdateSparks sets the friction flag that UpdateSounds reads in the same
        // frame.
        UpdateFlyingHeight();
        UpdateSmokes();
        UpdateSparks();
        UpdateShadows();
        UpdateSounds();
        
        // Exhaust flame flicker. sin(t*300)/1.5 lies in [-0.67, 0.67], so center runs from about
        // 1.33 to 2.67 and the z scale from about 3.33 to 4.67, cycling about 48 times a second.
        float center = Mathf.Sin(Time.timeSinceLevelLoad * 300f) / 1.5f + 2f;
        float scale = center + 2f;
        if (m_BoostExhaust != null)
        {
            m_BoostExhaust.transform.localScale = new Vector3(1f, 1f, scale);
        }
        if (m_BoostParticles != null)
        {
            // Boost particles are told to emit every frame. Start disables the emitter outright
            // when particles are off.
            m_BoostParticles.emit = true;
        }
    }

    /// <summary>
    /// Shows or hides the lights, exhaust, brake lights, shadows and boost particles together. It
    /// combines visibility with the same platform tests Start uses, so showing the car again
    /// restores only what the platform allows.
    /// </summary>
    public void ShowHideVehicle(bool bIsVisible)
    {
        bool bUseParticles = !GameContext.NO_FX && !GameContext.LOW_PLATFORM;
        if (!bUseParticles && GameContext.ANDROID_VERSION && !GameContext.NO_FX && QualitySettings.GetQualityLevel() >= 4)
        {
            bUseParticles = true; 
        }
        bool bUseLights = bUseParticles;
        if (!bUseLights && GameContext.ANDROID_VERSION && !GameContext.NO_FX && QualitySettings.GetQualityLevel() >= 3)
        {
            bUseLights = true; 
        }
        backLight.enabled = bUseParticles && bIsVisible && !GameContext.MOBILE_VERSION;
        forwardLight.enabled = bUseLights && bIsVisible;
        if (m_BoostExhaustRenderer != null)
        {
            m_BoostExhaustRenderer.enabled = bIsVisible;
        }
        if (m_brakeLightsTrArray != null)
        {
            // Every brake light child is set here, including the ones Start left hidden, so after
            // a show all of them render.
            foreach (Transform brakeLight in m_brakeLightsTrArray)
            {
                if (brakeLight.renderer != null)
                {
                    brakeLight.renderer.enabled = bIsVisible;
                }
            }
        }
        if (m_hardShadowObj != null)
        {
            m_hardShadowObj.renderer.enabled = bIsVisible;
        }
        // A blob shadow is a Projector and is toggled on any platform. Otherwise the soft shadow
        // renderer is left alone on Android.
        if (m_bUseBlobShadow)
        {
            if (m_softShadowObj != null)
            {
                m_softShadowObj.GetComponent<Projector>().enabled = bIsVisible;
            }
        }
        else if (!GameContext.ANDROID_VERSION)
        {
            if (m_softShadowObj != null)
            {
                m_softShadowObj.renderer.enabled = bUseParticles && bIsVisible;
            }
        }

        if (m_BoostParticles != null && m_BoostParticles.renderer != null)
        {
            m_BoostParticles.renderer.enabled = bUseParticles && bIsVisible;
        }
    }

    /// <summary>
    /// Adds one AudioSource per CAR_SOUND slot, 12 in all, then loads the clips for the car
    /// selected in the game context.
    /// </summary>
    void InitSounds()
    {
        m_SoundArray = new AudioSource[(int)CAR_SOUND.Count];
        for (int i = 0; i < (int)CAR_SOUND.Count; i++)
        {
            m_SoundArray[i] = gameObject.AddComponent<AudioSource>();
        }
        ChangeMotorSounds(GameSingleton.Instance.context.selectedCar);
    }

    /// <summary>
    /// Loads the clip set and sound data for car type nNumType and starts the looping engine,
    /// drift, wind and friction sources at once. After that, UpdateSounds controls their loudness
    /// only through volume. Overheat and damage alarm get looping clips but wait for their Play
    /// methods. A type number not below the holder's array length is ignored and the previous clips
    /// are kept.
    /// </summary>
    void ChangeMotorSounds(int nNumType)
    {
        if (m_SoundArray != null && nNumType < AssetHolder.get().GetCarClipsArrayLength())
        {
            Clips clips = AssetHolder.get().GetCarClipsArray(nNumType);
            if (clips != null)
            {
                m_ClipArray = clips.clips;
                // m_CarSoundData must be set before ComputeGearSpeed, which reads its
                // coefficients.
                m_CarSoundData = clips.data;
                ComputeGearSpeed();
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.MOTOR_LOW ], m_ClipArray[(int)CLIP.MOTOR_LOW], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.MOTOR_MED ], m_ClipArray[(int)CLIP.MOTOR_MED], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.MOTOR_COM ], m_ClipArray[(int)CLIP.MOTOR_COM], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.DRIFT     ], m_ClipArray[(int)CLIP.DRIFT], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.WIND      ], m_ClipArray[(int)CLIP.WIND], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.FRICTION  ], m_ClipArray[(int)CLIP.FRICTION], true,  true);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.OVERHEAT  ], m_ClipArray[(int)CLIP.OVERHEAT], true,  false);
                ApplyClipToSound(m_SoundArray[(int)CAR_SOUND.DAMAGE_ALARM ], m_ClipArray[(int)CLIP.DAMAGE_ALARM], true,  false);
                m_SoundArray[(int)CAR_SOUND.DAMAGE_ALARM].volume = 0.5f;
                // The SFX and explosion sources get their clips only when a sound is requested.
                m_SoundArray[(int)CAR_SOUND.SFX        ].playOnAwake = false;
                m_SoundArray[(int)CAR_SOUND.EXPLOSION  ].playOnAwake = false;
            }
        }
    }

    // Compute the car speed from which to cross fade between gears
    void ComputeGearSpeed()
    {
        // Example: MaxBoostSpeed 60 with coefficients 0.25, 0.5, 0.75, 0.9 and 1.0 gives
        // thresholds of 15, 30, 45, 54 and 60. With three or fewer coefficients, no car or no
        // data, the array stays null.
        m_fSpeedArray = null;
        if (m_CarSoundData != null && m_CarSoundData.fSpeedCoefArray != null)
        {
            int nSize = m_CarSoundData.fSpeedCoefArray.Length;
            if (m_car != null && nSize > 3)
            {
                m_fSpeedArray = new float[nSize];
                for (int i = 0; i < nSize; i++)
                {
                    m_fSpeedArray[i] = m_car.MaxBoostSpeed * m_CarSoundData.fSpeedCoefArray[i];
                }
            }
        }
    }

    /// <summary>
    /// Assigns a clip and optionally starts it. A null source or clip leaves the source untouched.
    /// </summary>
    void ApplyClipToSound(AudioSource snd, AudioClip clip, bool bLoop, bool bPlay)
    {
        if (snd != null && clip != null)
        {
            snd.loop = bLoop;
            snd.clip = clip;
            snd.playOnAwake = bPlay;
            if (bPlay)
            {
                snd.Play();
            }
        }
    }

    /// <summary>
    /// Runs every frame once clips are loaded. It smooths the speed, advances the boost sequence,
    /// then sets the drift, wind, friction and motor sources. Sound plays only during the countdown
    /// or the race, while unpaused and outside cut scenes. Otherwise the looping sources are muted
    /// by volume and the boost source is stopped.
    /// </summary>
    void UpdateSounds()
    {
        if (m_ClipArray == null)
            return;

        bool bIsGamePaused = GameContext.isPaused;
        GameState.Phase nPhase = GameSingleton.Instance.gameState.phase;
        bool bIsInCountDown = nPhase == GameState.Phase.CountDown;
        bool bIsRacing = nPhase == GameState.Phase.Racing;
        bool bPlaySound = (bIsRacing || bIsInCountDown) && !bIsGamePaused && !m_car.bUsedInCutScene;

        AudioSource snd = null;
        float fNormalBoostMaxSpeed = m_car.MaxBoostSpeed;
        float fRevSpeed = -10.0f;
        // Speed is signed by the direction of travel relative to the car's nose and clamped to
        // [-10, MaxBoostSpeed]. Mathf.Sign gives 1 when the dot product is zero.
        float fFowardFactor = Mathf.Sign(Vector3.Dot(m_car.rigidbody.velocity, m_car.transform.forward));
        float fSpeed = Mathf.Clamp(m_car.velocityMagnitude * fFowardFactor, fRevSpeed, fNormalBoostMaxSpeed);

        // Update driving sound
        // Sound speed increase is smoothed
        // Sound speed decrease is smoothed but faster
        // If the speed drops sounddly (sound wall impact), it is brutaly reduced.
        if (m_fSoundSpeed < fSpeed)
        {
            // While rising, the sound speed closes the gap at a rate that shrinks with gear, from
            // 0.4 in gear 0 down to 0.1 in gear 5. Example in gear 2: sound speed 20, speed 30, 60
            // fps gives 20 + 0.0167*10*0.28, about 20.05.
            m_fSoundSpeed += Time.deltaTime * (fSpeed - m_fSoundSpeed) * (0.4f - (m_fCurrentGear * 0.06f));
        }
        else
        {
            if (m_fSoundSpeed - fSpeed > 5.0f)
            {
                // A drop of more than 5 halves the gap each frame. From 40 toward 20 this gives
                // 30, then 25, then 22.5, after which the gentler branches take over.
                m_fSoundSpeed = (m_fSoundSpeed + fSpeed) * 0.5f;
            }
            else
            {
                if (m_ThrottleAxis > 0.99f)
                {
                    // At full throttle the sound speed keeps creeping up by one unit per second
                    // even when the car is not getting faster.
                    m_fSoundSpeed += Time.deltaTime;
                }
                else
                {
                    m_fSoundSpeed = Mathf.Lerp(m_fSoundSpeed, fSpeed, Time.deltaTime);
                }
            }
        }

        //
        // Boost
        //
        snd = m_SoundArray[(int)CAR_SOUND.BOOST];
        // The boost source advances only when its current clip has finished, so the begin clip
        // always plays out before the loop starts. Once looping, isPlaying stays true and the
        // state holds.
        if (snd != null)
        {
            if (bPlaySound)
            {
                if (m_car.isFlying)
                {
                    if (!snd.isPlaying)
                    {
                        switch(m_BoostState)
                        {
                            case BOOST_STATE.NONE:
                            {
                                snd.clip = m_ClipArray[(int)CLIP.BOOST_BEGIN];
                                snd.loop = false;
                                snd.volume = 0.5f;
                                snd.Play();
                                m_BoostState = BOOST_STATE.BEGIN;
                            }
                            break;
                            case BOOST_STATE.BEGIN:
                            {
                                snd.clip = m_ClipArray[(int)CLIP.BOOST_LOOP];
                                snd.loop = true;
                                snd.volume = 0.5f;
                                snd.Play();
                                m_BoostState = BOOST_STATE.LOOP;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Leaving flight from BEGIN or LOOP cuts to the end clip and resets to NONE. A
                    // new flight then waits for the end clip to finish before the begin clip
                    // starts again.
                    if (m_BoostState == BOOST_STATE.BEGIN || m_BoostState == BOOST_STATE.LOOP)
                    {
                        snd.clip = m_ClipArray[(int)CLIP.BOOST_END];
                        snd.loop = false;
                        snd.volume = 0.5f;
                        snd.Play();
                        m_BoostState = BOOST_STATE.NONE;
                    }
                }
            }
            else
            {
                // Outside play, the boost sound is stopped outright rather than faded.
                snd.Stop();
                m_BoostState = BOOST_STATE.NONE;
            }
        }

        //
        // Drift
        //
        snd = m_SoundArray[(int)CAR_SOUND.DRIFT];
        if (snd != null)
        {
            // Braking or reversing on the ground without drifting plays the brake clip, and
            // drifting plays the drift clip. The clip restarts only when it changes, since the
            // source loops.
            if (bPlaySound && (m_car.isDrifting || m_ThrottleAxis < 0.0f) && !m_car.isJumping)
            {
                if (m_ThrottleAxis < 0.0f && !m_car.isDrifting)
                {
                    if (snd.clip != m_ClipArray[(int)CLIP.BRAKE])
                    {
                        snd.clip = m_ClipArray[(int)CLIP.BRAKE];
                        snd.Play();
                    }
                    // Brake squeal grows with speed. With MaxBoostSpeed 55, a speed of 30 gives
                    // (30-10)/40 = 0.5. At a speed of 10 or below it is silent.
                    snd.volume = Mathf.Clamp01((fSpeed - 10.0f) / (fNormalBoostMaxSpeed - 15.0f));
                }
                else
                {
                    if (snd.clip != m_ClipArray[(int)CLIP.DRIFT])
                    {
                        snd.clip = m_ClipArray[(int)CLIP.DRIFT];
                        snd.Play();
                    }
                    snd.volume = 1.0f;
                }                       
            }
            else
            {
                // The looping drift source keeps running muted, so it resumes without a restart
                // when its clip is unchanged.
                snd.volume = 0.0f;
            }
        }

        //
        // Wind
        //
        snd = m_SoundArray[(int)CAR_SOUND.WIND];
        if (snd != null)
        {
            if (!bPlaySound)
            {
                snd.volume = 0.0f;
            }
            else
            {
                // Suction swaps in a different clip; both clips loop on the same source.
                if (m_car.isInSuction)
                {
                    if (snd.clip != m_ClipArray[(int)CLIP.SUCTION])
                    {
                        snd.clip = m_ClipArray[(int)CLIP.SUCTION];
                        snd.Play();
                    }
                }
                else
                {
                    if (snd.clip != m_ClipArray[(int)CLIP.WIND])
                    {
                        snd.clip = m_ClipArray[(int)CLIP.WIND];
                        snd.Play();
                    }
                }
                // Wind volume rises linearly with FlyingHeightCoef up to 0.2. A coefficient of 0.1
                // gives 0.5, and anything from 0.2 up gives 1.
                snd.volume = Mathf.InverseLerp(0.0f, 0.2f, m_car.FlyingHeightCoef);
            }
        }

        //
        // Friction
        //
        snd = m_SoundArray[(int)CAR_SOUND.FRICTION];
        if (snd != null)
        {
            // m_bIsCarInFriction was set by UpdateSparks earlier in this frame.
            if (!bPlaySound || !m_bIsCarInFriction)
            {
                snd.volume = 0.0f;
            }
            else
            {
                snd.volume = 1.0f;
            }
        }

        //
        // Motor
        //
        if (!bPlaySound || GameSingleton.Instance.gameState.phase == GameState.Phase.Initialization)
        {
            // A negative gear mutes all three motor layers, and the rev level is reset.
            ApplyPitchAndVolumeToMotorSounds(-1.0f, 0.0f, 0.0f);
            m_fMotorStartRatio = 0;
        }
        else if (GameSingleton.Instance.gameState.phase == GameState.Phase.CountDown)
        {
            // During the countdown the engine revs in gear 0 with the throttle, rising 15 times
            // faster than it falls.
            m_fMotorStartRatio = Mathf.Lerp(m_fMotorStartRatio, m_ThrottleAxis, Time.deltaTime * (m_ThrottleAxis >= m_fMotorStartRatio ? 15.0f : 1.0f));
            ApplyPitchAndVolumeToMotorSounds(0.0f, m_fMotorStartRatio, m_fMotorStartRatio);
        }
        else if (m_car.isJumping)
        {
            // In a jump the last gear is kept, and the revs follow the throttle, rising at twice
            // the falling rate.
            m_fMotorStartRatio = Mathf.Lerp(m_fMotorStartRatio, m_ThrottleAxis, Time.deltaTime * (m_ThrottleAxis >= m_fMotorStartRatio ? 2.0f : 1.0f));
            ApplyPitchAndVolumeToMotorSounds(m_fCurrentGear, m_fMotorStartRatio, m_fMotorStartRatio);
        }
        else if (m_fSpeedArray != null)
        {        
            float fGear = 0.0f;
            float fRatio = 0.0f;
            float fThrottle = 0.0f;

            if (fSpeed > 0.0f)
            {
                // Compute current gear
                bool bIsBoosting = m_car.isBoosting;
                int nSize = m_fSpeedArray.Length;
                // The top threshold is reachable only while boosting. With 6 thresholds and no
                // boost this gives 4: the loop checks gears 1 to 3, and anything above threshold 3
                // becomes gear 4 in the boost block below.
                int nNormalMaxGear = bIsBoosting ? (nSize - 1) : (nSize - 2);
                if (m_fSoundSpeed < m_fSpeedArray[0])
                {
                    fGear = 0;
                    // Below the first threshold, the rev ratio is the fraction of that threshold
                    // reached, pushed halfway toward 1 by positive throttle. A ratio of 0.4 at
                    // full throttle becomes 0.7.
                    fRatio = Mathf.Clamp01(m_fSoundSpeed / m_fSpeedArray[0]);
                    fRatio += (1.0f - fRatio) * Mathf.Clamp01(m_ThrottleAxis) * 0.5f;

                    m_fMotorStartRatio = Mathf.Lerp(m_fMotorStartRatio, fRatio, Time.deltaTime * (fRatio > m_fMotorStartRatio ? 15.0f : 1.0f));
                    fRatio = m_fMotorStartRatio;
                }
                else
                {
                    for (int i = 1; i < nNormalMaxGear; i++)
                    {
                        // The first threshold at or above the sound speed picks the gear. The
                        // ratio is the position between the previous threshold and this one,
                        // passed through MathUtils.Hermite between 0 and 1.
                        if (m_fSoundSpeed <= m_fSpeedArray[i])
                        {
                            fGear = i;
                            fRatio = MathUtils.Hermite(0.0f, 1.0f, Mathf.InverseLerp(m_fSpeedArray[i - 1], m_fSpeedArray[i], m_fSoundSpeed));
                            break;
                        }
                    }
                }

                // Boost related
                float fNormalBoostSpeed = m_fSpeedArray[nNormalMaxGear - 1];
                // Above the last normal threshold the top gear is used, and the ratio approaches 1
                // exponentially. Halfway from that threshold to MaxBoostSpeed the factor is 2.5
                // and the ratio is 1 - e^-2.5, about 0.92.
                if (m_fSoundSpeed > fNormalBoostSpeed)
                {
                    float fBoostSpeed = m_fSoundSpeed - fNormalBoostSpeed; 
                    float fMaxSpeedForMaxBoostFactor = 5.0f * fBoostSpeed/ (fNormalBoostMaxSpeed - fNormalBoostSpeed);
                    fGear = nNormalMaxGear;
                    fRatio = (1.0f - Mathf.Exp(-fMaxSpeedForMaxBoostFactor));
                }
                m_fMotorStartRatio = fRatio;
                fThrottle = m_ThrottleAxis;
            }
            else
            {
                // If car reverse
                fGear = 0.0f;
                // Reversing: the ratio is the fraction of the -10 limit reached, so a speed of -5
                // gives 0.5. Negative throttle adds nothing to the ratio but gives fThrottle 0.25
                // at full reverse input.
                fRatio = Mathf.Clamp01(fSpeed / fRevSpeed);
                fRatio += (1.0f - fRatio) * Mathf.Clamp01(m_ThrottleAxis) * 0.5f;
                fThrottle = -m_ThrottleAxis * 0.25f;
                m_fMotorStartRatio = 0;
            }

            // Set the gear sound if changed/beginning
            if ((fGear != m_fCurrentGear) && (m_fGearChangeTime == 0.0f))
            {
                m_fGearChangeTime = Time.time;
                float fGearVolume = fGear > m_fCurrentGear ? 0.4f : 0.2f;
                PlayOneShotSFX(CLIP.GEARS, fGearVolume, UnityEngine.Random.Range(0.9f, 1.1f));
                m_fCurrentGear = fGear;
            }
            // Disable motor sound just after a gear has changed
            else if (m_fGearChangeTime != 0.0f)
            {
                float fChangeTimeGap = Time.time - m_fGearChangeTime;
                if (fChangeTimeGap < 0.0f)
                {
                    fGear = 0.0f;
                    fRatio = 0.0f;
                }
                else if (fChangeTimeGap > 0.4f)
                {
                    // After 0.4 s the lock clears, so a gear that changed in the meantime is
                    // committed on the next frame.
                    m_fGearChangeTime = 0.0f;
                }
            }
            ApplyPitchAndVolumeToMotorSounds(fGear, fRatio, fThrottle);
        }
    }

    /// <summary>
    /// Sets the three motor layers from the gear, rev ratio and throttle. A negative gear mutes
    /// them at pitch 1.
    /// </summary>
    void ApplyPitchAndVolumeToMotorSounds(float fGear, float fRatio, float fThrottle)
    {
        if (fGear < 0.0f)
        {
            int nLayers = 3;
            for (int i = 0; i < nLayers; i++)
            {
                AudioSource snd = m_SoundArray[(int)CAR_SOUND.MOTOR_LOW + i];
                snd.pitch = 1.0f;
                snd.volume = 0.0f;
            }
        }
        else
        {
            // Higher gears raise the floor of the ratio. Gear 2 with ratio 0.5 gives lerp(0.16, 1,
            // 0.5) = 0.58.
            fRatio = Mathf.Lerp(fGear * 0.08f, 1.0f, fRatio);
            //The pitch is interpolated between the pitch profiles for low / high revs.
            float fRevsHighFactor = fRatio * (0.3f + 0.7f * Mathf.Clamp01(fThrottle * 2.0f));
            // Both pitch bounds grow with each gear by the car's added pitch values.
            float fMinPitch = m_CarSoundData.fPitchBaseMin + fGear * m_CarSoundData.fAddedPitchMin;
            float fMaxPitch = m_CarSoundData.fPitchBaseMax + fGear * m_CarSoundData.fAddedPitchMax;
            float fPitch = Mathf.Lerp(fMinPitch, fMaxPitch, fRevsHighFactor);
           
            // Min sound ratio to avoid silence
            float fVolumeRatio = Mathf.Lerp(0.95f, 1.0f, fRevsHighFactor) * 0.95f + 0.05f * Mathf.Clamp01(fThrottle);

            // The shared volume factor computed above ranges from 0.9025 with no revs or throttle
            // to 1.0 at full revs and throttle.
            float fLayerRatio = 1.0f;
            float fVol1 = 0.2f;
            float fVol2 = 0.5f;
            float f1Ratio = fRevsHighFactor;
            int nLayers = 3;
            for (int i = 0; i < nLayers; i++)
            {
                AudioSource snd = m_SoundArray[(int)CAR_SOUND.MOTOR_LOW + i];
                // Each layer blends its two volume ratios by its own revs measure. Mid and high
                // add 0.1 per gear, and Lerp clamps the blend at 1. The high case replaces fPitch,
                // so it must stay the last layer or it would change the pitch of the layers after
                // it.
                switch (i)
                {
                    case 0:
                        fVol1 = m_CarSoundData.fVolumeRatioLow1;
                        fVol2 = m_CarSoundData.fVolumeRatioLow2;
                        f1Ratio = fRevsHighFactor;
                        break;
                    case 1:
                        fVol1 = m_CarSoundData.fVolumeRatioMid1;
                        fVol2 = m_CarSoundData.fVolumeRatioMid2;
                        f1Ratio = fRevsHighFactor + fGear * 0.1f;
                        break;
                    case 2:
                        fVol1 = m_CarSoundData.fVolumeRatioHigh1;
                        fVol2 = m_CarSoundData.fVolumeRatioHigh2;
                        f1Ratio = fRevsHighFactor + fGear * 0.1f;
                        fPitch = Mathf.Lerp(1.0f, 1.5f, fRevsHighFactor);// High engine sound with speed
                        break;
                }
                fLayerRatio = Mathf.Lerp(fVol1, fVol2, f1Ratio);

                snd.pitch = fPitch;
                // Final volume is the car's main volume times the shared factor and the layer's
                // blend.
                snd.volume = m_CarSoundData.fMainVolume * fVolumeRatio * fLayerRatio;
            }
        }
    }

    /// <summary>
    /// Scales the brake light children to 1.5 while braking on the ground and back to 1 otherwise,
    /// acting only when that state changes. Child 2's renderer is switched off in both cases. It
    /// returns at once on low platforms unless Android quality is 4 or more.
    /// </summary>
    void UpdateLights()
    {
        bool bUseLights = !GameContext.LOW_PLATFORM;
        if (!bUseLights && GameContext.ANDROID_VERSION && QualitySettings.GetQualityLevel() >= 4)
        {
            bUseLights = true; 
        }
        if (!bUseLights)
        {
            return;
        }
        //
        // Enable or disable brake lights
        //
        if (m_brakeLightsTrArray != null)
        {
            bool bBrakeEnabled = m_car.CarControl.ThrottleAxis < 0.0f;
            bBrakeEnabled = bBrakeEnabled && !m_car.isFlying;
            if (bBrakeEnabled != m_bLastBrakeEnableState)
            {
                int size = m_brakeLightsTrArray.Length;
                if (bBrakeEnabled)
                {
                    for (int i = 0; i < size; ++i)
                    {
                        if (i == 2) // hide headlights
                        {
                            m_brakeLightsTrArray[i].renderer.enabled = false;
                        }
                        else
                        {
                            m_brakeLightsTrArray[i].localScale = Vector3.one * 1.5f;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < size; ++i)
                    {
                        if (i == 2)
                        {
                            m_brakeLightsTrArray[i].renderer.enabled = false;
                        }
                        else
                        {
                            m_brakeLightsTrArray[i].localScale = Vector3.one;
                        }
                    }
                }
                m_bLastBrakeEnableState = bBrakeEnabled;
            }
        }
    }

    /// <summary>
    /// Picks the car's flying height from the path: in lit sections, the tunnel height capped by
    /// the config maximum for tunnels; elsewhere, the general maximum. With no path adapter the
    /// last height is kept, and ChangeFlyingHeight is called only when the value changes.
    /// </summary>
    void UpdateFlyingHeight()
    {
        float fFlyingHeight = m_fLastFlyingHeight;
        NeverEndingPath pa = GameSingleton.Instance.pathAdapter;
        if (pa != null)
        {
            bool bNeedLights = pa.NeedLights;
            if (bNeedLights)
            {
                fFlyingHeight = Mathf.Min(pa.HeightTunnel, GameSingleton.Instance.config.flyingHeightMaxInTunnel);
            }
            else
            {
                fFlyingHeight = GameSingleton.Instance.config.flyingHeightMax;
            }
        }

        if (fFlyingHeight != m_fLastFlyingHeight)
        {    
            m_car.ChangeFlyingHeight(fFlyingHeight);
            m_fLastFlyingHeight = fFlyingHeight;
        }
    }

    /// <summary>
    /// Aims and tints the drift smoke by drift angle, drift time and drift amount, and tells the
    /// car whether it counts as smoking.
    /// </summary>
    void UpdateSmokes()
    {
        bool bUseParticles = !GameContext.LOW_PLATFORM;
        if (!bUseParticles && GameContext.ANDROID_VERSION && QualitySettings.GetQualityLevel() >= 4)
        {
            bUseParticles = true; 
        }
        if (!bUseParticles)
        {
            return;
        }

        if (driftSmokeParticles && !GameContext.NO_FX)
        {
            // The emitter faces the car's motion only above a speed of 1, avoiding a look rotation
            // built from a near-zero vector.
            if (m_car.kinematicVelocitySqrMagnitude > 1.0f)
                driftSmokeParticles.transform.rotation = Quaternion.LookRotation(m_car.kinematicVelocity) * m_qInitialRotation;
            GameConfig config = GameSingleton.Instance.config;
            float absDriftVelAngle = Mathf.Abs(m_car.driftVelAngle);
            if (absDriftVelAngle > config.driftSmokeMinAngle)
            {
                // The tint builds with drift time and reaches its full value after
                // driftSmokeMaxTime.
                float fdriftDurationRatio = Mathf.Clamp01(m_car.driftDuration / config.driftSmokeMaxTime);
                if (m_smokeMaterial.HasProperty("_TintColor"))
                {
                    // Below the amount threshold the tint moves from min toward med and the car is
                    // not marked as smoking. Above it, the remaining range maps med toward max.
                    // Example: threshold 0.5, amount 0.75 and full duration give 0.5, halfway
                    // between med and max, with isSmoking set.
                    if (m_car.FakeDriftAmount < config.driftSmokeAmountThreshold)
                    {
                        fdriftDurationRatio *= m_car.FakeDriftAmount / config.driftSmokeAmountThreshold;
                        m_smokeMaterial.SetColor("_TintColor", Color.Lerp(driftSmokeMinColor, driftSmokeMedColor, fdriftDurationRatio));
                        m_car.isSmoking = false;
                    }
                    else
                    {
                        fdriftDurationRatio *= (m_car.FakeDriftAmount - config.driftSmokeAmountThreshold) / (1.0f - config.driftSmokeAmountThreshold);
                        m_smokeMaterial.SetColor("_TintColor", Color.Lerp(driftSmokeMedColor, driftSmokeMaxColor, fdriftDurationRatio));
                        m_car.isSmoking = true;
                    }
                    // Smoke emits only while the car is grounded.
                    driftSmokeParticles.emit = m_car.isGrounded;
                }
                else
                {
                    // Without a _TintColor property the smoke cannot be tinted, so it is turned
                    // off.
                    Debug.LogError("Incompatible shader on smoke particles!!");
                    m_car.isSmoking = false;
                    driftSmokeParticles.emit = false;
                }
            }
            else
            {
                // Under the minimum drift angle, the smoke resets to the min tint and stops
                // emitting.
                m_car.isSmoking = false;
                if (m_smokeMaterial.HasProperty("_TintColor"))
                {
                    m_smokeMaterial.SetColor("_TintColor", driftSmokeMinColor);
                }
                driftSmokeParticles.emit = false;
            }
        }
    }

    /// <summary>
    /// Emits contact sparks, sets the damage spark emission, and decides whether the friction sound
    /// plays.
    /// </summary>
    void UpdateSparks()
    {
        // Cleared before any early return, so the friction sound stops whenever this method does
        // not reach the contact code.
        m_bIsCarInFriction = false;
        bool bUseParticles = !GameContext.LOW_PLATFORM;
        if (!bUseParticles && GameContext.ANDROID_VERSION && QualitySettings.GetQualityLevel() >= 4)
        {
            bUseParticles = true; 
        }
        if (!bUseParticles)
        {
            return;
        }

        // In cut scenes, existing sparks are cleared and no new ones are emitted.
        if (m_car.bUsedInCutScene)
        {
            if (m_sparks != null && m_sparks.sparksEmitter != null)
            {
                m_sparks.sparksEmitter.ClearParticles();
            }
        }
        else
        {
            bool isMoving = m_car.isGrounded && m_car.speed > 10f;

            if (m_sparks && m_car.contacts != null && isMoving)
            {
                NeverEndingPath pa = GameSingleton.Instance.pathAdapter;
                // Sparks fly when the car touches no wall, is inside a tunnel, or meets a Slide
                // wall. Otherwise the method returns, which also skips the damage spark update for
                // this frame.
                bool doSparkling = m_car.CollidingWallsCount <= 0 || pa.IsInsideTunnel || pa.WallType == WallMaterial.Slide;
                if (!doSparkling)
                    return;
                foreach (ContactPoint c in m_car.contacts)
                {
                    // Intensity scales with speed from 10 to 70, so a speed of 40 gives 0.5.
                    m_sparks.EmitSparks(c.point, Vector3.zero, Mathf.InverseLerp(10, 70, m_car.speed));
                }
                // The friction sound is on only while a wall is touched.
                m_bIsCarInFriction = m_car.CollidingWallsCount >= 1;
            }

            if (m_damageSparksParticles != null)
            {
                float damagesValue = m_car.DamagesValue;
                float sparksIntensity = 0;
                // Damage sparks start above half damage at rate 10 and reach 20 at full damage, so
                // damage 0.75 gives 15.
                if (damagesValue > 0.5f)
                {
                    sparksIntensity = Mathf.Lerp(10f, 20f, (damagesValue - 0.5f) * 2f);
                }
                m_damageSparksParticles.emissionRate = sparksIntensity;
            }
        }
    }

    /// <summary>
    /// Places and fades the hard and soft shadow quads under the car each frame, aligned to the
    /// ground normal and to the car's heading flattened onto the horizontal.
    /// </summary>
    void UpdateShadows()
    {
        Color shadowColor = Color.white;
        Vector3 normal = Vector3.up;
        Quaternion shadowRot = Quaternion.identity;
        Vector3 forward = m_car.m_interpolateRoot.forward;

        // Low platforms skip the raycast and take height and normal from the car's DynamicRoad.
        // Only the hard shadow is updated there.
        if (GameContext.LOW_PLATFORM)
        {
            if (m_hardShadowObj != null)
            {
                DynamicRoad dr = m_car.DynRoad;
                if (dr != null)
                {
                    float height = dr.m_fHeighOnRoad;

                    shadowColor.r = 0.5f;
                    shadowColor.g = 0.5f;
                    shadowColor.b = 0.5f;
                    // Opacity falls from 0.5 at height 1 or less to 0 at height 2, so a height of
                    // 1.5 gives 0.25.
                    shadowColor.a = Mathf.InverseLerp(2.0f, 1.0f, height) * 0.5f;
                    m_hardShadowObj.renderer.material.color = shadowColor;

                    normal = dr.m_v3CurrentWorldRoadNormal;
                    Vector3 collisionPoint = m_car.m_interpolateRoot.position;
                    collisionPoint -= normal * (height - 0.02f); // it has to be a small negative offset to avoid going through the road bump.  
                    m_hardShadowObj.transform.position = collisionPoint;
                    // The rotation first tilts up onto the road normal, then turns forward toward
                    // the heading with its vertical part removed.
                    shadowRot = Quaternion.FromToRotation(Vector3.up, normal);
                    forward.y = 0;
                    shadowRot *= Quaternion.FromToRotation(Vector3.forward, forward);
                    m_hardShadowObj.transform.rotation = shadowRot;
                }
            }
        }
        else
        {
            Vector3 v3GroundPos = Vector3.zero;
            float fHeight = 0;
            RaycastHit hit;
            // Only the Road layer is tested.
            int nLayerMask = 1 << LayerMask.NameToLayer("Road");
            // The ray starts 0.2 ahead of the car and one unit back along the light, and is cast
            // along the light for up to 50 units. On a miss the shadow sits at the origin with an
            // upward normal and height 0.
            if (Physics.Raycast(m_car.m_interpolateRoot.position + forward * 0.2f - m_v3LightDir, m_v3LightDir, out hit, 50, nLayerMask))
            {
                // Lifted by 0.02 so the quad does not clip into the road.
                v3GroundPos = hit.point + Vector3.up * 0.02f;
                normal = hit.normal;
                fHeight = hit.distance;
            }

            shadowRot = Quaternion.FromToRotation(Vector3.up, normal);
            forward.y = 0;
            shadowRot *= Quaternion.FromToRotation(Vector3.forward, forward);

            if (m_softShadowObj != null && !m_bUseBlobShadow)
            {
                // Light direction with its component along the normal removed, then halved, so the
                // soft shadow slides along the ground away from the light.
                Vector3 v3ShadowDir = (m_v3LightDir - normal * Vector3.Dot(m_v3LightDir, normal)) * 0.5f;
                
                float fMaxAlpha = GameContext.MOBILE_VERSION ? 0.3f : 0.8f;
                shadowColor.r = 1f;
                shadowColor.g = 1f;
                shadowColor.b = 1f;
                // The soft shadow fades from full at height 1 to none at 8, and its scale grows
                // from 2.5 to 5.5 over the same range. Height 4.5 gives half the maximum alpha and
                // a scale of 4.0.
                shadowColor.a = Mathf.InverseLerp(8.0f, 1.0f, fHeight) * fMaxAlpha;
                m_softShadowObj.renderer.material.color = shadowColor;
                
                m_softShadowObj.transform.position = v3GroundPos + v3ShadowDir;
                m_softShadowObj.transform.rotation = shadowRot;
                m_softShadowObj.transform.localScale = Vector3.one * (2.5f + Mathf.InverseLerp(1.0f, 8.0f, fHeight) * 3f);
            }

            if (m_hardShadowObj != null)
            {
                float fMaxAlpha = GameContext.MOBILE_VERSION ? 0.3f : 0.9f;
                shadowColor.r = 0.5f;
                shadowColor.g = 0.5f;
                shadowColor.b = 0.5f;

                // The hard shadow fades out between heights 1 and 2.
                shadowColor.a = Mathf.InverseLerp(2.0f, 1.0f, fHeight) * fMaxAlpha;
                m_hardShadowObj.renderer.material.color = shadowColor;
                m_hardShadowObj.transform.position = v3GroundPos;
                m_hardShadowObj.transform.rotation = shadowRot;
            }
        }
    }

    /// <summary>
    /// Maps an impact kind to a collision clip. Wall hits sound only while exactly one wall is
    /// touched, so contact with more walls stays silent.
    /// </summary>
    public void OnCollision(ShockType nType, Vector3 contactForceSum)
    {
        switch (nType)
        {
            default:
            case ShockType.None:
            break;

            case ShockType.Car:
                PlaySFX(CLIP.COL_CAR);
            break;

            case ShockType.Obstacle:
                PlaySFX(CLIP.COL_OBS);
            break;

            case ShockType.Tunnel:
                PlaySFX(CLIP.COL_TUN);
            break;

            case ShockType.Wall:
            {
                if (m_car.CollidingWallsCount == 1)
                {
                    PlaySFX(CLIP.COL_WAL);
                }
            }
            break;
        }
    }

    /// <summary>
    /// The shorter overloads pass 1 for volume and pitch.
    /// </summary>
    public void PlayOneShotSFX(CLIP clip)
    {
        PlayOneShotSFX(clip, 1f);
    }

    public void PlayOneShotSFX(CLIP clip, float fVolume)
    {
        PlayOneShotSFX(clip, fVolume, 1f);
    }

    /// <summary>
    /// Plays on top of whatever the SFX source is already playing, but the pitch and volume set
    /// here apply to that whole source.
    /// </summary>
    public void PlayOneShotSFX(CLIP clip, float fVolume, float fPitch)
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.SFX];
        if (snd != null && m_ClipArray != null)
        {
            snd.pitch = fPitch;
            snd.volume = fVolume;
            snd.PlayOneShot(m_ClipArray[(int)clip]);
        }
    }

    public void PlaySFX(CLIP clip)
    {
        PlaySFX(clip, false);
    }

    public void PlaySFX(CLIP clip, bool bLoop)
    {
        PlaySFX(clip, bLoop, false);
    }

    public void PlaySFX(CLIP clip, bool bLoop, bool bStop)
    {
        PlaySFX(clip, bLoop, bStop, 1f);
    }

    public void PlaySFX(CLIP clip, bool bLoop, bool bStop, float fVolume)
    {
        PlaySFX(clip, bLoop, bStop, fVolume, 1f);
    }

    /// <summary>
    /// Does not interrupt a sound already playing on the SFX source unless bStop is set, so a
    /// second request during a clip is dropped.
    /// </summary>
    public void PlaySFX(CLIP clip, bool bLoop, bool bStop, float fVolume, float fPitch)
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.SFX];
        if (snd != null && m_ClipArray != null)
        {
            if (!snd.isPlaying || bStop)
            {
                if (bStop)
                {
                    snd.Stop();
                }
                snd.clip = m_ClipArray[(int)clip];
                snd.loop = bLoop;
                snd.pitch = fPitch;
                snd.volume = fVolume;
                snd.Play();
            }
        }
    }

    public void PlayExplosion(CLIP clip, float fVolume)
    {
        PlayExplosion(clip, fVolume, 1f);
    }

    /// <summary>
    /// Plays explosions on their own source, with interruption decided by priority and elapsed
    /// time.
    /// </summary>
    public void PlayExplosion(CLIP clip, float fVolume, float fPitch)
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.EXPLOSION];
        if (snd != null && m_ClipArray != null)
        {
            float fExploTimeGap = Time.time - m_fLastExplosionTime;
            float fExploTimeGapMin = 0.5f;
            float fExploTimeGapMax = 1.0f;
            // The time gaps come from the priority of the sound already started. The default case
            // covers -1 and 0.
            switch (m_nLastExplosionPriority)
            {
                default:
                    fExploTimeGapMin = 0.5f;
                    fExploTimeGapMax = 1.2f;
                break;
                case 1:
                    fExploTimeGapMin = 0.6f;
                    fExploTimeGapMax = 1.4f;
                break;
                case 2:
                    fExploTimeGapMin = 0.7f;
                    fExploTimeGapMax = 1.6f;
                break;
                case 3:
                    fExploTimeGapMin = 0.8f;
                    fExploTimeGapMax = 1.8f;
                break;
            }

            // Priority from 0 (lowest) to 3 (highest). The sound can overwrite a sound of lower priority.
            // If the sound is of equal priority, the last sound must have played at least the minimum gap ago; any sound older than the maximum gap is overwritten.
            int nExploPriority = -1;
            switch (clip)
            {
                default:
                    nExploPriority = 0;
                break;

                case CLIP.EXPLO_MISSILE:
                    nExploPriority = 1;
                break;
                case CLIP.EXPLO_BOMB:
                    nExploPriority = 2;
                break;

                case CLIP.EXPLO_ENEMY1:
                case CLIP.EXPLO_ENEMY2:
                case CLIP.EXPLO_ENEMY3:
                case CLIP.EXPLO_ENEMY4:
                    nExploPriority = 3;
                break;
            }

            if (snd.isPlaying)
            {
                // Example: after a missile explosion (priority 1) at t=0, another one at t=0.3 is
                // dropped because 0.3 is under 0.6, and one at t=0.7 replaces it. After 1.4 s, any
                // explosion replaces it, even one of priority 0.
                if (nExploPriority > m_nLastExplosionPriority ||
                    (nExploPriority == m_nLastExplosionPriority && fExploTimeGap >= fExploTimeGapMin) || 
                    fExploTimeGap > fExploTimeGapMax)
                {
                    snd.Stop();
                }
            }
            // Also true when the check above has just stopped the source.
            if (!snd.isPlaying)
            {
                snd.clip = m_ClipArray[(int)clip];
                snd.volume = fVolume;
                snd.pitch = fPitch;
                snd.Play();

                m_nLastExplosionPriority = nExploPriority;
                m_fLastExplosionTime = Time.time;
            }
        }
    }

    public void PlayMissileLockSFX(CLIP clip)
    {
        PlayMissileLockSFX(clip, false);
    }

    public void PlayMissileLockSFX(CLIP clip, bool bLoop)
    {
        PlayMissileLockSFX(clip, bLoop, 1f);
    }
    /// <summary>
    /// Restarts the missile source only when the clip changes or nothing is playing, so repeated
    /// calls with the same clip do not restart it.
    /// </summary>
    public void PlayMissileLockSFX(CLIP clip, bool bLoop, float fVolume)
    {
        if (m_ClipArray != null)
        {
            AudioSource snd = m_SoundArray[(int)CAR_SOUND.MISSILE];
            AudioClip newClip = m_ClipArray[(int)clip];

            // Don't change the sound currently playing
            if (snd != null)
            {
                if (newClip != snd.clip || !snd.isPlaying)
                {  
                    if (snd.isPlaying)
                    {
                        snd.Stop();
                    }
                    snd.loop = bLoop;
                    snd.clip = newClip;
                    snd.volume = fVolume;
                    snd.Play();
                }
            }
        }
    }

    public void StopMissileLockSFX()
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.MISSILE];
        if (snd != null)
        {
            if (snd.isPlaying)
                snd.Stop();
        }
    }

    /// <summary>
    /// The overheat clip was assigned as looping in ChangeMotorSounds, and calls made while it is
    /// playing do nothing.
    /// </summary>
    public void PlayOverheatSFX()
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.OVERHEAT];
        if (snd != null)
        {
            if (!snd.isPlaying)
            {
                snd.Play();
            }
        }
    }

    public void StopOverheatSFX()
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.OVERHEAT];
        if (snd != null)
        {
            if (snd.isPlaying)
            {
                snd.Stop();
            }
        }
    }

    /// <summary>
    /// The damage alarm follows the same pattern and was set to volume 0.5 at load.
    /// </summary>
    public void PlayDamageAlarmSFX()
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.DAMAGE_ALARM];
        if (snd != null)
        {
            if (!snd.isPlaying)
            {
                snd.Play();
            }
        }
    }

    public void StopDamageAlarmSFX()
    {
        AudioSource snd = m_SoundArray[(int)CAR_SOUND.DAMAGE_ALARM];
        if (snd != null)
        {
            if (snd.isPlaying)
            {
                snd.Stop();
            }
        }
    }
}
