/*
 * Keeps a short, moving window of road and wall mesh colliders under the player on an endless
 * path, and tracks where the player sits on that path. Three RoadPieces (behind, current, ahead)
 * hold precomputed collider vertices for a span of control points. Three road colliders, plus
 * optional wall colliders, each cover colliderShredCount shreds, and are re-meshed from those
 * pieces as the player crosses them. Init must run first; it builds the pieces and colliders.
 * After that, collider enter and exit events call GoForward or step back, turning the cyclic
 * arrays and recomputing only the slot that changed. FixedUpdate binary-searches the path points
 * to derive the player's road frame and reports a path index to the NeverEndingPath adapter.
 */
using UnityEngine;

[AddComponentMenu ("Crazy Cars/Road/Dynamic Road")]
public class DynamicRoad : MonoBehaviour
{
    /// <summary>
    /// Written by FixedUpdate: the player's signed offset along the road's right direction from the
    /// segment's first path point. m_fLimitLateralRoad is the road width interpolated along the
    /// segment, and m_fHeighOnRoad is the distance above the interpolated road point along the
    /// interpolated normal.
    /// </summary>
    public float m_fLateralRoadPos;
    public float m_fLimitLateralRoad;
    public float m_fHeighOnRoad;
    public Transform playerTransform;

    /// <summary>
    /// Number of strips across the road; each shred row therefore has stripWidthCount + 1 vertices,
    /// and each strip gets its own submesh.
    /// </summary>
    public int stripWidthCount = 6;
    /// <summary>
    /// Number of shreds (path point intervals) covered by one collider, so a collider spans
    /// colliderShredCount + 1 path point rows.
    /// </summary>
    public int colliderShredCount = 4;

    /// <summary>
    /// Three road colliders used as behind, current and ahead slots; the ring is turned with
    /// MoveNext or MovePrevious rather than rebuilding all three.
    /// </summary>
    CyclicArray<RoadCollider> m_roadColliders;
    /// <summary>
    /// Vertices copied into each road collider mesh, set in Init as (colliderShredCount + 1) *
    /// (stripWidthCount + 1).
    /// </summary>
    int m_nRoadColliderVertexCount;
    /// <summary>
    /// One triangle index array per strip, computed once in Init and reused for every road collider
    /// mesh, since the vertex layout never changes.
    /// </summary>
    int[][] m_roadTriangles;

    /// <summary>
    /// Same three-slot ring for wall colliders; left unset when GameContext.USE_NO_WALL_COLLIDERS
    /// is on, and every wall path checks that flag first.
    /// </summary>
    CyclicArray<WallCollider> m_wallColliders;
    int m_nWallColliderVertexCount;
    int[][] m_wallTriangles;

    /// <summary>
    /// Shred index within the current road piece where the current collider starts. Init rounds it
    /// down to a multiple of colliderShredCount, and every move adds or removes colliderShredCount
    /// or resets to 0 or m_nShredPerPieceCount - colliderShredCount, so it stays a multiple of
    /// colliderShredCount below m_nShredPerPieceCount.
    /// </summary>
    int m_nCurrentColliderShredIndex;
    /// <summary>
    /// Three road pieces (previous, current, next) that own the path points and precomputed vertex
    /// data the colliders are cut from.
    /// </summary>
    CyclicArray<RoadPiece> m_roadPieces;

    /// <summary>
    /// Created in Awake and refreshed each FixedUpdate with the world position and frame of the
    /// path point just behind the player.
    /// </summary>
    public PathPoint PlayerPathPoint { get; private set; }

    /// <summary>
    /// Road frame at the player, interpolated between the two path points around it in FixedUpdate;
    /// only the position has the piece offset added to reach world space.
    /// </summary>
    public Vector3 currentWorldRoadDirection = Vector3.forward;
    public Vector3 m_v3CurrentWorldPosition = Vector3.zero;
    public Vector3 m_v3CurrentWorldRoadNormal = Vector3.up;
    public Vector3 m_v3CurrentWorldRoadRightDir = Vector3.right;

    /// <summary>
    /// Same frame, but read from the piece one step further along at the same path point index,
    /// giving a look-ahead direction.
    /// </summary>
    public Vector3 m_v3ForwardRoadDirection = Vector3.forward;
    public Vector3 m_v3ForwardRoadNormal = Vector3.up;
    public Vector3 m_v3ForwardRoadRightDir = Vector3.right;
    
    /// <summary>
    /// Defaults only; Init recomputes all four from the path's subdivision level and
    /// colliderShredCount.
    /// </summary>
    private int m_nShredBetweenControlPointCount = 8;
    private int m_nShredPerPieceCount = 8;
    private int m_nColliderPerPieceCount = 2;
    private int m_nControlPointPerPieceCount = 2;

    /// <summary>
    /// Slot 0 of the ring, the piece or collider behind the player; slot 1 is the current one and
    /// slot 2 the one ahead, so after the ring turns these names refer to different objects.
    /// </summary>
    RoadCollider m_firstRoadCollider
    {
        get { return m_roadColliders[0]; }
        set { m_roadColliders[0] = value; }
    }

    RoadCollider m_currentRoadCollider
    {
        get { return m_roadColliders[1]; }
        set { m_roadColliders[1] = value; }
    }

    RoadCollider m_lastRoadCollider
    {
        get { return m_roadColliders[2]; }
        set { m_roadColliders[2] = value; }
    }

    WallCollider m_firstWallCollider
    {
        get { return m_wallColliders[0]; }
        set { m_wallColliders[0] = value; }
    }

