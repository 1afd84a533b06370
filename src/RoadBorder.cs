/*
 * Builds a flat roadside apron and an outer slope along both edges of a run of path points, as one
 * mesh reused across calls. GenerateBorderGeom creates the mesh and its triangles once, then
 * refreshes the vertices on every call. When generation is on, it also sets UVs, a track material
 * chosen by border type, normals and a MeshCollider; when off, it disables the renderer and
 * collider. The first call's point count fixes the triangle layout, so later calls must pass the
 * same count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

[RequireComponent( typeof( MeshFilter ), typeof( MeshRenderer ) )]
public class RoadBorder : MonoBehaviour
{
	public Vector3[] m_vertices;
	public bool generated = false;
	
	/// <summary>
	/// Width of each of the two outer strips, so each side reaches 80 units past the road edge.
	/// </summary>
	private float borderDistance = 40.0f;
	private Vector2[] m_uv;
	private Mesh m_mesh;

	private int textureRepeatU = 100;
	private int textureRepeatV = 10;
	
	public void GenerateBorderGeom(IList<PathPoint> pathPoints, bool bGenerate, RoadBorderMaterial borderMaterial)
	{
		if(m_mesh == null)
		{
			m_mesh = new Mesh();
			m_mesh.name = "DynamicRoadMesh";
			m_mesh.vertices = ComputeBorderVertices(pathPoints, borderDistance);
			
			m_mesh.subMeshCount = 1;
			m_mesh.SetTriangles(ComputeBorderTriangles(pathPoints.Count), 0);
		}
		
		m_mesh.vertices = ComputeBorderVertices(pathPoints, borderDistance);
		
		this.generated = bGenerate;
		
		if(bGenerate)
		{
			// U advances by textureRepeatU / count per point, so the whole run spans 100 repeats;
			// V runs 0, 10 and 20 across each side's three columns.
			m_mesh.uv = ComputeBorderUV(pathPoints.Count, (float)textureRepeatU/pathPoints.Count, textureRepeatV);
			
			GetComponent<MeshFilter>().sharedMesh = m_mesh;
			
			Material[] materials = new Material[1];
			AssetHolder instance = AssetHolder.get();
			Material material;
			switch(borderMaterial)
			{
			case RoadBorderMaterial.Concrete:
				material = instance.GetMaterialTrack(1);
				break;
			case RoadBorderMaterial.DesertSand:
				material = instance.GetMaterialTrack(2);
				break;
			case RoadBorderMaterial.Grass:
				material = instance.GetMaterialTrack(3);
				break;
			case RoadBorderMaterial.Mountain:
				material = instance.GetMaterialTrack(4);
				break;
			case RoadBorderMaterial.Snow:
				material = instance.GetMaterialTrack(5);
				break;
			case RoadBorderMaterial.Sand:
			default:
				material = instance.GetMaterialTrack(0);
				break;
			}
			materials[0] = material;
			
			renderer.sharedMaterials = materials;
			
			
			m_mesh.RecalculateBounds();
			m_mesh.RecalculateNormals();

		}
		
		renderer.enabled = bGenerate;
		
		// A collider is added only when generation is on; later calls with generation off just
		// disable it.
		MeshCollider collider = gameObject.GetComponent<MeshCollider>();
		if(collider == null && bGenerate)
		{
			collider = gameObject.AddComponent<MeshCollider>();
		}
		
		if(collider != null)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			// Clearing sharedMesh before reassigning it makes Unity rebuild the collider from the
			// updated vertices even when the same mesh is reused.
			collider.sharedMesh = null;
			collider.sharedMesh = bGenerate?m_mesh:null;
			collider.enabled = bGenerate;
			sw.Stop();
			sw = null;
		}
		
		// Generated borders go on the Decor layer; all others go back to the default layer 0.
		gameObject.layer = (bGenerate ? LayerMask.NameToLayer( "Decor" ) : 0);
	}
	
	public Vector3[] ComputeBorderVertices(IList<PathPoint> pathPoints, float borderDistance)
	{
		int nPathPointCount = pathPoints.Count;
		
		// Six vertices per point: 0 is the left road edge, 1 is borderDistance further left, and 2
		// is another borderDistance out with its local y set to minus the object's world height.
		// Vertices 3 to 5 mirror these on the right.
		if (m_vertices == null || m_vertices.Length != (3 * 2 * nPathPointCount))
		{
			m_vertices = new Vector3[3 * 2 * nPathPointCount];
		}   

		for (int h = 0 ; h < nPathPointCount; ++h)
		{
			float halfWidth = 0.5f * pathPoints[h].fWidth;
			Vector3 v3Start = pathPoints[h].v3Position;
			Vector3 v3HalfWidth = (pathPoints[h].v3Left) * halfWidth; 
			float y = transform.position.y;
			
			m_vertices[ h * 3 * 2 ] = v3Start + v3HalfWidth;
			Vector3 vertex = v3Start + v3HalfWidth + ( pathPoints[h].v3Left ) * borderDistance;
			m_vertices[ h * 3 * 2 + 1 ] = vertex;
			vertex += ( pathPoints[h].v3Left ) * borderDistance;
			vertex.y = -y;
			m_vertices[ h * 3 * 2 + 2 ] = vertex;
			
			m_vertices[ h * 3 * 2 + 3 ] = v3Start - v3HalfWidth ;
			vertex = v3Start - v3HalfWidth - ( pathPoints[h].v3Left ) * borderDistance;
			m_vertices[ h * 3 * 2 + 4 ] = vertex;
			vertex -= ( pathPoints[h].v3Left ) * borderDistance;
			vertex.y = -y;
			m_vertices[ h * 3 * 2 + 5 ] = vertex;
		}
		return m_vertices;
	}
	
	public Vector2[] ComputeBorderUV( int nPathPointCount, float textureIncrementU, float textureRepeatV )
	{
		if (m_uv == null || m_uv.Length != (3*2*nPathPointCount))
		{
			m_uv = new Vector2[3*2*nPathPointCount];
		}  
		
		float fTotalIncrementU = 0;
		int nUVIndex = 0;
		for (int h = 0 ; h < nPathPointCount; ++h)
		{	
			fTotalIncrementU = h * textureIncrementU;
			
			for (float l = 0; l < 6; ++l)
			{
				m_uv[nUVIndex].x = fTotalIncrementU;
				m_uv[nUVIndex].y = textureRepeatV * (l%3);
				++nUVIndex;
			}
		}
		
		
		return m_uv;
	}
	
	public int[] ComputeBorderTriangles( int nPathPointCount )
	{
		int faceCount = 4;
		
		// Each face strip has 6 indices per quad for n - 3 quads starting at the second point, so
		// the first point and the last two add no faces. For example, 5 points give 2 quads, 12
		// indices per face and 48 in all.
		int triangleCount = 6 * (nPathPointCount - 3);
		int[] triangles = new int[faceCount * triangleCount];
		
		for (int j = 0; j < faceCount; ++j)
		{
			// Faces 0 and 1 join columns 0-1 and 1-2 on the left; faces 2 and 3 join columns 3-4
			// and 4-5 on the right with reversed winding. For h = 0 and j = 0 the triangles are 6,
			// 7, 12 and 7, 13, 12.
			if (j < 2)
			{
				for (int h = 0 ; h < nPathPointCount - 3 ; ++h)
				{		
					triangles[ h*6 + j * triangleCount - 0 ] = 6 * (h+1) + 0 + j;
					triangles[ h*6 + j * triangleCount + 1 ] = 6 * (h+1) + 1 + j; 
					triangles[ h*6 + j * triangleCount + 2 ] = 6 * (h+1) + 6 + j;
					triangles[ h*6 + j * triangleCount + 3 ] = 6 * (h+1) + 1 + j;
					triangles[ h*6 + j * triangleCount + 4 ] = 6 * (h+1) + 7 + j; 
					triangles[ h*6 + j * triangleCount + 5 ] = 6 * (h+1) + 6 + j;
				}
			}
			else // faceId >= 2
			{
				for (int h = 0 ; h < nPathPointCount - 3 ; ++h)
				{			
					triangles[ h*6 + j * triangleCount + 0 ] = 6 * (h+1) + 2 + j;
					triangles[ h*6 + j * triangleCount + 1 ] = 6 * (h+1) + 1 + j; 
					triangles[ h*6 + j * triangleCount + 2 ] = 6 * (h+1) + 7 + j;
					triangles[ h*6 + j * triangleCount + 3 ] = 6 * (h+1) + 7 + j;
					triangles[ h*6 + j * triangleCount + 4 ] = 6 * (h+1) + 8 + j; 
					triangles[ h*6 + j * triangleCount + 5 ] = 6 * (h+1) + 2 + j;
				}
			}
		}
		
		return triangles;
	}
}
