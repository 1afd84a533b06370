/*
 * Fires projectiles for one shooter, either the player or an enemy. The projectiles come from
 * static shared pools with one pool per shot mesh. Start takes a fixed ring of pooled instances
 * and gives each one a collider callback, a rigidbody and an optional smoke emitter. Each frame
 * Update computes the muzzle position and, if set, the aim. While SetActive(true) is on,
 * FixedUpdate fires the next ring entry whenever the delay has passed. Shoot places, resets and
 * launches that entry. OnShootCollide hides the hit shot, spawns an explosion, applies area damage
 * and, for player shots, counts hits and awards obstacle points. InitPool must run before any
 * instance's Start, and DestroyPool clears the pools.
 */
using System;
using UnityEngine;

public class FF_ShootsBase : MonoBehaviour {
    public delegate void ShootDelegate(FF_Shoot shoot);
    public ShootDelegate m_shootCbk;

    public delegate void ChangeTargetDelegate();
    public ChangeTargetDelegate m_changeTargetCbk;

    public FF_ShootType m_type = FF_ShootType.BULLET;
    public FF_ShootPrefab m_shootPrefab;
    public FF_ShootSource m_shootSource = FF_ShootSource.PLAYER;

    public GameObject m_rootObj;
    public GameObject m_ownerObj;

    /// <summary>
    /// Number of ring entries taken from the pool in Start; the next shot is chosen as the ring
    /// wraps at this count.
    /// </summary>
    public int m_nShootCountMax = 10;
    public Vector3 m_v3ShootOffset = Vector3.zero;
    public Vector3 m_v3ShootTarget = Vector3.zero;
    public Vector3 m_v3TargetOffset = Vector3.zero;

    public FF_ShootPreset m_shootPreset;

    public float m_fShootDamage = 0.1f;
    public float m_fShootMagnetization = 0f;
    /// <summary>
    /// 1 means perfect aim. Lower values add random angular spread in ComputeCurrentDirection.
    /// </summary>
    public float m_fShootPrecision = 1f;
    public float m_fShootVerticalOffset = 0f;
    public float m_fShootSpeed = 200f;

    public string m_sShootLayerName = "Shoot";

    /// <summary>
    /// Counts how long firing has stayed active in FixedUpdate and drops back to 0 when firing
    /// stops.
    /// </summary>
    public float m_fShootDuration = 0f;
    public float m_fShootDelay = 0f;

    public bool m_bIsMagnetizationActivated = true;
    public bool m_bIsAutoGuideActivated = true;
    /// <summary>
    /// When true, each launched shot gets an FF_ShootsAutoGuided component. m_bIsAutoGuideActivated
    /// decides whether that component gets a target.
    /// </summary>
    public bool m_bIsAutoGuided = false;
    public bool m_bUseSmokeEmitter = false;
    /// <summary>
    /// When true, the aim is recomputed every frame in Update. Otherwise it is computed only when
    /// Shoot is called.
    /// </summary>
    public bool m_bAutoComputeShootDirection = false;

    public int m_nFiredShootCount = 0;
    public int m_nTouchedShootCount = 0;

    public float m_fExtraPowerShootFactor = 1f;
    public bool m_bIsExtraPowerShootActivated = false;

    /// <summary>
    /// The ring of shots filled in Start; entries whose pool instance was null keep a null
    /// m_shootObj and are skipped.
    /// </summary>
    private FF_Shoot[] m_shootArray = null;

    private int m_nShootIdx = 0;
    /// <summary>
    /// 0 means nothing has fired yet, and CanShoot allows an immediate shot in that case.
    /// </summary>
    private float m_fLastShootTime = 0f;
    private bool m_bIsShootActivated = false;
    private Transform m_transform;

    private FF_CarGameplay m_playerCar;

