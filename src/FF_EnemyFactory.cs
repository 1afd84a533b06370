/*
 * Static factory that keeps one object pool per enemy type and one shared pool of AI objects, all
 * parented under a single "EnemyPool" object. InitPool must run first. PatchPools and
 * PatchCubeMapInPools then rework materials on the pooled instances, and DestroyPool tears both
 * kinds of pool down. CreateEnemy takes a visual instance from the type's pool and an AI instance
 * from the shared pool. It adds the type's behaviour component to the AI object, fills it from the
 * data, picks a preset and starts its brain. Outside play mode it instantiates the prefab directly
 * and uses that one object for both roles.
 */
using System;
using UnityEngine;

public class FF_EnemyFactory
{
    /// <summary>
    /// Indexed by (int)FF_EnemyType; null before InitPool, after DestroyPool, and whenever
    /// NO_ENEMIES is set.
    /// </summary>
    static FF_ObjectPool[] s_enemyPoolArray = null;
    static FF_ObjectPool s_aiPool = null;

    #region Init / Destroy Pool
    /// <summary>
    /// nCountArray needs at least FF_EnemyType.Count entries, one pool size per type.
    /// nMaxEnemyCount sizes the shared AI pool, so it caps how many AI objects can be handed out at
    /// once.
    /// </summary>
    public static void InitPool(int[] nCountArray, int nMaxEnemyCount)
    {
        if (GameContext.NO_ENEMIES)
            return;

        // Common parent for every pooled instance, both enemy visuals and AI objects.
        GameObject parentObj = new GameObject("EnemyPool");

        int i;
        int nEnemyTypeCount = (int)FF_EnemyType.Count;
        s_enemyPoolArray = new FF_ObjectPool[nEnemyTypeCount];
        for (i = 0; i < nEnemyTypeCount; ++i)
        {
            s_enemyPoolArray[i] = new FF_ObjectPool();
            s_enemyPoolArray[i].Init(AssetHolder.get().GetEnemy((FF_EnemyType)i), nCountArray[i], parentObj.transform);
        }

        s_aiPool = new FF_ObjectPool();
        s_aiPool.Init(AssetHolder.get().GetAIPrefab(), nMaxEnemyCount, parentObj.transform);
    }

    /// <summary>
    /// Needs InitPool to have run first unless NO_ENEMIES is set, because it iterates
    /// s_enemyPoolArray.
    /// </summary>
    public static void PatchPools()
    {
        if (GameContext.NO_ENEMIES)
            return;

        GameObject[] objInstanceArray = null;
        foreach (FF_ObjectPool pool in s_enemyPoolArray)
        {
            objInstanceArray = pool.CopyInstanceArray();
            if (objInstanceArray != null && objInstanceArray.Length > 0)
            {
                // Shaders are looked up again for every pool that has instances.
                Shader specularShader = Shader.Find("iPhone/Diffuse");
                Shader alphaShader = Shader.Find("Unlit/Transparent Colored");
                Shader mobileShader = Shader.Find("Mobile/Diffuse");
                Shader metallicSpecularShader = Shader.Find("HardSurface/Hardsurface Free/Opaque Specular");
                Shader carMetallicSpecularShader = Shader.Find("Car Paint Reflective Specular");
                Shader transculentShader = Shader.Find("iPhone/Reflective Translucent Color");
                Shader particleShader = Shader.Find("Self-Illumin/Diffuse");
                Shader particleShader2 = Shader.Find("Unlit/Colored Emission");
                Shader textureShader = Shader.Find("Unlit/Texture");


                foreach (GameObject obj in objInstanceArray)
                {
                    // The call order matters. Both specular variants are mapped onto
                    // specularShader first. On non-Android builds, specularShader materials then
                    // go through OptimiseMaterialShader with mobileShader, and mobileShader is
                    // swapped for textureShader. Reordering these calls changes which shader each
                    // material ends with.
                    MaterialModifier.ReplaceMaterialShader(obj.transform, metallicSpecularShader, specularShader);
                    MaterialModifier.ReplaceMaterialShader(obj.transform, carMetallicSpecularShader, specularShader);
                    MaterialModifier.ReplaceMaterialShader(obj.transform, particleShader, particleShader2);
                    MaterialModifier.ReplaceMaterialShader(obj.transform, transculentShader, alphaShader, Color.black);

					if (!GameContext.ANDROID_VERSION)
					{
	                    MaterialModifier.OptimiseMaterialShader(obj.transform, specularShader, mobileShader, Color.white);
	                    MaterialModifier.ReplaceMaterialShader(obj.transform, mobileShader, textureShader);
					}

                    // Low-mesh mode replaces the first child, the enemy mesh, with a cube sized
                    // and centred from the object's BoxCollider. The cube takes the mesh's
                    // material and sits under a new "VisualRoot" child, which CreateEnemy later
                    // looks up. The object needs both a BoxCollider and at least one child.
                    if (GameContext.LOW_MESHES)
                    {
                        BoxCollider boxCollider = obj.GetComponent<BoxCollider>();

                        GameObject visualRootObj = new GameObject("VisualRoot");

                        GameObject cubeObj = GameObject.CreatePrimitive(PrimitiveType.Cube);

                        cubeObj.transform.localPosition = boxCollider.center;
                        cubeObj.transform.localScale = boxCollider.size;

                        Transform enemyMeshesTr = obj.transform.GetChild(0);
                        Renderer meshRenderer = enemyMeshesTr.renderer;

                        if (meshRenderer != null && cubeObj.renderer != null)
                        {
                            cubeObj.renderer.material = meshRenderer.material;
                        }

                        // Unity's Destroy is deferred to the end of the frame, so the mesh's
                        // renderer material can still be read just before this call.
                        GameObject.Destroy(enemyMeshesTr.gameObject);
                        cubeObj.transform.parent = visualRootObj.transform;

                        visualRootObj.transform.parent = obj.transform;
                    }
                }
            }
            objInstanceArray = null;
        }
    }

