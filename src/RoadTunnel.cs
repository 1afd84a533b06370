/*
 * Builds a tunnel shell along a path as one mesh that is both rendered and collidable, or hides
 * and disables it. GenerateTunnelGeom makes nSubMeshCount temporary strip meshes and fills each
 * through ComputeTunnelVertices, ComputeTunnelTriangles and ComputeTunnelUV. It merges them into
 * the reused m_mesh, then hands that mesh to the MeshFilter and a MeshCollider and sets the
 * object's layer. Each strip has two vertices per interior path point, so the first and last path
 * points are never emitted as vertices. Strip 0 and the last strip are side walls, and the strips
 * between them form a half-circle arch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RoadTunnel : MonoBehaviour
{
	/// <summary>
	/// Kept across calls and cleared rather than recreated, so the MeshFilter and collider keep
	/// referring to one Mesh instance.
	/// </summary>
	Mesh m_mesh = null;
	/// <summary>
	/// U spreads once across all strips together, while V repeats along the path length (see
	/// ComputeTunnelUV).
	/// </summary>
	int textureRepeatU = 1;
	int textureRepeatV = 5;

	/// <summary>
	/// With bGenerate false the mesh is only cleared, rendering and any existing collider are
	/// disabled, and the layer goes back to Default.
	/// </summary>
	public void GenerateTunnelGeom (IList<PathPoint> pathPoints, float height, int nSubMeshCount, bool bGenerate) 
	{
		if (m_mesh == null)
		{	
			m_mesh = new Mesh ();
			m_mesh.name = "DynamicTunnelMesh";
		}
		else
		{
			m_mesh.Clear();
		}

		if (bGenerate)
		{
			Mesh[] meshes = new Mesh[nSubMeshCount];
			CombineInstance[] combine = new CombineInstance[nSubMeshCount];
			
			for (int nIdx = 0; nIdx < nSubMeshCount; nIdx++)
			{
				meshes[nIdx] = new Mesh();
				meshes[nIdx].name = "TunnelMeshStrips" + nIdx;
				// Two vertices per path point, leaving out the first and last points, so six path
				// points give eight vertices.
				Vector3[] vertices = new Vector3[2 * (pathPoints.Count - 2)];
				Vector3[] normals = new Vector3[2 * (pathPoints.Count - 2)];
				Vector4[] tangents = new Vector4[2 * (pathPoints.Count - 2)];
				ComputeTunnelVertices (ref vertices, ref normals, ref tangents, pathPoints, height, nSubMeshCount, nIdx);
				meshes[nIdx].vertices = vertices;
				meshes[nIdx].normals = normals;
				meshes[nIdx].tangents = tangents;
				
				int[] triangles = null;
				// Starts as null so the helper allocates an array of the right size.
				ComputeTunnelTriangles(ref triangles, pathPoints.Count);
				meshes[nIdx].SetTriangles(triangles, 0);
				
				Vector2[] uv = new Vector2[2 * (pathPoints.Count - 2)];
				ComputeTunnelUV(ref uv, pathPoints.Count, textureRepeatU, textureRepeatV, nSubMeshCount, nIdx);
				meshes[nIdx].uv = uv;
				
				combine[nIdx].mesh = meshes[nIdx];
				combine[nIdx].transform = transform.localToWorldMatrix;
			}
			
			// mergeSubMeshes true yields a single submesh, and useMatrices false leaves the
			// vertices in local space, so the transforms stored above are not applied.
			m_mesh.CombineMeshes(combine, true, false);
			m_mesh.Optimize();
		
			GetComponent<MeshFilter>().sharedMesh = m_mesh;
	
			AssetHolder assetHolder = AssetHolder.get();
			renderer.sharedMaterial = assetHolder.GetMaterialTrack(7);

			m_mesh.RecalculateBounds();

			for (int nIdx = 0; nIdx < nSubMeshCount; nIdx++)
			{
				// The strip meshes only feed the merge, and m_mesh now holds the combined data, so
				// they can be destroyed.
				GameObject.Destroy(meshes[nIdx]);
			}
		}
		
		// Rendering
		renderer.enabled = bGenerate;
		
		// Collision
		MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
		// A collider is added only when generating, so hiding a tunnel that never had one adds
		// nothing.
		if (meshCollider == null && bGenerate)
		{
			meshCollider = gameObject.AddComponent<MeshCollider>();
		}

		if (meshCollider != null)
		{	
			// Clearing first means the next assignment counts as a change even when m_mesh is the
			// same instance as last time.
			meshCollider.sharedMesh = null;
			meshCollider.sharedMesh = bGenerate ? m_mesh : null;
			meshCollider.enabled = bGenerate;
		}
		this.gameObject.layer = (bGenerate) ? LayerMask.NameToLayer("Decor") : LayerMask.NameToLayer("Default");
	}

	public void ComputeTunnelVertices (ref Vector3[] vertices, ref Vector3[] normals, ref Vector4[] tangents, IList<PathPoint> pathPoints, float height, int nSubMeshCount, int nSubMeshIdx)
	{
		int nPathPointCount = pathPoints.Count;
		
		if (vertices == null || vertices.Length != 2 * (nPathPointCount - 2))
		{
			vertices = new Vector3[2 * (nPathPointCount - 2)];
		}
		if (normals == null || normals.Length != 2 * (nPathPointCount - 2))
		{
			normals = new Vector3[2 * (nPathPointCount - 2)];
		}
		if (tangents == null || tangents.Length != 2 * (nPathPointCount - 2))
		{
			tangents = new Vector4[2 * (nPathPointCount - 2)];
		}
		
		for (int nIdx = 0; nIdx < nPathPointCount - 2; nIdx++)
		{
			PathPoint pathPoint = pathPoints[nIdx + 1];
			
			float fHalfWidth = 0.5f * pathPoint.fWidth;
			
			Vector3 v3Position = pathPoint.v3Position;
			Vector3 v3Tangent = pathPoint.v3Tangent;
			Vector3 v3Left = pathPoint.v3Left;
			Vector3 v3Normal = pathPoint.v3Normal;
			
			// Centre of the arch: the path position raised by height along the path normal.
			Vector3 v3HeightPos = height * v3Normal + v3Position;
			
			Vector3 v3Delta = v3Left * fHalfWidth;
			// The upper points sit 10% wider than the base, so each wall leans slightly outward: a
			// half-width of 5 gives a base offset of 5 and a top offset of 5.5.
			Vector3 v3DeltaHeight = 1.1f * v3Delta;
			
			// Strip 0 is the +left wall, running from road level up to where the arch starts; its
			// upper normals face straight across (-v3Left).
			if (nSubMeshIdx == 0)
			{
				vertices[2 * nIdx] = v3Position + v3Delta;		
				normals[2 * nIdx] = (v3HeightPos - (v3Position + v3Delta)).normalized;
				tangents[2 * nIdx] = v3Tangent;
				
				vertices[2 * nIdx + 1] = v3HeightPos + v3DeltaHeight;		
				normals[2 * nIdx + 1] = -v3Left;
				tangents[2 * nIdx + 1] = v3Tangent;
			}
			else if (nSubMeshIdx == nSubMeshCount - 1)
			{
				// The last strip mirrors strip 0 on the -left side, running from the arch end back
				// down to the road, with the tangent negated.
				vertices[2 * nIdx] = v3HeightPos - v3DeltaHeight;		
				normals[2 * nIdx] = v3Left;
				tangents[2 * nIdx] = -v3Tangent;
				
				vertices[2 * nIdx + 1] = v3Position - v3Delta;		
				normals[2 * nIdx + 1] = (v3HeightPos - (v3Position - v3Delta)).normalized;
				tangents[2 * nIdx + 1] = -v3Tangent;
			}
			else
			{
				// Middle strips split the 180-degree arch into nSubMeshCount - 2 equal
				// integer-degree steps by rotating the upper offset about -tangent. With 6 strips,
				// strip 1 spans 0 to 45 degrees and strip 4 spans 135 to 180, so the arch meets
				// the tops of the two wall strips. Normals point toward the arch centre.
				Quaternion qRotation = Quaternion.AngleAxis((nSubMeshIdx - 1) * 180 / (nSubMeshCount - 2), -v3Tangent);
				Vector3 v3R = v3HeightPos + qRotation * v3DeltaHeight;		
				vertices[2 * nIdx] = v3R;		
				normals[2 * nIdx] = (v3HeightPos - v3R).normalized;
				// The tangent sign flips halfway: strips below nSubMeshCount / 2 get -v3Tangent.
				tangents[2 * nIdx] = nSubMeshIdx < nSubMeshCount / 2 ? -v3Tangent : v3Tangent;

				Quaternion qRotation2 = Quaternion.AngleAxis((nSubMeshIdx) * 180 / (nSubMeshCount - 2), -v3Tangent);
				Vector3 v3R2 = v3HeightPos + qRotation2 * v3DeltaHeight;		
				vertices[2 * nIdx + 1] = v3R2;		
				normals[2 * nIdx + 1] = (v3HeightPos - v3R2).normalized;
				tangents[2 * nIdx + 1] = nSubMeshIdx < nSubMeshCount / 2 ? -v3Tangent : v3Tangent;
			}
		}
	}
	
	public void ComputeTunnelUV (ref Vector2[] uv, int nPathPointCount, float textureRepeatU, float textureRepeatV, int nSubMeshCount, int nSubMeshIdx)
	{
		if (uv == null || uv.Length != 2 * (nPathPointCount - 2))
		{
			uv = new Vector2[2 * (nPathPointCount - 2)];
		}
		
		// Each strip's share of the U range: with a U repeat of 1 and 4 strips, strip 2 spans 0.5
		// to 0.75.
		float fDeltaU = textureRepeatU / nSubMeshCount;
		float fDeltaV = textureRepeatV / (nPathPointCount - 3);
		
		for (int nIdx = 0; nIdx < nPathPointCount - 2; nIdx++)
		{
			// Because V uses nIdx - 1, the first row starts at -fDeltaV. With a V repeat of 5 over
			// 8 path points, fDeltaV is 1 and the rows run from -1 to 4.
			uv[2 * nIdx] = new Vector2(nSubMeshIdx * fDeltaU, (nIdx - 1) * fDeltaV);
			uv[2 * nIdx + 1] = new Vector2((nSubMeshIdx + 1) * fDeltaU, (nIdx - 1) * fDeltaV);
		}
	}

	public void ComputeTunnelTriangles (ref int[] triangles, int nPathPointCount)
	{
		// One quad joins each pair of consecutive rows, which gives count - 3 quads. With fewer
		// than three points the method returns and leaves triangles as it was passed in.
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

			// Quad nIdx joins row nIdx (vertices 2n and 2n+1) to the next row; nIdx 0 gives the
			// triangles (0,1,2) and (2,1,3).
			triangles[nIdx6] = 2 * nIdx;
			triangles[nIdx6 + 1] = 2 * nIdx + 1;
			triangles[nIdx6 + 2] = 2 * nIdx + 2;
			
			triangles[nIdx6 + 3] = 2 * nIdx + 2;
			triangles[nIdx6 + 4] = 2 * nIdx + 1;
			triangles[nIdx6 + 5] = 2 * nIdx + 3;
		}
	}
}
