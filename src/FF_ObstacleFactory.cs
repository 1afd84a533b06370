/*
 * Builds obstacle GameObjects and recycles their parts through a static array of object pools, one
 * per obstacle type index. InitPool has to run first, unless GameContext.NO_OBSTACLES is set;
 * PatchPools then swaps shaders on the pooled instances, and DestroyPool releases them.
 * CreateObstacles turns one FF_ObstacleData entry into obstacles along a traffic bubble's path
 * points. Each obstacle is built by the private CreateObstacle, which lays out instances across
 * the road, sets their physics and attaches an FF_ObstacleBase subclass. The public overloads wrap
 * a pooled boss mine or an existing GameObject, and FF_ObstacleBase uses GetPool to hand elements
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class FF_ObstacleFactory
{
    /// <summary>
    /// Indexed by (int)FF_ObstacleType; null before InitPool, when NO_OBSTACLES skips it, and after
    /// DestroyPool, in which case GetPool returns null.
    /// </summary>
    private static FF_ObjectPool[]	s_obstaclePoolArray	= null;
    
    /// <summary>
    /// nCountArray needs at least eight entries, entry i being the instance count for the type with
    /// index i. All pools share one new ObstaclePool GameObject as their folder; a second call
    /// makes another folder and replaces the array without destroying the earlier pools.
    /// </summary>
    public static void InitPool( int[] nCountArray )
    {
        if( GameContext.NO_OBSTACLES )
        {
            return;
        }
        
        AssetHolder	assetHolder = GameSingleton.Instance.assetHolder;

        GameObject folderObject = new GameObject( "ObstaclePool" );
        
        // Eight pools for type indices 0 to 7, with AssetHolder.GetObstacle(i) supplying each
        // prefab.
        int nCount = 8;
        s_obstaclePoolArray = new FF_ObjectPool[ nCount ];
        
        for( int i = 0 ; i < nCount ; i++ )
        {
            s_obstaclePoolArray[ i ] = new FF_ObjectPool();
            s_obstaclePoolArray[ i ].Init( assetHolder.GetObstacle( i ) , nCountArray[ i ] , folderObject.transform );
        }
    }

    /// <summary>
    /// Walks the pools InitPool built, so it must come after it. Shaders are looked up only for
    /// pools that have instances, and every instance gets the same chain of replacements.
    /// </summary>
    public static void PatchPools()
    {
        if( GameContext.NO_OBSTACLES )
        {
            return;
        }

        GameObject[] instances = null;

        int nLength = s_obstaclePoolArray.Length;
        for( int i = 0 ; i < nLength ; ++i )
        {
            FF_ObjectPool pool = s_obstaclePoolArray[ i ];

            instances = pool.CopyInstanceArray();

            if( instances != null && instances.Length > 0 )
            {
                Shader iphoneDiffuse    = Shader.Find( "iPhone/Diffuse" );
                Shader mobileDiffuse    = Shader.Find( "Mobile/Diffuse" );
                Shader specular         = Shader.Find( "Specular" );
                Shader bumpSpecular     = Shader.Find( "Bumped Specular" );
                Shader carPaint         = Shader.Find( "Car Paint Reflective Bumped" );
                Shader diffuse          = Shader.Find( "Diffuse" );
                Shader unlit            = Shader.Find( "Unlit/Texture" );

                foreach( GameObject instance in instances )
                {
                    // Order matters: the four source shaders are passed with iPhone/Diffuse as the
                    // target, and the non-Android calls then take iPhone/Diffuse and next
                    // Mobile/Diffuse as their inputs.
                    MaterialModifier.ReplaceMaterialShader( instance.transform , specular       , iphoneDiffuse );
                    MaterialModifier.ReplaceMaterialShader( instance.transform , bumpSpecular   , iphoneDiffuse );
                    MaterialModifier.ReplaceMaterialShader( instance.transform , carPaint       , iphoneDiffuse );
                    MaterialModifier.ReplaceMaterialShader( instance.transform , diffuse        , iphoneDiffuse );
                    if( !GameContext.ANDROID_VERSION )
                    {
                        MaterialModifier.OptimiseMaterialShader( instance.transform , iphoneDiffuse , mobileDiffuse , Color.white );
                        MaterialModifier.ReplaceMaterialShader( instance.transform , mobileDiffuse  , unlit );
                    }
                }
            }
            instances = null;
        }
    }
    
    /// <summary>
    /// Calls Destroy on every pool and drops the array, so a second call finds null and does
    /// nothing.
    /// </summary>
    public static void DestroyPool()
    {
        if( s_obstaclePoolArray != null )
        {
            foreach( FF_ObjectPool pool in s_obstaclePoolArray )
            {
                pool.Destroy();
            }
            
            s_obstaclePoolArray = null;
        }
    }
    
    public static FF_ObjectPool GetPool( FF_ObstacleType type )
    {
        // Boss mines share the MINE pool, so both types return the same pool object.
        if( type == FF_ObstacleType.BOSSMINE )
        {
            type = FF_ObstacleType.MINE;
        }

        int nIndex = (int)type;
        if( s_obstaclePoolArray != null && nIndex < s_obstaclePoolArray.Length )
        {
            return s_obstaclePoolArray[ nIndex ];
        }
        
        return null;
    }
    
    /// <summary>
    /// Only BOSSMINE builds anything; any other type leaves go null and returns null. The boss mine
    /// takes an instance from the MINE pool, on the Truck layer, with FF_BossMineObstacle attached,
    /// the component DestroyAndPoolObstacle removes before pooling.
    /// </summary>
    public static FF_ObstacleBase CreateObstacle( FF_ObstacleType obstacleType, Vector3 v3Position )
    {
        Dictionary< GameObject , bool >		elementsShot    = new Dictionary< GameObject , bool >();
        
        GameObject go = null;
        switch( obstacleType )
        {
            case FF_ObstacleType.BOSSMINE:
            {
                // The lowered position is also stored as m_v3StartPosition, so ApplyStartTransform
                // keeps the one-unit drop.
                v3Position += Vector3.down;
                go = s_obstaclePoolArray[ (int)FF_ObstacleType.MINE ].GetInstance();
                go.transform.localPosition = v3Position;
                go.layer = LayerMask.NameToLayer( "Truck" );
                elementsShot.Add( go , false );
            }
            break;
        }
        
        if( go != null )
        {
            go.name = "Obstacle_" + obstacleType;
        }

        FF_ObstacleBase returnObj = null;
        switch( obstacleType )
        {
            case FF_ObstacleType.BOSSMINE :
            {
                returnObj = go.AddComponent< FF_BossMineObstacle >();
            }
            break;
        }

        if( returnObj != null )
        {
            returnObj.m_type				= obstacleType;
            returnObj.m_v3StartPosition		= v3Position;
            returnObj.m_qStartRotation		= Quaternion.identity;
            returnObj.m_visualTransform		= go.transform;
            returnObj.m_bubbleRef			= null;

            // ApplyStartTransform writes world space, so the final pose is v3Position with
            // identity rotation whatever the instance's parent is.
            returnObj.ApplyStartTransform();
            returnObj.SetPreset( (int)obstacleType );

            returnObj.m_elementsShot		= elementsShot;
        }

        return returnObj;
    }

    /// <summary>
    /// Returns null and builds nothing when the cup presence flag for difficulty 0, 1 or 2 is
    /// false; difficulty 3 and above always builds. Repetitions count only when both count and
    /// distance are positive, so a count of 2 with distance 0 still makes one obstacle. Entries in
    /// the returned array are null where the private CreateObstacle fails.
    /// </summary>
    public static FF_ObstacleBase[] CreateObstacles( FF_ObstacleData data, int nDifficulty, TrafficBubble bubble, Transform parentTr )
    {
        FF_ObstacleBase[] createdObjects = null;
        
        if( nDifficulty >= 3 || (nDifficulty < 3 && data.m_bCupPresenceArray[ nDifficulty ]))
        {
            int pathPointCount 		= bubble.pathPoints.Count;
            bool bIsHighway			= (data.m_type == FF_ObstacleType.HIGHWAY_BB_FULL);
            bool bIsRailing			= (data.m_type == FF_ObstacleType.HIGHWAY_BB_SIDE);
            bool bIsHighwayObstacle	= bIsHighway || bIsRailing;

            int nObstacles			= 1;
            if( data.m_nRepetitionCount > 0 && data.m_fRepetitionDistance > 0.0f )
            {
                nObstacles += data.m_nRepetitionCount;
            }

            createdObjects = new FF_ObstacleBase[ nObstacles ];

            for( int i = 0 ; i < nObstacles ; ++i )
            {
                // for the repetitions!
                float fSegmentPos 	= data.m_fSegmentPos + i * data.m_fRepetitionDistance;
                // Each repetition moves m_fRepetitionLateralOffset more lanes across the road.
                float fRoadPos 		= data.m_fRoadPos + i * data.m_fRepetitionLateralOffset;

                // Example: m_fSegmentPos 0.25, distance 0.25, count 2 and 20 path points give
                // positions 0.25, 0.5 and 0.75, and indices 5, 10 and 15. A position of 1.0 gives
                // 20, clamped to 19, the last point.
                float fIndexFloat  = fSegmentPos * pathPointCount;
                int index   = Mathf.FloorToInt( fIndexFloat );
                index = Mathf.Clamp( index, 0, pathPointCount - 1 );

                PathPoint pathPoint = bubble.pathPoints[ index ];
                Vector3 v3ObstaclePosition = bubble.v3Position + pathPoint.v3Position;

                // Railings are offset by fWidth * 0.52 along v3Left and ignore fRoadPos;
                // HIGHWAY_BB_FULL gets no lateral offset and stays on the path point; every other
                // type moves fRoadPos lanes.
                if( bIsRailing )
                {
                    // railings are on the side of the road.
                    v3ObstaclePosition -= pathPoint.v3Left * (pathPoint.fWidth * 0.52f);
                }
                else if( !bIsHighwayObstacle )
                {
                    // obstacles are inside the road.
                    v3ObstaclePosition -= pathPoint.v3Left * (fRoadPos * GameContext.LANE_WIDTH );
                }

                // Forward follows the path tangent and up the path normal, so the folder's local X
                // axis runs across the road.
                Quaternion qObstacleRotation    = Quaternion.LookRotation( pathPoint.v3Tangent , pathPoint.v3Normal );

                // Repetitions that land on the same path index get the same name.
                string sName = "Obstacle_" + bubble.nGlobalBubbleIndex + "_" + index;
                createdObjects[ i ] = CreateObstacle( data, parentTr, v3ObstaclePosition, qObstacleRotation, sName, pathPoint.fWidth );
            }
        }

        return createdObjects;
    }

    /// <summary>
    /// While playing, the prefab and every instance come from the type's pool, and a missing pool
    /// returns null. Outside play mode, the prefab comes from AssetHolder and instances from
    /// GameContext.Instantiate. The prefab must carry a BoxCollider, whose size.x is the width used
    /// to lay instances side by side along the folder's local X axis.
    /// </summary>
    private static FF_ObstacleBase CreateObstacle( FF_ObstacleData obstacleData, Transform parentTr, Vector3 v3ObstaclePosition, Quaternion qObstacleRotation, string sName, float fRoadWidth )
    {
        bool bIsHighway			= obstacleData.m_type == FF_ObstacleType.HIGHWAY_BB_FULL;
        bool bIsRailing			= obstacleData.m_type == FF_ObstacleType.HIGHWAY_BB_SIDE;
        bool bIsHighwayObstacle = bIsHighway || bIsRailing;
        Dictionary< GameObject , bool > elementsShot = new Dictionary< GameObject , bool >();

        GameObject prefab = null;

        FF_ObjectPool pool = GetPool( obstacleData.m_type );

        if( Application.isPlaying )
        {
            if( pool == null )
            {
                return null;
            }
            
            prefab = pool.GetPrefab();
        }
        else
        {
            prefab = AssetHolder.get().GetObstacle( ( int )obstacleData.m_type );
        }

        if( prefab == null )
        {
            return null;
        }

        FF_ObstacleBase obstacleClass = null;

        GameObject folderObj = new GameObject( sName );
        if( folderObj != null )
        {
            float fObstacleWidth = obstacleData.m_fWidthInLane * GameContext.LANE_WIDTH;

            int nInstanceCount = obstacleData.m_nInstanceCount;
            if( bIsHighwayObstacle )
            {
                // Highway pieces are a single instance at the folder origin, since fStartPosX also
                // stays 0 for them.
                nInstanceCount = 1;
            }

            float fInstanceWidth = prefab.GetComponent<BoxCollider>().size.x;
            // A count of 0 or less asks for as many whole instances as fit: a width of 10 with
            // 3-unit instances gives floor(3.33) = 3. If none fits, the next check raises the
            // count to 1.
            if( nInstanceCount <= 0 ) // auto
            {
                nInstanceCount = Mathf.FloorToInt( fObstacleWidth / fInstanceWidth );
            }

            // minimum instance count
            if( nInstanceCount <= 0 )
            {
                nInstanceCount = 1;
            }

            // space to fill
            float fRemainingWidth = fObstacleWidth - (nInstanceCount * fInstanceWidth);
            // The leftover width is split into count + 1 equal gaps. Example: width 10, instance
            // width 2 and count 3 give remaining 4, gap 1, spacing 3 and a total span of 8. Wider
            // instances make the gap negative and they overlap: width 2, instance 2 and count 3
            // give gap -1 and spacing 1.
            float fSpaceBetweenInstances = fRemainingWidth / (nInstanceCount + 1);
            float fTotalObstacleWidth = nInstanceCount * (fInstanceWidth + fSpaceBetweenInstances) - fSpaceBetweenInstances;

            // align
            float fStartPosX = 0.0f;
            if( !bIsHighwayObstacle )
            {
                switch( obstacleData.m_align )
                {
                    case FF_ObstacleAlign.CENTER:
                    {
                        // fStartPosX is the centre of the first instance. With the numbers above,
                        // 1 + (2 - 10) * 0.5 = -3 gives centres at -3, 0 and 3, leaving a gap of 1
                        // at each end of the span from -5 to 5.
                        fStartPosX = fSpaceBetweenInstances + (fInstanceWidth - fObstacleWidth) * 0.5f;
                    }
                    break;

                    case FF_ObstacleAlign.LEFT:
                    {
                        // Puts the first instance's edge at 0: centres 1, 4 and 7 in the example,
                        // reaching 8.
                        fStartPosX = fInstanceWidth * 0.5f;
                    }
                    break;
                    case FF_ObstacleAlign.RIGHT:
                    {
                        // Puts the last instance's edge at 0: 1 - 8 = -7, so centres -7, -4 and
                        // -1.
                        fStartPosX = fInstanceWidth * 0.5f - fTotalObstacleWidth;
                    }
                    break;
                }
            }

            float fOffsetX = fInstanceWidth + fSpaceBetweenInstances;
            for( int i = 0 ; i < nInstanceCount ; ++i )
            {
                GameObject go = null;

                if( Application.isPlaying )
                {
                    go = pool.GetInstance();
                }
                else
                {
                    go = GameContext.Instantiate( prefab );
                }

                if( go != null )
                {
                    go.transform.parent = folderObj.transform;

                    go.transform.localPosition = new Vector3( fStartPosX + i * fOffsetX , 0.0f , 0.0f );
                    go.layer = LayerMask.NameToLayer("Decor");

                    // Rotation
                    float fCurrentAngle = 0.0f;
                    if( obstacleData.m_fAngleArray != null )
                    {
                        int nAngleCount = obstacleData.m_fAngleArray.Length;
                        if( nAngleCount > 0 )
                        {
                            // Angles are reused cyclically: with three angles, instance 4 takes
                            // m_fAngleArray[1]. Without angles, every instance gets 0.
                            fCurrentAngle = obstacleData.m_fAngleArray[ (i % nAngleCount) ];
                        }
                    }

                    if( bIsHighwayObstacle )
                    {
                        // Highway pieces turn 180 degrees about Y, and only railings also take the
                        // array angle, about Z.
                        go.transform.localRotation = Quaternion.Euler( 0.0f , 180.0f , (bIsHighway? 0.0f : fCurrentAngle) );
                    }
                    else
                    {
                        go.transform.localRotation = Quaternion.Euler( 0.0f , fCurrentAngle , 0.0f );
                    }

                    // ADJUST THE SCALES OF EACH OBSTACLE ACCORDING TO THIS BUBBLE
                    if( bIsHighwayObstacle )
                    {
                        // The full barrier scales with the road, so a 24-unit road gives 24 / 16 =
                        // 1.5 on X and Y; railings use a fixed 2, and Z stays 1.
                        float fObstacleScale = bIsHighway? (fRoadWidth / 16.0f) : (2.0f);
                        go.transform.localScale = new Vector3( fObstacleScale , fObstacleScale , 1.0f );
                    }

                    // Highway pieces and mines become trigger volumes with no Rigidbody. On
                    // mobile, the 1.3 factor applies on top of the scale above, so a railing ends
                    // at 2.6 on X and Y and 1.3 on Z.
                    if( bIsHighwayObstacle || obstacleData.m_type == FF_ObstacleType.MINE || obstacleData.m_type == FF_ObstacleType.BOSSMINE )
                    {
                        BoxCollider collider = go.GetComponent< BoxCollider >();
                        if( collider != null )
                        {
                            collider.isTrigger = true;
                        }

                        if( GameContext.MOBILE_VERSION )
                        {
                            // Make the mines bigger -> easier to hit
                            go.transform.localScale = go.transform.localScale * 1.3f;
                        }
                    }
                    else
                    {
                        // Every other type gets a Rigidbody with a mass set by type; barrels are
                        // kinematic with gravity off, and types without a case get 100.
                        Rigidbody rigidBody = go.AddComponent< Rigidbody >();

                        switch( obstacleData.m_type )
                        {
                            case FF_ObstacleType.BARRIER:
                            {
                                rigidBody.mass = 200.0f;
                            }
                            break;

                            case FF_ObstacleType.CAR:
                            {
                                rigidBody.mass = 2000.0f;
                            }
                            break;

                            case FF_ObstacleType.TANKTRUCK:
                            {
                                rigidBody.mass = 5000.0f;
                            }
                            break;

                            case FF_ObstacleType.CONTAINER:
                            {
                                rigidBody.mass = 8000.0f;
                            }
                            break;

                            case FF_ObstacleType.BARRELS:
                            {
                                // no gravity
                                rigidBody.useGravity = false;
                                rigidBody.isKinematic = true;
                            }
                            break;

                            default:
                            {
                                rigidBody.mass = 100.0f;
                            }
                            break;
                        }
                    }

                    // Every placed instance starts unshot, so ShootElement returns false on its
                    // first hit.
                    elementsShot.Add( go , false );
                }

            }

            folderObj.name = sName;
            // Parenting before ApplyStartTransform does not move the obstacle, since that method
            // writes world position and rotation.
            folderObj.transform.parent = parentTr;

            // Types without a case here, BOSSMINE among them, leave obstacleClass null, so null is
            // returned.
            switch( obstacleData.m_type )
            {
                case FF_ObstacleType.BARRIER :
                {
                    obstacleClass = folderObj.AddComponent<FF_SpreadObstacle>();
                }
                break;

                case FF_ObstacleType.MINE :
                {
                    obstacleClass = folderObj.AddComponent<FF_ExplosiveObstacle>();
                }
                break;

                case FF_ObstacleType.BARRELS :
                {
                    obstacleClass = folderObj.AddComponent<FF_ExplosiveObstacle>();
                }
                break;

                case FF_ObstacleType.CAR :
                {
                    obstacleClass = folderObj.AddComponent<FF_SpreadObstacle>();
                }
                break;

                case FF_ObstacleType.TANKTRUCK :
                {
                    obstacleClass = folderObj.AddComponent<FF_ExplosiveObstacle>();
                }
                break;

                case FF_ObstacleType.CONTAINER :
                {
                    obstacleClass = folderObj.AddComponent<FF_SpreadObstacle>();
                }
                break;

                case FF_ObstacleType.HIGHWAY_BB_FULL :
                {
                    obstacleClass = folderObj.AddComponent<FF_ExplosiveObstacle>();
                }
                break;

                case FF_ObstacleType.HIGHWAY_BB_SIDE :
                {
                    obstacleClass = folderObj.AddComponent<FF_ExplosiveObstacle>();
                }
                break;
            }

            if( obstacleClass != null )
            {
                obstacleClass.m_type				= obstacleData.m_type;
                obstacleClass.m_v3StartPosition		= v3ObstaclePosition;
                obstacleClass.m_qStartRotation		= qObstacleRotation;
                obstacleClass.m_visualTransform		= folderObj.transform;

                obstacleClass.ApplyStartTransform();
                obstacleClass.SetPreset( (int)obstacleData.m_type );

                obstacleClass.m_elementsShot		= elementsShot;
            }
        }

        return obstacleClass;
    }

    /// <summary>
    /// Turns an existing GameObject into an obstacle in place. The object is both the single
    /// element and the visual transform, and its current world pose becomes the start pose, so
    /// ApplyStartTransform changes it only by the lift given to explosive types. Because
    /// m_visualTransform is this object, DestroyNow destroys the object itself.
    /// </summary>
    public static FF_ObstacleBase CreateObstacle( FF_ObstacleType obstacleType, GameObject go )
    {
        bool bIsHighway			= obstacleType == FF_ObstacleType.HIGHWAY_BB_FULL;
        bool bIsRailing			= obstacleType == FF_ObstacleType.HIGHWAY_BB_SIDE;
        bool bIsHighwayObstacle = bIsHighway || bIsRailing;

        Dictionary< GameObject , bool > elementsShot = new Dictionary< GameObject , bool >();

        go.layer = LayerMask.NameToLayer( "Decor" );
        // MINE gets no physics changes; highway pieces become static triggers through the
        // go.collider property, and every other type gets a Rigidbody.
        if( obstacleType != FF_ObstacleType.MINE )
        {
            Rigidbody rigidBody = null;
            if( bIsHighwayObstacle )
            {
                go.isStatic = true;
                go.collider.isTrigger = true;
            }
            else
            {
                rigidBody = go.AddComponent< Rigidbody >();
            }

            // Highway types have no case here, so the null rigidBody is never touched. Unlike the
            // pooled path, barrels lose gravity but are not made kinematic, and types without a
            // case keep the Rigidbody's default mass.
            switch( obstacleType )
            {
                case FF_ObstacleType.BARRIER :
                {
                    rigidBody.mass = 200.0f;
                }
                break;

                case FF_ObstacleType.CAR :
                {
                    rigidBody.mass = 2000.0f;
                }
                break;

                case FF_ObstacleType.TANKTRUCK :
                {
                    rigidBody.mass = 5000.0f;
                }
                break;

                case FF_ObstacleType.CONTAINER :
                {
                    rigidBody.mass = 8000.0f;
                }
                break;

                case FF_ObstacleType.BARRELS :
                {
                    // no gravity
                    rigidBody.useGravity = false;
                }
                break;
            }
        }

        elementsShot.Add( go , false );

        FF_ObstacleBase obstacleClass = null;
        switch( obstacleType )
        {
            case FF_ObstacleType.BARRIER :
            {
                obstacleClass = go.AddComponent<FF_SpreadObstacle>();
            }
            break;

            case FF_ObstacleType.MINE :
            {
                obstacleClass = go.AddComponent<FF_ExplosiveObstacle>();
            }
            break;

            case FF_ObstacleType.BARRELS :
            {
                obstacleClass = go.AddComponent<FF_ExplosiveObstacle>();
            }
            break;

            case FF_ObstacleType.CAR :
            {
                obstacleClass = go.AddComponent<FF_SpreadObstacle>();
            }
            break;

            case FF_ObstacleType.TANKTRUCK :
            {
                obstacleClass = go.AddComponent<FF_ExplosiveObstacle>();
            }
            break;

            case FF_ObstacleType.CONTAINER :
            {
                obstacleClass = go.AddComponent<FF_SpreadObstacle>();
            }
            break;

            case FF_ObstacleType.HIGHWAY_BB_FULL :
            {
                obstacleClass = go.AddComponent<FF_ExplosiveObstacle>();
            }
            break;

            case FF_ObstacleType.HIGHWAY_BB_SIDE :
            {
                obstacleClass = go.AddComponent<FF_ExplosiveObstacle>();
            }
            break;
        }

        if( obstacleClass != null )
        {
            obstacleClass.m_type					= obstacleType;
            obstacleClass.m_v3StartPosition			= go.transform.position;
            obstacleClass.m_qStartRotation			= go.transform.rotation;
            obstacleClass.m_visualTransform			= go.transform;

            obstacleClass.ApplyStartTransform();
            obstacleClass.SetPreset( (int)obstacleType );

            obstacleClass.m_elementsShot			= elementsShot;
        }

        return obstacleClass;
    }
}