    /// <summary>
    /// Pushes the cubemap into the materials of every pooled enemy instance; a null cubemap or
    /// NO_ENEMIES makes it a no-op.
    /// </summary>
    public static void PatchCubeMapInPools(Cubemap cubemap)
    {
        if (GameContext.NO_ENEMIES || cubemap == null)
            return;

        GameObject[] objInstanceArray = null;
        int nPoolCount = s_enemyPoolArray.Length;
        for (int i = 0; i < nPoolCount; ++i)
        {
            FF_ObjectPool pool = s_enemyPoolArray[i];
            objInstanceArray = pool.CopyInstanceArray();
            if (objInstanceArray != null && objInstanceArray.Length > 0)
            {
                foreach (GameObject obj in objInstanceArray)
                {
                    MaterialModifier.ReplaceCubeMapInMaterials(obj.transform, cubemap);
                }
            }
            objInstanceArray = null;
        }
    }

    /// <summary>
    /// Both fields are nulled after destroying, so a second call does nothing.
    /// </summary>
    public static void DestroyPool()
    {
        if (s_enemyPoolArray != null)
        {
            foreach (FF_ObjectPool objectPool in s_enemyPoolArray)
            {
                objectPool.Destroy();
            }
            s_enemyPoolArray = null;
        }

        if (s_aiPool != null)
        {
            s_aiPool.Destroy();
            s_aiPool = null;
        }
    }
    #endregion

    #region Get Pool
    /// <summary>
    /// Returns null before InitPool or when the type's index is past the end of the array.
    /// </summary>
    public static FF_ObjectPool GetPool(FF_EnemyType type)
    {
        int typeIndex = (int)type;
        if (s_enemyPoolArray != null && typeIndex < s_enemyPoolArray.Length)
            return s_enemyPoolArray[typeIndex];
        return null;
    }

    public static FF_ObjectPool GetAiPool()
    {
        return s_aiPool;
    }
    #endregion

