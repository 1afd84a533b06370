/*
 * Merges a set of mesh pieces, each with its own submesh and transform, into one new mesh. Combine
 * first walks every piece to size the output buffers. It then walks them again and passes each
 * source index to GetNewIndex, which copies a vertex into the shared static lists the first time
 * it is referenced and returns its compacted position. The static lists and the remap table are
 * state shared by the two methods, so Combine must set them up before any GetNewIndex call, and
 * two merges must not run at once. The output is either one triangle strip joined with degenerate
 * triangles or a plain triangle list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// this file must have the same name of the class
// and every class must be inside a unique file

public class MeshCombineUtility
{
    /// <summary>
    /// One piece to merge: which submesh of mesh to take, and the matrix that places its vertices
    /// in the combined mesh's space.
    /// </summary>
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }
   
    /// <summary>
    /// Output buffers that GetNewIndex fills in the order vertices are first referenced; Combine
    /// copies them into the new mesh and then clears them.
    /// </summary>
    static private List<Vector3> s_vertices;
    static private List<Vector3> s_normals;
    static private List<Vector4> s_tangents;
    static private List<Vector2> s_uv;
    static private List<Vector2> s_uv1;
    static private List<Color> s_colors;
    /// <summary>
    /// Whether any piece has tangents, uv or uv1: pieces without them are then padded so each
    /// channel stays aligned with the vertices.
    /// </summary>
    static private bool s_bFillTangents, s_bFillUV, s_bFillUV1;
    /// <summary>
    /// Remap table indexed by source vertex number across all pieces (piece offset plus local
    /// index); -1 means not yet copied, otherwise it holds the vertex's position in the output
    /// lists.
    /// </summary>
    static private int[] s_nNewVerticeIndex = null;
    /// <summary>
    /// Number of vertices copied so far, which is also the next output index handed out.
    /// </summary>
    static private int s_nNewVertexCount;
    
    // Combines an array of Meshes
    public static Mesh Combine( MeshInstance[] combines, bool generateStrips, string sMeshName )
    {
        int iVertexCount = 0, iTrianglesCount = 0, iTriangleStripSize = 0;
        
        // count vertices, submeshes and triangles
        foreach( MeshInstance combine in combines )
        {
            // Pieces with no mesh are skipped here and in every later pass, and they do not
            // advance the vertex offset.
            if( combine.mesh )
            {
                iVertexCount += combine.mesh.vertexCount;
                
                if( generateStrips )
                {
                    int n = combine.mesh.GetTriangleStrip( combine.subMeshIndex ).Length;
                    // A piece without a strip switches the whole merge to plain triangles, and the
                    // triangle count below is used instead.
                    if( n > 0 )
                    {
                        // Room for the degenerate joint between strips: an odd length needs three
                        // extra entries so the next strip starts on an even position, and an even
                        // length needs two. For example, strips of 5 and 4 give 5 + 3 + 4 = 12.
                        if( iTriangleStripSize != 0 )
                            iTriangleStripSize += ( iTriangleStripSize & 1 ) == 1 ? 3 : 2;
                         
                        iTriangleStripSize += n;
                    }
                    else generateStrips = false;
                }
            }
        }        
        
        if( !generateStrips )
        {
            foreach( MeshInstance combine in combines )
            {
                if( combine.mesh )
                {
                    iTrianglesCount += combine.mesh.GetTriangles( combine.subMeshIndex ).Length;
                }
            }
        }
        
        s_vertices = new List<Vector3>( iVertexCount );
        s_normals = new List<Vector3>( iVertexCount );
        s_tangents = new List<Vector4>( iVertexCount );
        s_uv = new List<Vector2>( iVertexCount );
        s_uv1 = new List<Vector2>( iVertexCount );
        s_colors = new List<Color>( iVertexCount );
        s_nNewVertexCount = 0;
        
        // Only the array for the chosen output mode is filled.
        int[] pTriangles = new int[ iTrianglesCount ];
        int[] pTriangleStrip = new int[ iTriangleStripSize ];
        s_nNewVerticeIndex = new int[ iVertexCount ];
        // Every slot starts at -1 so that GetNewIndex copies each referenced vertex exactly once.
        for( int n = 0; n < iVertexCount; n++ ) s_nNewVerticeIndex[n] = -1;
        
        bool bFillColors = false;
        s_bFillTangents = s_bFillUV = s_bFillUV1 = false;
        foreach( MeshInstance combine in combines )
        {
           // If any piece has vertex colors, pieces without them are padded with Color.clear so
           // the color array stays aligned with the vertices.
           if( combine.mesh && combine.mesh.colors != null && combine.mesh.colors.Length > 0 ) bFillColors = true;
           if( combine.mesh && combine.mesh.tangents.Length > 0 ) s_bFillTangents = true;
           if( combine.mesh && combine.mesh.uv.Length > 0 ) s_bFillUV = true;
           if( combine.mesh && combine.mesh.uv1.Length > 0 ) s_bFillUV1 = true;
        }        
        
        int iTriangleCounter = 0;
        int iTriangleStripCounter = 0, iTriangleStripExtraInsert = 0, iTriangleStripPreviousIndex = 0;
        // Offset of the current piece in the global source numbering used by the remap table.
        int iCurrentBaseIndex = 0;
        
        foreach( MeshInstance combine in combines )
        {
            if( combine.mesh )
            {
                Matrix4x4 transform = combine.transform;
                // Normals and tangents use the inverse transpose so they stay perpendicular to
                // surfaces under non-uniform scale.
                Matrix4x4 invTranspose = transform.inverse.transpose;
                int iCurrentIndex = 0;
                
                if( generateStrips )
                {                 
                    int[] pSourceTris = combine.mesh.GetTriangleStrip( combine.subMeshIndex );
                          
                    if( iTriangleStripCounter != 0 )
                    {
                        // then we're not the first submesh, so insert degenerate triangle
                        iCurrentIndex = pSourceTris[0] + iCurrentBaseIndex;
                        iCurrentIndex = GetNewIndex( iCurrentIndex, iCurrentBaseIndex, combine.mesh, transform, invTranspose, bFillColors );
                        
                        // Bridge from the previous strip's last index to this strip's first index
                        // with repeated indices. When the counter is odd, the first index is
                        // written twice so the new strip begins on an even slot and keeps its
                        // winding: counter 5 becomes 8, while counter 4 becomes 6.
                        if( ( iTriangleStripCounter & 1) == 1 )
                        {
                            pTriangleStrip[ iTriangleStripCounter ] = iTriangleStripPreviousIndex;
                            pTriangleStrip[ iTriangleStripCounter + 1 ] = iCurrentIndex;
                            pTriangleStrip[ iTriangleStripCounter + 2 ] = iCurrentIndex;
                            iTriangleStripCounter += 3;
                        }
                        else
                        {
                            pTriangleStrip[ iTriangleStripCounter ] = iTriangleStripPreviousIndex;
                            pTriangleStrip[ iTriangleStripCounter + 1 ] = iCurrentIndex;
                            iTriangleStripCounter += 2;
                        }
                    }                
        
                    for( int i = 0; i < pSourceTris.Length; i++ )
                    {
                        iCurrentIndex = pSourceTris[i] + iCurrentBaseIndex;
                        iCurrentIndex = GetNewIndex( iCurrentIndex, iCurrentBaseIndex, combine.mesh, transform, invTranspose, bFillColors );
                        pTriangleStrip[ i + iTriangleStripCounter ] = iCurrentIndex;
                    }

                    // Remember the last emitted index for the next bridge.
                    iTriangleStripPreviousIndex = iCurrentIndex;               
                    iTriangleStripCounter += pSourceTris.Length;
                }
                else
                {
                    int[] pSourceTris = combine.mesh.GetTriangles( combine.subMeshIndex );
                    
                    for( int i = 0; i < pSourceTris.Length; i++ )
                    {
                        iCurrentIndex = pSourceTris[i] + iCurrentBaseIndex;
                        iCurrentIndex = GetNewIndex( iCurrentIndex, iCurrentBaseIndex, combine.mesh, transform, invTranspose, bFillColors );
                        pTriangles[ i + iTriangleCounter ] = iCurrentIndex;
                    }
                    
                    iTriangleCounter += pSourceTris.Length;
                }
                
                // Advance by the full vertex count, not the number referenced, so the global
                // indices of later pieces never collide.
                iCurrentBaseIndex += combine.mesh.vertexCount;
            }
        }
        
        Mesh mesh = new Mesh();
        mesh.name = sMeshName;
        
        Debug.Log( "mesh " + mesh + " - strip " + generateStrips + " - mesh.vertices count " + mesh.vertices.Length + " s_vertices count " + s_vertices.Count );
        mesh.vertices = s_vertices.ToArray();
        mesh.normals = s_normals.ToArray();
        
        Debug.Log( "mesh.colors count " + mesh.colors.Length + " - s_colors count " + s_colors.Count );
        mesh.colors = s_colors.ToArray();
        mesh.uv = s_uv.ToArray();
        mesh.uv1 = s_uv1.ToArray();
        mesh.tangents = s_tangents.ToArray();
        s_vertices.Clear();
        s_normals.Clear();
        s_colors.Clear();
        s_uv.Clear();
        s_uv1.Clear();
        s_tangents.Clear();

        // The strip always goes into submesh 0.
        if( generateStrips )
        {
            mesh.SetTriangleStrip( pTriangleStrip, 0 );
        }
        else
        {
            mesh.triangles = pTriangles;
        }
        
        mesh.Optimize();
        return mesh;
    }
    
    /// <summary>
    /// Returns the output index for global source index nIndex. On first use it copies the vertex,
    /// with the position transformed and the normal and tangent directions transformed and
    /// normalized; later calls for the same index return the stored result. For example, if the
    /// first piece has 4 vertices, local index 2 of the second piece arrives as 6, is read from
    /// that mesh at 6 - 4 = 2, and gets the next free output index.
    /// </summary>
    private static int GetNewIndex( int nIndex, int nVertexOffset, Mesh mesh, Matrix4x4 transform, Matrix4x4 invTranspose, bool bFillColors )
    {
        if( s_nNewVerticeIndex[ nIndex ] < 0 )
        {
            int nVisibleIndex = nIndex - nVertexOffset;
        
            s_vertices.Add( transform.MultiplyPoint( mesh.vertices[ nVisibleIndex ] ) );
            s_normals.Add( invTranspose.MultiplyVector( mesh.normals[ nVisibleIndex ] ).normalized );
            
            // Each optional channel is copied when the source mesh has it for this vertex, else
            // padded when another piece has it.
            if( nVisibleIndex < mesh.tangents.Length )
            {
                Vector4 tangent = mesh.tangents[ nVisibleIndex ];
                // The w component, which holds the tangent's handedness, is kept unchanged; only
                // the direction is transformed.
                Vector3 CurTangent =  new Vector3( tangent.x, tangent.y, tangent.z );
                CurTangent = invTranspose.MultiplyVector( CurTangent).normalized;
                tangent.x = CurTangent.x;
                tangent.y = CurTangent.y;
                tangent.z = CurTangent.z;
                
                s_tangents.Add( tangent );
            }
            else
            {
                if( s_bFillTangents ) s_tangents.Add( Vector4.zero );
            }
            
            if( nVisibleIndex < mesh.colors.Length )
            {
                s_colors.Add( mesh.colors[ nVisibleIndex ] );
            }
            else
            {
                if( bFillColors ) s_colors.Add( Color.clear );
            }
            
            if( nVisibleIndex < mesh.uv.Length )
            {    
                s_uv.Add( mesh.uv[ nVisibleIndex ] );
            }
            else
            {
                if( s_bFillUV ) s_uv.Add( Vector2.zero );
            }
            
            if( nVisibleIndex < mesh.uv1.Length )
            {
                s_uv1.Add( mesh.uv1[ nVisibleIndex ] );
            }
            else
            {
                if( s_bFillUV1 ) s_uv1.Add( Vector2.zero );
            }
        
            // Record the mapping before incrementing, so the returned index equals the position
            // just added to the lists.
            s_nNewVerticeIndex[ nIndex ] = s_nNewVertexCount;
            nIndex = s_nNewVertexCount;
            s_nNewVertexCount++;
        }
        else
        {
            nIndex = s_nNewVerticeIndex[ nIndex ];
        }
        
        return nIndex;
    }
}