    /// <summary>
    /// Shared by all shooters and indexed by FF_ShootMesh value; null until InitPool runs and again
    /// after DestroyPool.
    /// </summary>
    private static FF_ObjectPool[] s_shootPoolArray = null;

    public static void InitPool(int[] nCountArray)
    {
        // With shots disabled the pools stay null, and GetPool then returns null for every type.
        if (GameContext.NO_SHOOTS) {
            return;
        }
        AssetHolder assetHolder = GameSingleton.Instance.assetHolder;
        GameObject poolRoot = new GameObject("ShootPool");

        // nCountArray is indexed by the same mesh values, so it needs at least this many entries.
        int nArrayLength = (int)FF_ShootMesh.Count;
        s_shootPoolArray = new FF_ObjectPool[nArrayLength];

        int nArrayIndex = 0;
        GameObject resPrefab = null;
        for(nArrayIndex = 0 ; nArrayIndex < nArrayLength ; ++nArrayIndex)	{
            s_shootPoolArray[nArrayIndex] = new FF_ObjectPool();
            switch((FF_ShootMesh)nArrayIndex) {
            case FF_ShootMesh.BULLET:
                resPrefab = assetHolder.GetShootPrefab (FF_ShootPrefab.BULLET_ENEMY);
                break;

            case FF_ShootMesh.MISSILE:
                resPrefab = assetHolder.GetShootPrefab (FF_ShootPrefab.MISSILE);
                break;
            }

            // Every pool is parented under one "ShootPool" object.
            s_shootPoolArray[nArrayIndex].Init(resPrefab, nCountArray[nArrayIndex], poolRoot.transform);
        }
    }

    /// <summary>
    /// Runs over every pooled instance and swaps the "Diffuse" shader for "Mobile/Diffuse" on its
    /// materials. It reads s_shootPoolArray, so InitPool must have run first.
    /// </summary>
    public static void PatchPools()
    {
        if (GameContext.NO_SHOOTS) {
            return;
        }
        GameObject[] instances = null;
        int length = s_shootPoolArray.Length;
        for(int i = 0 ; i < length ; ++i) {
            FF_ObjectPool pool = s_shootPoolArray[i];
            // The swap is applied to each GameObject listed in the copied array.
            instances = pool.CopyInstanceArray();
            if(instances != null && instances.Length > 0) {
                // for iOS test, replace shaders from "Diffuse" to "Mobile/Diffuse"
                Shader oldShader = Shader.Find("Diffuse");
                Shader newShader = Shader.Find("Mobile/Diffuse");

                foreach(GameObject go in instances)
                    MaterialModifier.ReplaceMaterialShader(go.transform, oldShader, newShader);
            }
            instances = null;
        }
    }

    public static void DestroyPool()
    {
        // Each pool is destroyed, then the array is nulled, so a second call does nothing.
        if (s_shootPoolArray != null) {
            foreach(FF_ObjectPool pool in s_shootPoolArray) {
                pool.Destroy();
            }
            s_shootPoolArray = null;
        }
    }

    public static FF_ObjectPool GetPool(FF_ShootMesh type)
    {
        FF_ObjectPool pool = null;
        int nArrayIndex = (int)type;

        // Returns null when the pools are not built or the mesh index is past the end of the
        // array.
        if (s_shootPoolArray != null && nArrayIndex < s_shootPoolArray.Length)
           pool = s_shootPoolArray[nArrayIndex];

        return pool;
    }

    public static FF_ObjectPool GetPool(FF_ShootPrefab type)
    {
        FF_ObjectPool pool = null;

        // All three bullet prefabs share the BULLET mesh pool; any prefab without a case here gets
        // null.
        switch(type) {
        case FF_ShootPrefab.BULLET_PLAYER:
            pool = GetPool(FF_ShootMesh.BULLET);
            break;
        case FF_ShootPrefab.BULLET_PLAYER_BONUS:
            pool = GetPool(FF_ShootMesh.BULLET);
            break;
        case FF_ShootPrefab.BULLET_ENEMY:
            pool = GetPool(FF_ShootMesh.BULLET);
            break;

        case FF_ShootPrefab.MISSILE:
            pool = GetPool(FF_ShootMesh.MISSILE);
            break;
        }
		
        return pool;
    }