    #region Create enemy
    /// <summary>
    /// Returns null, with nothing configured, when the type has no pool or when either pool yields
    /// no instance. If only the AI instance is missing, the visual instance is returned to its pool
    /// first. Steps run in a fixed order: the preset is set before the size coefficient is applied
    /// and before CreateAIBrain, whose overrides read m_enemyPreset.
    /// </summary>
    public static FF_EnemyBase CreateEnemy(FF_EnemyData enemyData, FF_CarGameplay playerCar, Transform parentTr, float fPathIndex, Vector3 v3EnemyPosition, Quaternion qEnemyRotation, String sName)
    {
        GameObject enemyObject = null;
        if (Application.isPlaying)
        {
            FF_ObjectPool enemyObjectPool = GetPool(enemyData.m_type);
            if (enemyObjectPool == null)
                return null;
            enemyObject = enemyObjectPool.GetInstance();
        }
        else
        {
			enemyObject = GameContext.Instantiate( AssetHolder.get().GetEnemy(enemyData.m_type) );
        }

        if (enemyObject == null)
            return null;

        GameObject aiObject = null;
        if (Application.isPlaying)
        {
            aiObject = GetAiPool().GetInstance();
        }
        else
        {
            // Outside play mode the single instantiated prefab carries both the visual and the AI
            // component.
            aiObject = enemyObject;
        }

        if (aiObject == null)
        {
            GetPool(enemyData.m_type).PoolObject(enemyObject);
            return null;
        }

        aiObject.transform.parent = parentTr;

        FF_EnemyBase enemyBase = null;
        // The base scale is chosen per type and later multiplied by the preset's m_fSizeCoeff. For
        // example, MOVING at 2.5 with a coefficient of 2 ends at 5. A type not listed leaves
        // enemyBase null, so null is returned after both instances have been taken.
        switch (enemyData.m_type)
        {
            case FF_EnemyType.MOVING:
                enemyBase = aiObject.AddComponent<FF_EnemyMoving>();
                enemyObject.transform.localScale = Vector3.one * 2.5f;
                break;
            case FF_EnemyType.STICKY:
                enemyBase = aiObject.AddComponent<FF_EnemySticky>();
                enemyObject.transform.localScale = Vector3.one * 2f;
                break;
			case FF_EnemyType.TELEPORTING:
                enemyBase = aiObject.AddComponent<FF_EnemyTeleporting>();
                enemyObject.transform.localScale = Vector3.one;
                break;
			case FF_EnemyType.BOMBER:
                enemyBase = aiObject.AddComponent<FF_EnemyBomber>();
                enemyObject.transform.localScale = Vector3.one;
                break;
			case FF_EnemyType.KAMIKAZE:
                enemyBase = aiObject.AddComponent<FF_EnemyKamikaze>();
				enemyObject.transform.localScale = Vector3.one * 0.5f;
                break;
            case FF_EnemyType.BOSS:
                enemyBase = aiObject.AddComponent<FF_EnemyBoss>();
				enemyObject.transform.localScale = Vector3.one * 4f;
                break;
            default:
                break;
        }

        if (enemyBase != null)
        {
            enemyBase.m_type = enemyData.m_type;
            enemyBase.m_v3StartPosition = v3EnemyPosition;
            enemyBase.m_qStartRotation = qEnemyRotation;
            enemyBase.m_visualTransform = enemyObject.transform;
            // Null when the visual has no direct child named "VisualRoot", such as the one
            // PatchPools adds in low-mesh mode.
            enemyBase.m_interpolateRoot = enemyBase.m_visualTransform.Find("VisualRoot");
            enemyBase.ApplyStartTransform();
            enemyBase.m_fGlobalPathIndex = fPathIndex;
            enemyBase.m_fLaneIndex = enemyData.m_fRoadPos;
            enemyBase.m_playerCar = playerCar;

            if (Application.isPlaying)
            {
                if (playerCar != null)
                {
                    enemyBase.m_playerFX = playerCar.GetComponent<lwCar_FX>();
                }
                // Sticky enemies ignore the data height; their Start sets the height to zero.
                if (enemyData.m_type != FF_EnemyType.STICKY)
                {
                    enemyBase.m_fHeightOnRoad = enemyData.m_fHeightPos;
                }
                enemyBase.SetInstance(aiObject, sName);

                // Boss presets are laid out in blocks of three per conflict. For example, conflict
                // 2 with difficulty 1 gives index 2*3+1 = 7.
                if (enemyData.m_type == FF_EnemyType.BOSS)
                {
                    GameContext ctx = GameSingleton.Instance.context;
                    int nConflict = ctx.selectedConflict;
                    // A negative selectedConflict means none is selected. The TrackGenerator's
                    // level is used instead, or 0 if no TrackGenerator is found.
                    if (nConflict < 0)
                    {
                        TrackGenerator trackGenerator = (TrackGenerator)UnityEngine.Object.FindObjectOfType(typeof(TrackGenerator));
                        if (trackGenerator != null)
                        {
                            nConflict = (int)trackGenerator.m_trackLevel;
                        }
                        else
                        {	
                            Debug.LogError("nNumTrack not defined !!!");
                            nConflict = 0;
                        }

                    }
                    int nDifficulty = (int) ctx.m_difficulty;
                    int nPresetIndex = nConflict * 3 + nDifficulty;
                    enemyBase.SetPreset(nPresetIndex);
                }
                else
                {
                    // Non-boss types use their enum value as the preset index.
                    enemyBase.SetPreset((int)enemyData.m_type);
                }
                
                enemyBase.m_visualTransform.localScale *= enemyBase.m_enemyPreset.m_fSizeCoeff;
                enemyBase.CreateAIBrain();
                // Steering starts enabled only when the game is already in the racing phase.
                enemyBase.EnableSteering(GameSingleton.Instance.gameState.phase == GameState.Phase.Racing);
            }
            else
            {
                // In the editor, the instance is renamed to "<sName>_<original name>" so placed
                // enemies are told apart.
                enemyObject.name = sName + "_" + enemyObject.name;
            }
        }

        return enemyBase;
    }
    #endregion
}