    WallCollider m_currentWallCollider
    {
        get { return m_wallColliders[1]; }
        set { m_wallColliders[1] = value; }
    }

    WallCollider m_lastWallCollider
    {
        get { return m_wallColliders[2]; }
        set { m_wallColliders[2] = value; }
    }

    RoadPiece m_firstRoadPiece
    {
        get { return m_roadPieces[0]; }
        set { m_roadPieces[0] = value; }
    }

    RoadPiece m_currentRoadPiece
    {
        get { return m_roadPieces[1]; }
        set { m_roadPieces[1] = value; }
    }

    RoadPiece m_lastRoadPiece
    {
        get { return m_roadPieces[2]; }
        set { m_roadPieces[2] = value; }
    }

    /// <summary>
    /// Control point index at which the current road piece starts; Init rounds it down to a
    /// multiple of m_nControlPointPerPieceCount - 1, and each piece move steps it by that amount.
    /// </summary>
    int m_nCurrentControlPointIndex;

    public void GetValidSpawn(out Vector3 pos, out Quaternion rot)
    {
        // Path points are indexed one higher than shreds, so adding colliderShredCount / 2 + 1
        // lands mid-collider; with colliderShredCount 4 and shred index 0 the spawn uses path
        // point 3, the middle of rows 1 to 5.
        int nPathIndexOffset = (colliderShredCount / 2 + 1);
        GetValidSpawnOnRoadPiece(m_currentRoadPiece, out pos, out rot, nPathIndexOffset);
    }

    public void GetValidSpawnAtForward(out Vector3 pos, out Quaternion rot)
    {
        // Advances the whole window by one collider first, so the spawn point is taken from the
        // shifted current piece.
        GoForward();
        GetValidSpawnOnRoadPiece(m_currentRoadPiece, out pos, out rot, 0);
    }

    private void GetValidSpawnOnRoadPiece(RoadPiece roadPiece, out Vector3 pos, out Quaternion rot, int nPathIndexOffset)
    {
        // With offset 0 this is one path point before the current collider's first row; right
        // after a piece change the shred index is 0, so the index 0 is logged and clamped to 1.
        int nPathIndex = m_nCurrentColliderShredIndex + nPathIndexOffset;
        // The valid range excludes the first and last path point of the piece; an index outside it
        // is logged and clamped into [1, Count - 2] instead of failing.
        if (nPathIndex < 1 || nPathIndex >= roadPiece.pathPoints.Count - 1)
        {
            Debug.LogError("GetValidSpawnOnRoadPiece nPathIndex " + nPathIndex + "/" + roadPiece.pathPoints.Count);
            nPathIndex = Mathf.Clamp(nPathIndex, 1, roadPiece.pathPoints.Count - 2);
        }

        var pathPoint = roadPiece.pathPoints[nPathIndex];
        if (pathPoint != null)
        {
            // Path point positions are relative to the piece, so the piece position is added to
            // get world space.
            pos = pathPoint.v3Position + roadPiece.position;
            rot = Quaternion.LookRotation(pathPoint.v3Tangent, pathPoint.v3Normal);
        }
        else
        {
            // use MiddleTrigger position instead
            var firstPointTransform = m_lastRoadCollider.trigger.boxTrigger.transform;
            // Fallback when the path point is null: midpoint of the ahead and current colliders'
            // trigger boxes.
            var secondPointTransform = m_currentRoadCollider.trigger.boxTrigger.transform;

            var firstPoint = firstPointTransform.position;
            var secondPoint = secondPointTransform.position;

            pos = (firstPoint + secondPoint) / 2f;
            // Faces from the current collider's trigger toward the ahead collider's trigger, with
            // world up as the up vector.
            rot = Quaternion.LookRotation(firstPoint - secondPoint, Vector3.up);
        }
    }
    
    void Awake()
    {
        // Do this in Awake or the garage might not have received his instance yet
        PlayerPathPoint = new PathPoint();
    }

    void Start()
    {
    }

    public void Init()
    {
        NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
        // Without a path adapter nothing can be built, so the component removes itself and skips
        // all setup.
        if ( !pathAdapter )
        {
            Destroy( this );
            return;
        }
        
        AssetHolder assetHolder = AssetHolder.@get();

        GameObject goParent = new GameObject( "Colliders" );
        goParent.transform.parent = this.transform;

        GameObject goRoadCollider_0 = new GameObject( "RoadCollider_0" );
        GameObject goRoadCollider_1 = new GameObject( "RoadCollider_1" );
        GameObject goRoadCollider_2 = new GameObject( "RoadCollider_2" );

        Transform trans = goParent.transform;
        goRoadCollider_0.transform.parent = trans;
        goRoadCollider_1.transform.parent = trans;
        goRoadCollider_2.transform.parent = trans;

        int nRoadLayer = LayerMask.NameToLayer( "Road" );
        goRoadCollider_0.layer = nRoadLayer;
        goRoadCollider_1.layer = nRoadLayer;
        goRoadCollider_2.layer = nRoadLayer;

        // Three slots; the first, current and last accessors assume exactly this size.
        m_roadColliders = (CyclicArray<RoadCollider>)new RoadCollider[3];
        m_firstRoadCollider = goRoadCollider_0.AddComponent<RoadCollider>();
        m_currentRoadCollider = goRoadCollider_1.AddComponent<RoadCollider>();
        m_lastRoadCollider = goRoadCollider_2.AddComponent<RoadCollider>();

        // Every collider subscribes to both events because each one rotates through all three
        // slots; the handlers compare against the slot fields to filter events.
        m_firstRoadCollider.CollisionEnterEvent += RoadColliderEntered;
        m_firstRoadCollider.CollisionExitEvent += RoadColliderExited;
        m_currentRoadCollider.CollisionEnterEvent += RoadColliderEntered;
        m_currentRoadCollider.CollisionExitEvent += RoadColliderExited;
        m_lastRoadCollider.CollisionEnterEvent += RoadColliderEntered;
        m_lastRoadCollider.CollisionExitEvent += RoadColliderExited;

        // Wall colliders share the Colliders parent but use the Walls layer and a wall physics
        // material.
        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            m_wallColliders = (CyclicArray<WallCollider>)new WallCollider[3];

            GameObject goWallCollider_0 = new GameObject("WallCollider_0");
            GameObject goWallCollider_1 = new GameObject("WallCollider_1");
            GameObject goWallCollider_2 = new GameObject("WallCollider_2");

            goWallCollider_0.transform.parent = trans;
            goWallCollider_1.transform.parent = trans;
            goWallCollider_2.transform.parent = trans;

            int nWallLayer = LayerMask.NameToLayer("Walls");
            goWallCollider_0.layer = nWallLayer;
            goWallCollider_1.layer = nWallLayer;
            goWallCollider_2.layer = nWallLayer;

            m_firstWallCollider = goWallCollider_0.AddComponent<WallCollider>();
            m_currentWallCollider = goWallCollider_1.AddComponent<WallCollider>();
            m_lastWallCollider = goWallCollider_2.AddComponent<WallCollider>();

            m_firstWallCollider.collider.material = assetHolder.GetWallMaterial();
            m_currentWallCollider.collider.material = assetHolder.GetWallMaterial();
            m_lastWallCollider.collider.material = assetHolder.GetWallMaterial();
        }

