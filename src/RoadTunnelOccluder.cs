/*
 * Builds a box-shaped occluder around a path, both as a rendered mesh and as three separate
 * MeshColliders on child objects. Awake creates the child colliders. GenerateTunnelOccGeom then
 * builds three strips (left wall, ceiling, right wall) from ComputeTunnelOccVertices,
 * ComputeTunnelOccTriangles and ComputeTunnelOccUV. During play it gives each strip to its child
 * collider, then merges all three into the reused m_mesh for rendering. As in RoadTunnel, each
 * strip has two vertices per interior path point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RoadTunnelOccluder : MonoBehaviour
{
	Mesh m_mesh = null;

	// Flare occluders
	private MeshCollider[] m_flareOcculders = null;

	void Awake()
	{
		// Exactly three children, one for each strip index 0 to 2, each placed at this object's
		// local origin with no rotation.
		m_flareOcculders = new MeshCollider[3];
		for(int i = 0; i < 3; ++i)
		{
			GameObject occluderGo = new GameObject("FlareOccluder_" + i);
			Transform occluderTransform = occluderGo.transform;
			occluderTransform.parent = transform;
			occluderTransform.localPosition = Vector3.zero;
			occluderTransform.localRotation = Quaternion.identity;
			m_flareOcculders[i] = occluderGo.AddComponent<MeshCollider>();
		}
	}

	public void GenerateTunnelOccGeom (IList<PathPoint> pathPoints, float height, bool bGenerate) 
	{
		if (m_mesh == null)
		{	
			m_mesh = new Mesh ();
			m_mesh.name = "DynamicTunnelOccluderMesh";
		}
		else
		{
			m_mesh.Clear();
		}

		// During play the strip meshes from the previous call are still held by the colliders, so
		// they are destroyed here before new ones are built; outside play mode this step is
		// skipped.
		if(null != m_flareOcculders)
		{
			if(Application.isPlaying)
			{
				for(int i = 0; i < 3 ; ++i)
				{
					Destroy(m_flareOcculders[i].sharedMesh);
					m_flareOcculders[i].sharedMesh = null;
				}
			}
		}
		
		if (bGenerate)
		{
			// A fixed three strips: 0 is the +left wall, 1 is the ceiling, and 2 is the -left
			// wall.
			Mesh[] meshes = new Mesh[3];
			CombineInstance[] combine = new CombineInstance[3];
			
			for (int nIdx = 0; nIdx < 3; nIdx++)
			{
				meshes[nIdx] = new Mesh();
				meshes[nIdx].name = "TunnelOccluderStripMesh" + nIdx;
				Vector3[] vertices = new Vector3[2 * (pathPoints.Count - 2)];
				ComputeTunnelOccVertices (ref vertices, pathPoints, height, nIdx);
				meshes[nIdx].vertices = vertices;
				
				int[] triangles = null;
				ComputeTunnelOccTriangles(ref triangles, pathPoints.Count);
				meshes[nIdx].SetTriangles(triangles, 0);
				
				Vector2[] uv = new Vector2[2 * (pathPoints.Count - 2)];
				ComputeTunnelOccUV(ref uv, pathPoints.Count);
				meshes[nIdx].uv = uv;
				
				combine[nIdx].mesh = meshes[nIdx];
				combine[nIdx].transform = transform.localToWorldMatrix;
				
				if((null != m_flareOcculders) && (Application.isPlaying))
				{
					meshes[nIdx].RecalculateBounds();
					meshes[nIdx].RecalculateNormals();
					
					// Set to null first so the assignment registers as a change. The strip mesh
					// then lives on as the collider's mesh and is destroyed on the next call.
					m_flareOcculders[nIdx].sharedMesh = null;
					m_flareOcculders[nIdx].sharedMesh = meshes[nIdx];
				}
			}
			
			// As in RoadTunnel, mergeSubMeshes true and useMatrices false, so the stored
			// transforms are not applied.
			m_mesh.CombineMeshes(combine, true, false);
			m_mesh.Optimize();
		
			GetComponent<MeshFilter>().sharedMesh = m_mesh;

			AssetHolder assetHolder = AssetHolder.get();
			renderer.sharedMaterial = assetHolder.GetMaterialTrack(1);

			m_mesh.RecalculateBounds();
			// Normals come from RecalculateNormals because ComputeTunnelOccVertices supplies none.
			m_mesh.RecalculateNormals();
		}
		
		// Rendering
		renderer.enabled = bGenerate;

		if(null != m_flareOcculders)
		{
			foreach(MeshCollider mc in m_flareOcculders)
			{
				// On each child, collider returns that child's MeshCollider, so this switches the
				// occluders on or off without removing their meshes.
				mc.collider.enabled = bGenerate;
			}
		}
	}
	
	public void ComputeTunnelOccVertices (ref Vector3[] vertices, IList<PathPoint> pathPoints, float height, int nSubMeshIdx)
	{
		int nPathPointCount = pathPoints.Count;
		
		if (vertices == null || vertices.Length != 2 * (nPathPointCount - 2))
		{
			vertices = new Vector3[2 * (nPathPointCount - 2)];
		}
		
		for (int nIdx = 0; nIdx < nPathPointCount - 2; nIdx++)
		{
			PathPoint pathPoint = pathPoints[nIdx + 1];
			
			// The occluder is wider and taller than the tunnel: with width 10 and height 4, the
			// half-width is 6 and the top sits 6 + 4 = 10 above the path.
			float fHalfWidth = 0.6f * pathPoint.fWidth;
			
			float fScaledHeight = 0.6f * pathPoint.fWidth + height;
			
			Vector3 v3Position = pathPoint.v3Position;
			Vector3 v3Normal = pathPoint.v3Normal;
			Vector3 v3Left = pathPoint.v3Left;
			
			// Strip 0 runs up the +left side, strip 1 crosses the top from +left to -left, and any
			// other index runs down the -left side, so adjacent strips share edges.
			if (nSubMeshIdx == 0)
			{
				vertices[2 * nIdx] = v3Position + v3Left * fHalfWidth;		
				vertices[2 * nIdx + 1] = v3Position + v3Left * fHalfWidth + v3Normal * fScaledHeight;			
			}
			else if (nSubMeshIdx == 1)
			{
				vertices[2 * nIdx] = v3Position + v3Left * fHalfWidth + v3Normal * fScaledHeight;		
				vertices[2 * nIdx + 1] = v3Position - v3Left * fHalfWidth + v3Normal * fScaledHeight;			
			}
			else
			{
				vertices[2 * nIdx] = v3Position - v3Left * fHalfWidth + v3Normal * fScaledHeight;		
				vertices[2 * nIdx + 1] = v3Position - v3Left * fHalfWidth;			
			}
		}
	}
	
	public void ComputeTunnelOccUV (ref Vector2[] uv, int nPathPointCount)
	{
		if (uv == null || uv.Length != 2 * (nPathPointCount - 2))
		{
			uv = new Vector2[2 * (nPathPointCount - 2)];
		}
		
		for (int nIdx = 0; nIdx < nPathPointCount - 2; nIdx++)
		{
			// U spans 0 to 1 across each strip, and V equals the row index, so the texture repeats
			// once per path point.
			uv[2 * nIdx] = new Vector2(0.0f, nIdx);
			uv[2 * nIdx + 1] = new Vector2(1.0f, nIdx);
		}
	}
	
	public void ComputeTunnelOccTriangles (ref int[] triangles, int nPathPointCount)
	{
		// Same quad layout as ComputeTunnelTriangles: count - 3 quads, and an early return with no
		// allocation when there are fewer than three points.
		int nTrianglesCount = nPathPointCount - 3;
		if (nTrianglesCount < 0)
		{
			return;
		}
		
		if (triangles == null || triangles.Length != 6 * nTrianglesCount)
		{
			triangles = new int[6 * nTrianglesCount];
		}
		
		for (int nIdx = 0; nIdx < nTrianglesCount; nIdx++)
		{
			int nIdx6 = 6 * nIdx;
			
			triangles[nIdx6] = 2 * nIdx;
			triangles[nIdx6 + 1] = 2 * nIdx + 1;
			triangles[nIdx6 + 2] = 2 * nIdx + 2;
			
			triangles[nIdx6 + 3] = 2 * nIdx + 2;
			triangles[nIdx6 + 4] = 2 * nIdx + 1;
			triangles[nIdx6 + 5] = 2 * nIdx + 3;
		}
	}
}