    public Transform TargetTransform {
        get {
            return m_targetTransform;
        }
        set {
            // The callback fires only on a real change, so assigning the current target again does
            // nothing.
            if(m_targetTransform != value) {
                m_targetTransform = value;
                if(m_changeTargetCbk != null) {
                    m_changeTargetCbk();
                }
            }
        }
    }

    private Transform m_targetTransform = null;

    void Start()
    {
        m_transform = transform;

        if(m_shootSource == FF_ShootSource.PLAYER) {
            m_playerCar = GameSingleton.Instance.gameState.playerObj.GetComponent<FF_CarGameplay>();
            if(m_playerCar == null) {
                Debug.LogError("No m_playerCar found !!!");
            }

            // In this mode the muzzle follows the car's interpolated root, so shots start from the
            // smoothed visual position rather than from this transform.
            if(GameContext.USE_NO_JERKS) {
                m_transform = m_playerCar.m_interpolateRoot;
            }
        }

        // Shots are parented under a separate root at the world origin, so they do not move with
        // the shooter. The shooter must have a parent, because its name is used here.
        m_rootObj = new GameObject(gameObject.transform.parent.name + "Shoots");
        m_rootObj.transform.position = Vector3.zero;
        m_rootObj.transform.rotation = Quaternion.identity;

        FF_ObjectPool pool = GetPool(m_shootPrefab);
        if(pool == null) {
            Debug.LogWarning("No pool for shoot !!!");
            return;
        }

        // Bullet prefabs are scaled to (3,3,2), or (4.5,4.5,3) on mobile. A bomb always ends up at
        // (1.5,1.5,0.5), because its override below comes after.
        Vector3 v3shootScale = Vector3.one;
        switch(m_shootPrefab) {
        case FF_ShootPrefab.BULLET_PLAYER:
        case FF_ShootPrefab.BULLET_PLAYER_BONUS:
        case FF_ShootPrefab.BULLET_ENEMY:
            v3shootScale.x = v3shootScale.y = 3f;
            v3shootScale.z = 2f;

            if(GameContext.MOBILE_VERSION)
                v3shootScale *= 1.5f;
            break;
        }

        if(m_type == FF_ShootType.BOMB) {
            v3shootScale.x = v3shootScale.y = 1.5f;
            v3shootScale.z = 0.5f;
        }

        // smoke emitters deactivated if low platform
        if(!GameContext.LOW_PLATFORM) {
            // Outside low platforms only missiles use smoke. On low platforms the field keeps its
            // serialized value.
            m_bUseSmokeEmitter = (m_type == FF_ShootType.MISSILE);
        }

        m_shootArray = new FF_Shoot[m_nShootCountMax];
        for(int i = 0; i < m_nShootCountMax ; ++i)
        {
            GameObject go = pool.GetInstance();
            if(go != null) {
                go.transform.parent = m_rootObj.transform;
                // All shots go on the layer named by m_sShootLayerName so that physics can filter
                // what they hit.
                go.layer = LayerMask.NameToLayer(m_sShootLayerName);
                go.transform.localScale = v3shootScale;

                FF_ShootCollider collider = go.GetComponent<FF_ShootCollider>();
                if (collider == null)
                {
                    collider = go.AddComponent<FF_ShootCollider>();
                }
                // Each shot reports its collisions back to this shooter's OnShootCollide.
                collider.m_enterColliderCbk = OnShootCollide;
                collider.m_shoots = this;

                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body == null)
                {
                    body = go.AddComponent<Rigidbody>();
                }
                body.useGravity = false;
                // The body flies straight with no gravity, no drag and no spin, so its path comes
                // only from the launch velocity and any guidance.
                body.isKinematic = false;
                body.mass = 10;
                body.angularDrag = 0;
                body.drag = 0;
                body.freezeRotation = true;

                // Shots start hidden and not colliding; a hidden renderer also marks a shot as
                // idle for the collider timeout and for OnShootCollide.
                go.renderer.enabled = false;
                go.collider.enabled = false;

                ParticleEmitter emitter = null;
                if(m_bUseSmokeEmitter) {
                    emitter = go.GetComponentInChildren<ParticleEmitter>();
                    if(emitter == null)
                    {
                        // If the pooled instance has no emitter, a smoke prefab is attached at the
                        // shot's origin.
                        GameObject smokeObj = GameContext.Instantiate(AssetHolder.get().GetSmokeParticlesPrefab());
                        smokeObj.transform.parent = go.transform;
                        smokeObj.transform.localPosition = Vector3.zero;
                        emitter = smokeObj.GetComponent<ParticleEmitter>();
                    }
                    emitter.emit = false;
                    emitter.minEmission = 100;
                    emitter.maxEmission = 250;
                }

                m_shootArray[i].m_shootObj = go;
                m_shootArray[i].m_smokeEmitter = emitter;
                m_shootArray[i].m_collider = collider;

                // The entry is passed to the collider only after its fields are set, so callbacks
                // receive the filled shot data.
                collider.m_shoot = m_shootArray[i];
            }
        }