        // Example: subdivision level 3 gives 8 shreds between control points; with
        // colliderShredCount 4 the GCD is 4, so a piece holds 2 colliders, 2 control points and 8
        // shreds.
        m_nShredBetweenControlPointCount = (int)Mathf.Pow(2, pathAdapter.CollisionSubdivisionLevel);
        int nGcd = MathUtils.GCD(colliderShredCount, m_nShredBetweenControlPointCount);

        // A piece spans the least common multiple of colliderShredCount and the shreds per control
        // point span, so it holds a whole number of colliders and of control point spans. With 6
        // shreds per collider and 4 per span: GCD 2, 2 colliders, 4 control points, 12 shreds.
        m_nColliderPerPieceCount = m_nShredBetweenControlPointCount / nGcd;
        m_nControlPointPerPieceCount = colliderShredCount / nGcd + 1;
        m_nShredPerPieceCount = colliderShredCount * m_nColliderPerPieceCount;

        // Example: colliderShredCount 4 and stripWidthCount 6 give 5 * 7 = 35 road vertices, and 5
        // * 4 = 20 wall vertices with four per row.
        m_nRoadColliderVertexCount = (colliderShredCount + 1) * (stripWidthCount + 1);
        m_nWallColliderVertexCount = (colliderShredCount + 1) * 4;
        // This reduces to colliderShredCount + 1, the number of path point rows along one
        // collider.
        int nVertexBySegmentCount = m_nRoadColliderVertexCount / (stripWidthCount + 1);