        switch(m_shootPrefab) {
        case FF_ShootPrefab.BULLET_PLAYER:
        case FF_ShootPrefab.BULLET_PLAYER_BONUS:
        case FF_ShootPrefab.BULLET_ENEMY:
            // Bullets take the shared material of their asset prefab, so the three bullet types
            // look different even though they share a pool.
            ChangeShootMaterial(AssetHolder.get().GetShootPrefab(m_shootPrefab).renderer.sharedMaterial);
            break;
        }
    }

    void OnDestroy()
    {
        if(m_rootObj != null)
        {
            FF_ObjectPool pool = GetPool(m_shootPrefab);
            if(pool != null) {
                // Renderers and colliders are turned back on before the instances are handed back
                // to the pool.
                lwUtils.SetRendererRecursively(m_rootObj.transform, true);
                lwUtils.SetColliderRecursively(m_rootObj.transform, true);
                // Counts down so indices stay valid if pooling detaches the child from the root.
                for(int i = m_rootObj.transform.childCount - 1; i >= 0; --i) {
                    pool.PoolObject(m_rootObj.transform.GetChild(i).gameObject);
                }
            }
            GameObject.Destroy(m_rootObj);
            m_rootObj = null;
        }
        m_playerCar = null;
    }

    void Update() {
        // The muzzle offset is rotated into the shooter's space, so it follows the shooter's
        // orientation.
        m_v3ShootStartingWorldPosition = m_transform.position + m_transform.TransformDirection(m_v3ShootOffset);
        if(m_bAutoComputeShootDirection)
            ComputeCurrentDirection();
    }

    void FixedUpdate()
    {
        if(m_bIsShootActivated) {
            if(CanShoot()) {
                Shoot();
                // Time.time here is the physics-step time. For example, with a delay of 0.2 and a
                // last shot at 3.0, the next shot fires on the first step after 3.2.
                m_fLastShootTime = Time.time;

            }

            // In FixedUpdate, Time.deltaTime is the fixed step, so this adds up the real time
            // spent firing.
            m_fShootDuration += Time.deltaTime;
        } else {
            m_fShootDuration = 0f;
        }
    }

    public bool CanShoot() {
        return m_fLastShootTime == 0f || (Time.time - m_fLastShootTime > m_fShootDelay);
    }

    public FF_Shoot GetNextShootInfos()
    {
        // Returns the ring entry that the next Shoot call will use.
        return m_shootArray[m_nShootIdx];
    }

    private void LaunchShoot(FF_Shoot shoot, float fSpeed)
    {
        GameObject go = shoot.m_shootObj;
        Vector3 v3ShootDirection = go.transform.forward;

        Rigidbody body = go.rigidbody;

        // shoot activated
        go.renderer.enabled = true;
        // The collider stays off until ActivateShootCollider turns it on one physics step later.
        go.collider.enabled = false;

        if(body != null) {
            body.isKinematic = false;
            // Shoot has already rotated the shot to the aim, so forward is the firing direction.
            body.velocity = v3ShootDirection * fSpeed;
        }

        if(m_bIsAutoGuided)
        {
            FF_ShootsAutoGuided autoGuidedComponent = go.AddComponent<FF_ShootsAutoGuided>();
            if(autoGuidedComponent != null)
            {
                // With guidance switched off the component still gets added, but with no target,
                // so its FixedUpdate does nothing.
                autoGuidedComponent.m_targetTransform = m_bIsAutoGuideActivated ? TargetTransform : null;
                if(autoGuidedComponent.m_targetTransform != null) {
                    autoGuidedComponent.m_v3TargetOffset = m_v3TargetOffset;
                    if(body != null) {
                        float fDirectionMagnitude = 100f;
                        // need to add more power because of low gravity
                        if(GameContext.IPHONE4_PLATFORM)
                            fDirectionMagnitude = 25f;

                        // Adds a push along the shooter's up axis, scaled by speed times 100, or
                        // by 25 on iPhone 4. Continuous detection keeps the fast guided shot from
                        // passing through thin colliders.
                        body.AddForce(m_transform.up * fSpeed * fDirectionMagnitude);

                        body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    }
                } else {
                    autoGuidedComponent.m_v3TargetOffset = Vector3.zero;
                }
            }
        }

        if(shoot.m_smokeEmitter != null && m_bUseSmokeEmitter) {
            shoot.m_smokeEmitter.emit = true;
        }

        FF_ShootCollider collider = go.GetComponent<FF_ShootCollider>();
        // The coroutine runs on this shooter, so it is only started while this object is active;
        // otherwise the timeout and the delayed collider activation are skipped.
        if(collider != null && gameObject.active) {
            collider.StartTimer();
            StartCoroutine(collider.ActivateShootCollider());
        }

        // event
        if(m_shootCbk != null) {
            m_shootCbk(shoot);
        }
    }

    public void Shoot()
    {
        if(GameContext.NO_SHOOTS) {
            return;
        }

        // When aim is not updated every frame, it is refreshed here so that each shot uses the
        // current aim.
        if(!m_bAutoComputeShootDirection)
            ComputeCurrentDirection();

        FF_Shoot nextShoot = m_shootArray[m_nShootIdx];
        if(nextShoot.m_shootObj != null)
        {
            Transform trf = nextShoot.m_shootObj.transform;
            trf.position = m_v3ShootStartingWorldPosition;
            trf.rotation = m_qCurrentShootDirection;

            if(nextShoot.m_collider != null) {
                // Resetting first clears any guidance, smoke or timer left from the entry's
                // previous flight before it is reused.
                nextShoot.m_collider.ResetShoot();
            }

            LaunchShoot(nextShoot, m_fShootSpeed);

            // Advances the ring. For example, with 10 entries, index 9 goes to 0, so the oldest
            // shot is recycled even if it is still flying.
            m_nShootIdx++;
            if(m_nShootIdx == m_nShootCountMax)
                m_nShootIdx = 0;

            m_nFiredShootCount++;
        }
    }

    public Vector3 m_v3ShootStartingWorldPosition { get; private set; }
    public Quaternion m_qCurrentShootDirection { get; set; }

    private void ComputeCurrentDirection()
    {
        Vector3 v3FwdDir = m_transform.forward;
        Quaternion qFwdRot = m_transform.rotation;
        // magnetization over direction
        if(m_bIsMagnetizationActivated && m_fShootMagnetization > 0f) {
            Vector3 v3Direction = m_v3ShootTarget - m_v3ShootStartingWorldPosition;
            Vector3 v3NormDirection = v3Direction.normalized;
            // Blends forward toward the direction of the target: magnetization 0 keeps forward,
            // 0.5 aims halfway and 1 aims straight at m_v3ShootTarget.
            v3FwdDir = Vector3.Lerp(m_transform.forward, v3NormDirection, m_fShootMagnetization);
            qFwdRot = Quaternion.LookRotation(v3FwdDir, m_transform.up);
        }

        // precision
        if(m_fShootPrecision < 1f) {
            // no precision if shoot precision = 1
            float fAngularDeviation = (1f - m_fShootPrecision) * 5f;

            Quaternion qRotationDeviation = Quaternion.Euler(
                UnityEngine.Random.Range(-fAngularDeviation, fAngularDeviation),
                UnityEngine.Random.Range(-fAngularDeviation, fAngularDeviation),
                UnityEngine.Random.Range(-fAngularDeviation, fAngularDeviation));

            // The spread is applied in world space, in front of the aim rotation.
            qFwdRot = qRotationDeviation * qFwdRot;
        }

        if(m_fShootVerticalOffset != 0f) {
            Quaternion qVerticalOffset = Quaternion.Euler(m_fShootVerticalOffset, 0f, 0f);
            // The vertical offset is multiplied on the right, so it pitches around the shot's own
            // x axis in degrees.
            qFwdRot *= qVerticalOffset;
        }

        m_qCurrentShootDirection = qFwdRot;
    }

    public void SetActive(bool bActive)
    {
        m_bIsShootActivated = bActive;
    }

    private void OnShootCollide(FF_Shoot shoot, Vector3 v3Point, GameObject otherGo)
    {
        GameObject goShoot = shoot.m_shootObj;
        // A hidden shot has already been handled or reset, so later contacts from the same flight
        // are ignored.
        if(goShoot.renderer.enabled)
        {
            if(m_bIsAutoGuided) {
                GameObject.Destroy(goShoot.GetComponent<FF_ShootsAutoGuided>());

                if(shoot.m_smokeEmitter != null) {
                    shoot.m_smokeEmitter.emit = false;
                }
            }

            Rigidbody body = goShoot.rigidbody;
            if(body != null && !body.isKinematic) {
                body.velocity = Vector3.zero;
                body.isKinematic = true;
            }

            // shoot disactivated
            goShoot.renderer.enabled = false;
            goShoot.collider.enabled = false;

            // Shot types map to explosion types by numeric value; bullets are then refined by
            // extra-power mode or by enemy ownership.
            FF_ExplosionType explosionType = (FF_ExplosionType)m_type;
            if(m_type == FF_ShootType.BULLET) {
                if(m_bIsExtraPowerShootActivated) {
                    explosionType = FF_ExplosionType.BULLET_BONUS;
                } else if(m_shootPrefab == FF_ShootPrefab.BULLET_ENEMY) {
                    explosionType = FF_ExplosionType.BULLET_ENEMY;
                }
            }

            Vector3 v3Velocity = Vector3.zero;

            // concerns only ennemy shoots
            if(otherGo.transform.parent != null && otherGo.transform.parent.parent != null) {
                // If the hit object's grandparent is an enemy, the explosion inherits that enemy's
                // velocity.
                FF_EnemyBase enemyBase = otherGo.transform.parent.parent.GetComponent<FF_EnemyBase>();
                if(enemyBase != null) {
                    v3Velocity = enemyBase.GetVelocity();
                }
            }

            FF_ExplosionManager explosionManager = GameSingleton.Instance.explosionManager;
            if(explosionManager != null) {
                // visual explosion effects
                explosionManager.AddExplosion(explosionType, v3Point, v3Velocity);
            }

            // damages to all vehicles in range
            UnitySteer.Helpers.IVehicle vehicle = null;
            // For enemy shots, the owner's steering vehicle is passed to the range damage; in all
            // other cases null is passed.
            if(m_shootSource == FF_ShootSource.ENEMY && m_ownerObj != null) {
                SteeringAI ai = m_ownerObj.GetComponentInChildren<SteeringAI>();
                if(ai != null && ai.visual != null) {
                    vehicle = ai.visual.vehicle as UnitySteer.Helpers.IVehicle;
                }
            }
            if(explosionManager != null) {
                explosionManager.DamageAllVehiclesInRange(vehicle, v3Point, m_shootPreset);
            }

            FF_ShootCollider otherSynchroShoot = null;
            FF_ShootCollider shootCollider = goShoot.GetComponent<FF_ShootCollider>();
            if(shootCollider != null) {
                otherSynchroShoot = shootCollider.m_otherSynchroShoot;
            }

            // obstacle scoring
            if(m_shootSource == FF_ShootSource.PLAYER) {
                int nHitLayer = otherGo.layer;
                // Hitting an object on the "AI" layer only counts as a touch and awards no points.
                if(nHitLayer == LayerMask.NameToLayer("AI")) {
                    ++m_nTouchedShootCount;
                }
                else if((1 << nHitLayer & GameSingleton.Instance.config.obstaclesLayerMask) > 0) {
                    FF_ObstacleBase obstacleBase = otherGo.GetComponent<FF_ObstacleBase>();
                    if(obstacleBase == null) {
                        // The obstacle component may sit on the parent of the collider that was
                        // hit.
                        obstacleBase = otherGo.transform.parent.GetComponent<FF_ObstacleBase>();
                    }

                    if(obstacleBase != null) {
                        // Points are awarded only when ShootElement returns false and the obstacle
                        // has a preset.
                        if(!obstacleBase.ShootElement(otherGo)) {
                            // activate text effect
                            if(obstacleBase.m_preset != null) {
                                int nScore = obstacleBase.m_preset.m_nScore;
                                // only if we have touched something there (like the energy cubes)
                                m_playerCar.ObstacleScore += nScore;
                                ++m_nTouchedShootCount;
                                if(otherSynchroShoot != null) {
                                    // A linked partner shot also gets its own shooter's touch
                                    // count raised, so both shooters count the hit.
                                    ++otherSynchroShoot.m_shoots.m_nTouchedShootCount;
                                }

                                string sText = "+" + nScore + lwLangManager.GetInstance().GetString("str_mnu_pts");
                                float fTextSize = 10f;
                                GameObject go = FF_TextEffects.StartInstance(FF_TextEffectType.POINTS, sText, fTextSize, Vector3.forward * 10.0f, 1f);
                                // The score popup is placed on screen at the obstacle's world
                                // position.
                                GameSingleton.Instance.gameState.hud.ApplyWorldTargetToScreenPos(obstacleBase.transform.position, go.transform, 1f);
                            }
                        }
                    }
                }
            }
        }
    }

    public void ResetTarget()
    {
        // Goes through the property, so the change-target callback fires if a target was set.
        TargetTransform = null;
        m_v3TargetOffset = Vector3.zero;
        m_v3ShootTarget = Vector3.zero;
        m_fShootMagnetization = 0f;
        m_fShootPrecision = 1f;
    }

    public void ChangeShootMaterial(Material mat)
    {
        if(m_shootArray != null) {
            for(int i = 0 ; i < m_nShootCountMax ; ++i) {
                if(m_shootArray[i].m_shootObj != null) {
                    // Assigns renderer.material for each valid ring entry; any null entry is
                    // skipped.
                    m_shootArray[i].m_shootObj.renderer.material = mat;
                }
            }
        }
    }
}