        // Triangles for each strip are built separately so they can be set as separate submeshes.
        m_roadTriangles = new int[stripWidthCount][];
        for ( int nStripWidth = 0; nStripWidth < stripWidthCount; nStripWidth++ )
        {
            TrackUtils.ComputeRoadColliderTriangles( ref m_roadTriangles[nStripWidth], nVertexBySegmentCount, nStripWidth, stripWidthCount );
        }

        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            // Submesh 0 and 1 are the two walls; a third array is only allocated when the ceiling
            // collider is enabled.
            m_wallTriangles = GameContext.USE_CEILING_COLLIDER ? new int[3][] : new int[2][];
            TrackUtils.ComputeWallColliderTriangles( ref m_wallTriangles[0], nVertexBySegmentCount, true );
            TrackUtils.ComputeWallColliderTriangles( ref m_wallTriangles[1], nVertexBySegmentCount, false );
            if ( GameContext.USE_CEILING_COLLIDER )
            {
                TrackUtils.ComputeCeilingColliderTriangles( ref m_wallTriangles[2], nVertexBySegmentCount );
            }
        }
        
        m_roadPieces = (CyclicArray<RoadPiece>)new RoadPiece[3];
        m_firstRoadPiece = new RoadPiece();
        m_currentRoadPiece = new RoadPiece();
        m_lastRoadPiece = new RoadPiece();

        int nControlPointIndexByPieceCount = m_nControlPointPerPieceCount - 1;
        // Rounds the start control point down to a piece boundary: with 4 control points per piece
        // (step 3), start 7 becomes 6.
        m_nCurrentControlPointIndex = pathAdapter.startControlPointIndex / nControlPointIndexByPieceCount * nControlPointIndexByPieceCount;

        int nShredByPieceCount = colliderShredCount;
        // Continuing the example: 7 - 6 = 1 span into the piece, times 4 shreds per span gives
        // shred 4, then rounded down to a collider boundary; with colliderShredCount 6 that is 0.
        int nShredBetweenControlPointStartIndex = pathAdapter.startControlPointIndex - m_nCurrentControlPointIndex;
        int nColliderShredStartIndex = nShredBetweenControlPointStartIndex * m_nShredBetweenControlPointCount;     // first pt index - last control point index
        m_nCurrentColliderShredIndex = nColliderShredStartIndex / nShredByPieceCount * nShredByPieceCount;
        
        // Builds the previous, current and next pieces one piece step apart around the current
        // control point.
        int nNextControlPointIndex = ComputeControlPointIndex( PathDirection.Backwards, 1 );
        ComputeRoadPiece( m_firstRoadPiece, nNextControlPointIndex );

        nNextControlPointIndex = ComputeControlPointIndex( PathDirection.None, 1 );
        ComputeRoadPiece( m_currentRoadPiece, nNextControlPointIndex );
        
        nNextControlPointIndex = ComputeControlPointIndex( PathDirection.Forwards, 1 );
        ComputeRoadPiece( m_lastRoadPiece, nNextControlPointIndex );
        
        // Note: We are backward so we need the last ColliderShred of previous rp
        int nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Backwards, 1 );
        // A negative index means the collider behind starts in the previous piece, so it is cut
        // from that piece's last collider position.
        if ( nColliderShredIndex < 0 )
        {
            nColliderShredIndex = m_nShredPerPieceCount - colliderShredCount;

            ComputeRoadCollider( m_firstRoadCollider, m_firstRoadPiece, nColliderShredIndex );
            
            if ( !GameContext.USE_NO_WALL_COLLIDERS )
            {
                ComputeWallCollider(m_firstWallCollider, m_firstRoadPiece, nColliderShredIndex);
            }
        }
        else
        {
            ComputeRoadCollider( m_firstRoadCollider, m_currentRoadPiece, nColliderShredIndex );
            
            if ( !GameContext.USE_NO_WALL_COLLIDERS )
            {
                ComputeWallCollider( m_firstWallCollider, m_currentRoadPiece, nColliderShredIndex );
            }
        }

        // The current collider starts at the current shred index of the current piece.
        nColliderShredIndex = ComputeColliderShredIndex( PathDirection.None, 1 );
        
        ComputeRoadCollider( m_currentRoadCollider, m_currentRoadPiece, nColliderShredIndex );
        
        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            ComputeWallCollider( m_currentWallCollider, m_currentRoadPiece, nColliderShredIndex );
        }

        // The ahead collider is one collider forward, cut from the current piece.
        nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Forwards, 1 );
        
        ComputeRoadCollider( m_lastRoadCollider, m_currentRoadPiece, nColliderShredIndex );
        
        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            ComputeWallCollider( m_lastWallCollider, m_currentRoadPiece, nColliderShredIndex );
        }

        // Gives the path adapter the starting control point with no direction of travel.
        UpdatePathAdapter( PathDirection.None );
    }

    void OnDestroy()
    {
        playerTransform = null;
        
        // Drops references to the rings so the colliders, meshes and pieces are no longer held by
        // this component.
        m_roadColliders = new CyclicArray<RoadCollider>(null, 0);
        
        // Releases each wall collider's mesh reference before the ring itself is cleared.
        foreach( WallCollider wc in m_wallColliders )
        {
            wc.m_wallColliderMesh = null;
        }
        m_wallColliders = new CyclicArray<WallCollider>(null, 0);

        m_roadPieces = new CyclicArray<RoadPiece>(null, 0);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // The ring has no array until Init runs, so gizmos are skipped in that case.
        if ( m_roadPieces.Array != null )
        {
            Color gizmoColor;
            float fAlpha = 0.25f;

            if ( m_firstRoadPiece != null )
            {
                gizmoColor = Color.red;
                gizmoColor.a = fAlpha;
                Gizmos.color = gizmoColor;
                // debugPosition is path point 1 of the piece, drawn as translucent red, green and
                // blue spheres for previous, current and next.
                Gizmos.DrawSphere( m_firstRoadPiece.debugPosition, 3 );
            }

            if ( m_currentRoadPiece != null )
            {
                gizmoColor = Color.green;
                gizmoColor.a = fAlpha;
                Gizmos.color = gizmoColor;
                Gizmos.DrawSphere( m_currentRoadPiece.debugPosition, 3 );
            }

            if ( m_lastRoadPiece != null )
            {
                gizmoColor = Color.blue;
                gizmoColor.a = fAlpha;
                Gizmos.color = gizmoColor;
                Gizmos.DrawSphere( m_lastRoadPiece.debugPosition, 3 );
            }
        }
    }

    void FixedUpdate()
    {
        // Nothing is tracked until a player transform is assigned.
        if (playerTransform != null)
        {
            // Start of the collider behind; when negative it lies in the previous piece, so part
            // of the search reads from that piece.
            int nIndex = ComputeColliderShredIndex( PathDirection.Backwards, 1 );
            bool bPreviousRoadPiece = nIndex < 0;
            Vector3 v3_localPlayerPos = playerTransform.position - m_currentRoadPiece.position;
            
            // Fonction dicotomique
            int lower = 0;
            // Search runs over i in 1 to 2 * colliderShredCount, the path point rows of the behind
            // and current colliders; the loop stops when lower and upper are adjacent or after 30
            // rounds.
            int upper = colliderShredCount * 2 + 1;

            int i = 0;
            PathPoint pt = null;

            int l = 0;
            // Si l > 30 c'est que y a un soucis ca peut arriver si la voiture va trop loin 
            // pendant que le calcul se fait au update d'après
            for (;upper - lower > 1 && l < 30; ++l)
            {
                // Midpoint of the bracket; the player is known to be past row lower and before row
                // upper.
                i = (upper + lower) / 2;

                if (bPreviousRoadPiece && i < colliderShredCount)
                {
                    // In the previous piece its behind collider starts at m_nShredPerPieceCount -
                    // colliderShredCount, plus one for the path point offset.
                    pt = m_firstRoadPiece.pathPoints[m_nShredPerPieceCount - colliderShredCount + 1 + i];
                    v3_localPlayerPos = playerTransform.position - m_firstRoadPiece.position;
                }
                else
                {
                    pt = m_currentRoadPiece.pathPoints[nIndex + 1 + i];
                    v3_localPlayerPos = playerTransform.position - m_currentRoadPiece.position;
                }

                // A negative projection on the tangent means the player is behind this path point,
                // so the search keeps the lower half.
                if (Vector3.Dot(v3_localPlayerPos - pt.v3Position, pt.v3Tangent) < 0)
                    upper = i;
                else
                    lower = i;
            }
            
            int nCurrentPathPointIndex;
            PathPoint v3_firstPointOfSegment;
            PathPoint v3_secondPointOfSegment;
            // We found our 2 PathPoints fot the colliders
            PathPoint firstFwdPoint;
            PathPoint secondFwdPoint;

            int nPathPointIndex = 0;
            Vector3 v3_worldPositionOffset = Vector3.zero;
            // lower is the last row the player has passed; the segment from it to the next row is
            // the one the player is on.
            if (bPreviousRoadPiece && lower < colliderShredCount)
            {
                nPathPointIndex = m_nShredPerPieceCount - colliderShredCount + 1 + lower;
                v3_firstPointOfSegment = m_firstRoadPiece.pathPoints[nPathPointIndex];
                v3_secondPointOfSegment = m_firstRoadPiece.pathPoints[nPathPointIndex + 1];
                // Forward points read the same index from the piece one step further along, used
                // only for the look-ahead frame.
                firstFwdPoint = m_currentRoadPiece.pathPoints[nPathPointIndex];
                secondFwdPoint = m_currentRoadPiece.pathPoints[nPathPointIndex + 1];
                v3_localPlayerPos = playerTransform.position - m_firstRoadPiece.position;
                PlayerPathPoint.v3Position = v3_firstPointOfSegment.v3Position + m_firstRoadPiece.position;
                // Global collision path point index: piece start control point times shreds per
                // span plus the index in the piece; start 6, 4 shreds per span and index 3 give
                // 27.
                nCurrentPathPointIndex = ComputeControlPointIndex(PathDirection.Backwards, 1) * m_nShredBetweenControlPointCount + nPathPointIndex;
                v3_worldPositionOffset = m_firstRoadPiece.position;
            }
            else
            {
                nPathPointIndex = nIndex + 1 + lower;
                v3_firstPointOfSegment = m_currentRoadPiece.pathPoints[nPathPointIndex];
                v3_secondPointOfSegment = m_currentRoadPiece.pathPoints[nPathPointIndex + 1];
                firstFwdPoint = m_lastRoadPiece.pathPoints[nPathPointIndex];
                secondFwdPoint = m_lastRoadPiece.pathPoints[nPathPointIndex + 1];
                v3_localPlayerPos = playerTransform.position - m_currentRoadPiece.position;
                PlayerPathPoint.v3Position = v3_firstPointOfSegment.v3Position + m_currentRoadPiece.position;

                nCurrentPathPointIndex = ComputeControlPointIndex(PathDirection.None, 1) * m_nShredBetweenControlPointCount + nPathPointIndex;
                v3_worldPositionOffset = m_currentRoadPiece.position;
            }

            // fRatio projects the player onto the segment and divides by its squared length:
            // segment (0,0,2) and player offset (0,0,0.5) give 1 / 4 = 0.25.
            Vector3 v3_pathPointsSegment = v3_secondPointOfSegment.v3Position - v3_firstPointOfSegment.v3Position;

            Vector3 v3_playerFirstPoint = v3_localPlayerPos - v3_firstPointOfSegment.v3Position;
            float fDotProductPlayerPathSegment = Vector3.Dot(v3_playerFirstPoint, v3_pathPointsSegment);
            float fDotPathSegments = v3_pathPointsSegment.sqrMagnitude;
            float fRatio = fDotProductPlayerPathSegment/fDotPathSegments;
            
            // Unity's Slerp and Lerp clamp fRatio to [0, 1], so the frame stays between the two
            // points even when the player is outside the segment.
            currentWorldRoadDirection = Vector3.Slerp(v3_firstPointOfSegment.v3Tangent, v3_secondPointOfSegment.v3Tangent, fRatio);
            m_v3CurrentWorldPosition = Vector3.Slerp(v3_firstPointOfSegment.v3Position, v3_secondPointOfSegment.v3Position, fRatio) + v3_worldPositionOffset;
            m_v3CurrentWorldRoadRightDir = -Vector3.Slerp(v3_firstPointOfSegment.v3Left, v3_secondPointOfSegment.v3Left, fRatio);
            m_v3CurrentWorldRoadNormal = Vector3.Slerp(v3_firstPointOfSegment.v3Normal, v3_secondPointOfSegment.v3Normal, fRatio);

            // Measured from the first point along the negated left vector, so positive values are
            // to the right of the path.
            m_fLateralRoadPos = Vector3.Dot(v3_playerFirstPoint, -v3_firstPointOfSegment.v3Left);
            m_fLimitLateralRoad = Mathf.Lerp(v3_firstPointOfSegment.fWidth, v3_secondPointOfSegment.fWidth, fRatio);

            // Height is measured from the interpolated world road point along the interpolated
            // normal.
            m_fHeighOnRoad = Vector3.Dot(m_v3CurrentWorldRoadNormal, playerTransform.position - m_v3CurrentWorldPosition);

            // Forward rotation
            m_v3ForwardRoadDirection = Vector3.Slerp(firstFwdPoint.v3Tangent, secondFwdPoint.v3Tangent, fRatio);
            m_v3ForwardRoadNormal = Vector3.Slerp(firstFwdPoint.v3Normal, secondFwdPoint.v3Normal, fRatio);
            m_v3ForwardRoadRightDir = -Vector3.Slerp(firstFwdPoint.v3Left, secondFwdPoint.v3Left, fRatio);

            NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;

            // Note: This offset compute is due to the controlpoints collisioncomputation ( see IMPACT )
            float fVisualPathIndex = ((nCurrentPathPointIndex - 1) + fRatio) * pathAdapter.collision2Visual;

            // Example: index 27, ratio 0.25 and collision2Visual 0.5 give (26 + 0.25) * 0.5 =
            // 13.125; a smaller value than the stored one marks Backwards, an equal or larger one
            // Forwards.
            pathAdapter.currentDirection = (fVisualPathIndex - pathAdapter.currentPathPointIndex < 0f) ? PathDirection.Backwards : PathDirection.Forwards;
            pathAdapter.currentPathPointIndex = fVisualPathIndex;
            
            // We update the direction preview
            PlayerPathPoint.v3Tangent = v3_firstPointOfSegment.v3Tangent;
            // Only the orientation and size data of the first segment point are copied; the
            // position was set above in world space.
            PlayerPathPoint.v3Normal = v3_firstPointOfSegment.v3Normal;
            PlayerPathPoint.v3Left = v3_firstPointOfSegment.v3Left;
            PlayerPathPoint.fRollAngle = v3_firstPointOfSegment.fRollAngle;
            PlayerPathPoint.fWidth = v3_firstPointOfSegment.fWidth;
            PlayerPathPoint.fWallHeight = v3_firstPointOfSegment.fWallHeight;
        }
    }

    void RoadColliderEntered( RoadCollider roadCollider, float fDotProduct )
    {
        // The sign of the dot product is cast straight to PathDirection, so the enum's Forwards
        // and Backwards values must equal 1 and -1.
        PathDirection nDirection = (PathDirection)(int)Mathf.Sign( fDotProduct );
        
        switch ( nDirection )
        {
        case PathDirection.None:
            Debug.LogError( "RoadColliderEntered: !!!BUG!!!" );
            break;

        case PathDirection.Forwards:
            // Only entering the ahead collider while moving forward advances the window; other
            // colliders and backward entries are ignored.
            if ( roadCollider != m_lastRoadCollider )
            {
                Debug.LogWarning( "RoadColliderEntered: wrong collider." );
                return;
            }
            
            GoForward();
            break;

        case PathDirection.Backwards:
            break;

        default:
            break;
        }
    }

    /// <summary>
    /// Moves the window one collider forward: prepares the next piece if needed, turns the collider
    /// ring, advances the shred index or the piece ring, then rebuilds the new ahead collider.
    /// Example with 4 shreds per collider and 8 per piece: from shred 4 the index wraps to 0 in the
    /// next piece, and the new ahead collider is cut at shred 4.
    /// </summary>
    public void GoForward()
    {
        int nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Forwards, 1 );
        // The current collider is the piece's last one, so the piece two steps ahead is built into
        // slot 0, the slot that ends up ahead once the piece ring turns below.
        if ( nColliderShredIndex >= m_nShredPerPieceCount )
        {
            int nNextControlPointIndex = ComputeControlPointIndex( PathDirection.Forwards, 2 );
            ComputeRoadPiece( m_firstRoadPiece, nNextControlPointIndex );
        }

        // After turning, the old ahead collider becomes current and the old behind collider is
        // free to be rebuilt as the new ahead one.
        m_roadColliders.MoveNext();
        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            m_wallColliders.MoveNext();
        }

        nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Forwards, 1 );
        // Crossing the piece end resets the shred index to 0 and turns the piece ring, then moves
        // the control point index one piece forward.
        if ( nColliderShredIndex >= m_nShredPerPieceCount )
        {
            m_nCurrentColliderShredIndex = 0;

            m_roadPieces.MoveNext();
            m_nCurrentControlPointIndex = ComputeControlPointIndex( PathDirection.Forwards, 1 );
        }
        else
        {
            m_nCurrentColliderShredIndex = nColliderShredIndex;
        }

        nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Forwards, 1 );
        // If the next collider would start past this piece, it is cut from shred 0 of the piece
        // ahead.
        if ( nColliderShredIndex >= m_nShredPerPieceCount )
        {
            ComputeRoadCollider( m_lastRoadCollider, m_lastRoadPiece, 0 );

            if ( !GameContext.USE_NO_WALL_COLLIDERS )
            {
                ComputeWallCollider( m_lastWallCollider, m_lastRoadPiece, 0 );
            }
        }
        else
        {
            ComputeRoadCollider( m_lastRoadCollider, m_currentRoadPiece, nColliderShredIndex );

            if ( !GameContext.USE_NO_WALL_COLLIDERS )
            {
                ComputeWallCollider( m_lastWallCollider, m_currentRoadPiece, nColliderShredIndex );
            }
        }
        
        // Reports the new control point index with the Forwards direction.
        UpdatePathAdapter( PathDirection.Forwards );
    }

    void RoadColliderExited( RoadCollider roadCollider, float fDotProduct )
    {
        // Mirror of RoadColliderEntered: only a backward exit of the current collider moves the
        // window back, undoing GoForward step by step.
        PathDirection nDirection = (PathDirection)(int)Mathf.Sign( fDotProduct );
        
        switch ( nDirection )
        {
        case PathDirection.None:
            Debug.LogError("RoadColliderExited: !!!BUG!!!");
            break;

        case PathDirection.Forwards:
            break;

        case PathDirection.Backwards:
            // Exits from any other collider, or forward exits, leave the window unchanged.
            if ( roadCollider != m_currentRoadCollider )
            {
                Debug.LogWarning( "RoadColliderExited: wrong collider." );
                return;
            }

            // We turn the array
            int nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Backwards, 1 );
            // The current collider is the piece's first one, so the piece two steps back is built
            // into slot 2, the slot that ends up behind once the piece ring turns.
            if ( nColliderShredIndex < 0 )
            {
                //   0       1       2
                // left   middle  right
                // x ------------------x
                // old   current   new
                int nNextControlPointIndex = ComputeControlPointIndex( PathDirection.Backwards, 2 );
                ComputeRoadPiece( m_lastRoadPiece, nNextControlPointIndex );
            }

            m_roadColliders.MovePrevious();
            if ( !GameContext.USE_NO_WALL_COLLIDERS )
            {
                m_wallColliders.MovePrevious();
            }
            
            nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Backwards, 1 );
            // Stepping back past shred 0 moves to the previous piece's last collider, at
            // m_nShredPerPieceCount - colliderShredCount, and moves the control point index one
            // piece back.
            if ( nColliderShredIndex < 0 )
            {
                m_nCurrentColliderShredIndex = m_nShredPerPieceCount - colliderShredCount;

                m_roadPieces.MovePrevious();
                m_nCurrentControlPointIndex = ComputeControlPointIndex( PathDirection.Backwards, 1 );
            }
            else
            {
                m_nCurrentColliderShredIndex = nColliderShredIndex;
            }

            nColliderShredIndex = ComputeColliderShredIndex( PathDirection.Backwards, 1 );
            // The new behind collider is cut from the previous piece when it falls before this
            // piece's start.
            if ( nColliderShredIndex < 0 )
            {
                ComputeRoadCollider( m_firstRoadCollider, m_firstRoadPiece, m_nShredPerPieceCount - colliderShredCount );
                
                if ( !GameContext.USE_NO_WALL_COLLIDERS )
                {
                    ComputeWallCollider( m_firstWallCollider, m_firstRoadPiece, m_nShredPerPieceCount - colliderShredCount );
                }
            }
            else
            {
                ComputeRoadCollider( m_firstRoadCollider, m_currentRoadPiece, nColliderShredIndex );
                
                if ( !GameContext.USE_NO_WALL_COLLIDERS )
                {
                    ComputeWallCollider( m_firstWallCollider, m_currentRoadPiece, nColliderShredIndex );
                }
            }
            
            UpdatePathAdapter(PathDirection.Backwards);
            break;

        default:
            break;
        }
    }
    
    /// <summary>
    /// Passes the current piece's starting control point and the direction of the last move to the
    /// path adapter.
    /// </summary>
    void UpdatePathAdapter( PathDirection nDirection )
    {
        NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
        pathAdapter.UpdateIndices(m_nCurrentControlPointIndex, nDirection);
    }
    
    /// <summary>
    /// Offsets the current shred index by nFactor colliders; callers treat a negative result as
    /// lying in the previous piece and one at or past m_nShredPerPieceCount as lying in the next.
    /// </summary>
    int ComputeColliderShredIndex( PathDirection direction, int nFactor)
    {
        return PathService.ComputeIndexInDirection(m_nCurrentColliderShredIndex, direction, nFactor * colliderShredCount);
    }

    /// <summary>
    /// Offsets the current control point index by nFactor whole pieces, each
    /// m_nControlPointPerPieceCount - 1 control points long.
    /// </summary>
    int ComputeControlPointIndex( PathDirection direction, int nFactor)
    {
        return PathService.ComputeIndexInDirection(m_nCurrentControlPointIndex, direction, nFactor * (m_nControlPointPerPieceCount - 1));
    }
    
    /// <summary>
    /// Cuts one collider's vertex window out of a piece's precomputed road vertices and updates the
    /// collider mesh and its trigger.
    /// </summary>
    void ComputeRoadCollider( RoadCollider roadCollider, RoadPiece roadPiece, int nShredIndex )
    {
        // Reparenting only happens when the collider moves to another piece, since all colliders
        // on one piece share its root and local position.
        if ( roadCollider.owner != roadPiece )
        {
            roadCollider.owner = roadPiece;

            Transform transform = roadCollider.transform;
            transform.parent = roadPiece.root;
            transform.localPosition = roadPiece.localPosition;
        }

        var colliderObject = roadCollider.GetComponent<MeshCollider>();
        if ( colliderObject )
        {
            colliderObject.smoothSphereCollisions = true;

            Vector3[] v3_trackPieceVertices = new Vector3[m_nRoadColliderVertexCount];
            Vector3[] v3_trackPieceNormals = new Vector3[m_nRoadColliderVertexCount];

            // Path point rows start one past the shred index; with shred 4 and 7 vertices per row
            // the copy starts at vertex 35 and takes m_nRoadColliderVertexCount vertices.
            int nShredOffset = (nShredIndex + 1) * (stripWidthCount + 1);

            System.Array.Copy(roadPiece.roadVertices, nShredOffset, v3_trackPieceVertices, 0, m_nRoadColliderVertexCount);
            System.Array.Copy(roadPiece.roadNormals, nShredOffset, v3_trackPieceNormals, 0, m_nRoadColliderVertexCount);

            // posLeft is vertex stripWidthCount / 2 of the first row; the direction runs to the
            // same vertex of the second row, and width spans the first row end to end.
            Vector3 posLeft = v3_trackPieceVertices[stripWidthCount / 2];
            Vector3 directionVector = v3_trackPieceVertices[stripWidthCount + 1 + stripWidthCount / 2] - posLeft;
            float width = (v3_trackPieceVertices[stripWidthCount] - v3_trackPieceVertices[0]).magnitude;

            Mesh colliderMesh = roadCollider.m_roadMesh;
            // The mesh and its per-strip submeshes are built once per collider; later calls only
            // replace vertices and normals.
            if ( colliderMesh == null )
            {
                colliderMesh = roadCollider.m_roadMesh = new Mesh();
                colliderMesh.name = "DynamicRoad" + roadCollider.name;
                colliderMesh.vertices = v3_trackPieceVertices;
                colliderMesh.subMeshCount = stripWidthCount;
                for ( int nStrip = 0; nStrip < stripWidthCount; nStrip++ )
                {
                    colliderMesh.SetTriangles( m_roadTriangles[nStrip], nStrip );
                }
            }
            colliderMesh.vertices = v3_trackPieceVertices;
            colliderMesh.normals = v3_trackPieceNormals;
            colliderMesh.RecalculateBounds();
            // Clearing sharedMesh before assigning the same mesh makes the MeshCollider pick up
            // the changed vertices.
            colliderObject.sharedMesh = null;
            colliderObject.sharedMesh = colliderMesh;

            roadCollider.UpdateTrigger( posLeft, directionVector, Vector3.up, width, roadPiece.wallHeight );
        }
    }

    /// <summary>
    /// Same windowing as ComputeRoadCollider but on wall data with four vertices per row and no
    /// trigger update; it returns at once when wall colliders are disabled.
    /// </summary>
    void ComputeWallCollider( WallCollider wallCollider, RoadPiece roadPiece, int nShredIndex )
    {
        if ( GameContext.USE_NO_WALL_COLLIDERS )
            return;

        if ( wallCollider.owner != roadPiece )
        {
            wallCollider.owner = roadPiece;

            Transform transform = wallCollider.transform;
            transform.parent = roadPiece.root;
            transform.localPosition = roadPiece.localPosition;
        }

        var colliderObject = wallCollider.GetComponent<MeshCollider>();
        if ( colliderObject != null )
        {
            colliderObject.smoothSphereCollisions = true;

            Mesh colliderMesh = wallCollider.m_wallColliderMesh;
            if ( colliderMesh == null )
            {
                colliderMesh = wallCollider.m_wallColliderMesh = new Mesh();
                colliderMesh.name = "DynamicRoad" + wallCollider.name;
                colliderMesh.vertices = new Vector3[m_nWallColliderVertexCount];
                colliderMesh.normals = new Vector3[m_nWallColliderVertexCount];
                colliderMesh.subMeshCount = GameContext.USE_CEILING_COLLIDER ? 3 : 2;

                colliderMesh.SetTriangles(m_wallTriangles[0], 0);
                colliderMesh.SetTriangles(m_wallTriangles[1], 1);
                if (GameContext.USE_CEILING_COLLIDER)
                {
                    colliderMesh.SetTriangles(m_wallTriangles[2], 2);
                }
            }

            if ( colliderMesh != null )
            {
                // Mesh.vertices and Mesh.normals return copies, which are overwritten and assigned
                // back below.
                Vector3[] trackPieceWallVertices = colliderMesh.vertices;
                Vector3[] trackPieceWallNormals = colliderMesh.normals;

                // Four wall vertices per path point row, again starting one row past the shred
                // index.
                int nOffset = (nShredIndex + 1) * 4;

                System.Array.Copy(roadPiece.wallVertices, nOffset, trackPieceWallVertices, 0, m_nWallColliderVertexCount);
                System.Array.Copy(roadPiece.wallNormals, nOffset, trackPieceWallNormals, 0, m_nWallColliderVertexCount);

                colliderMesh.vertices = trackPieceWallVertices;
                colliderMesh.normals = trackPieceWallNormals;
                colliderMesh.RecalculateBounds();

                colliderObject.sharedMesh = null;
                colliderObject.sharedMesh = colliderMesh;
            }
        }
    }

    /// <summary>
    /// Fills a road piece with path points and all collider vertex data for
    /// m_nControlPointPerPieceCount control points starting at nControlPointIndex.
    /// </summary>
    void ComputeRoadPiece( RoadPiece roadPiece, int nControlPointIndex )
    {
        NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
        Vector3 localPosition;
        Transform root;
        // The adapter returns the path points at the collision subdivision level, plus the piece's
        // local position and parent transform through the out parameters.
        roadPiece.pathPoints = pathAdapter.GetWrapperForLevel( nControlPointIndex
            , m_nControlPointPerPieceCount, pathAdapter.CollisionSubdivisionLevel
            , out localPosition, out root );

        TrackUtils.ComputeRoadColliderVertices(ref roadPiece.roadVertices, roadPiece.pathPoints, stripWidthCount);
        TrackUtils.ComputeRoadColliderNormals(ref roadPiece.roadNormals, roadPiece.pathPoints, stripWidthCount);
        
        if ( !GameContext.USE_NO_WALL_COLLIDERS )
        {
            TrackUtils.ComputeWallColliderVerticesNormals(ref roadPiece.wallVertices, ref roadPiece.wallNormals, roadPiece.pathPoints, stripWidthCount);
        }
        
        roadPiece.root = root;
        roadPiece.localPosition = localPosition;
        // Path point 1 is used because index 0 lies before the piece's first shred.
        roadPiece.debugPosition = roadPiece.pathPoints[1].v3Position;
        roadPiece.wallHeight = pathAdapter.GetSegmentData(nControlPointIndex).maxHeight;
    }
}
