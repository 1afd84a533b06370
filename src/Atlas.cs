/*
 * Gathers up to four materials with the same shader, colour, texture scale and offset into one
 * atlas, assigning each a quarter of the sheet (part 0 to 3). It records every submesh that uses
 * them, with the matching part. The combined texture is built elsewhere into m_NewTextureOfAtlas.
 * ApplyNewMaterial then gives every recorded submesh the single new material and squeezes its UVs
 * into its quarter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Atlas
{
	public struct MeshInfo
	{
		public MeshFilter m_Mesh;

		public int m_SubMeshIdx;

		public int m_nAtlasPart;
	}

	public Shader m_shaderAtlas;

	public Color m_colorAtlas;

	public Vector2 m_v2ScaleTexAtlas;

	public Vector2 m_v2OffsetTexAtlas;

	public Material m_NewMaterialOfAtlas;

	public List<Texture> m_TextureAtlas = new List<Texture>();

	public Texture2D m_NewTextureOfAtlas;

	public List<Material> m_MaterialBeforeAtlas = new List<Material>();

	public List<MeshInfo> m_MeshInfoList = new List<MeshInfo>();

	public int m_nMaterialCount;

	public int m_nNumAtlas;

	public string m_pathPics;

	public Atlas(int nNumAt)
	{
		m_nNumAtlas = nNumAt;
	}

	/// <summary>
	/// Returns false when the material can't join this atlas, and true when it was added or merged
	/// with an existing part.
	/// </summary>
	public bool AddMaterial(Material MaterialsMe, MeshFilter MeshMat, int nSubMeshIdx)
	{
		Debug.Log("======================================" + MaterialsMe);
		int[] triangleStrip = MeshMat.sharedMesh.GetTriangleStrip(nSubMeshIdx);
		if (triangleStrip.Length == 0)
		{
			triangleStrip = MeshMat.sharedMesh.GetTriangles(nSubMeshIdx);
		}
		if (triangleStrip != null && triangleStrip.Length > 0)
		{
			// UVs above 1 mean the texture repeats and can't fit in a quarter; the submesh is then
			// left out, yet the call still returns true.
			foreach (int nVertexIdx in triangleStrip)
			{
				Vector2 v2UV = MeshMat.mesh.uv[nVertexIdx];
				if (v2UV.x > 1f || v2UV.y > 1f)
				{
					Debug.Log("Texture is cycling ! Not added !!!");
					return true;
				}
			}
		}
		// The first material sets the properties every later one must match, and its copy becomes
		// the atlas material.
		if (m_nMaterialCount == 0)
		{
			m_shaderAtlas = MaterialsMe.shader;
			m_colorAtlas = MaterialsMe.color;
			m_v2ScaleTexAtlas = MaterialsMe.mainTextureScale;
			m_v2OffsetTexAtlas = MaterialsMe.mainTextureOffset;
			m_NewMaterialOfAtlas = new Material(MaterialsMe);
			m_NewMaterialOfAtlas.name = "GeneratedMatAtlas" + m_nNumAtlas;
			m_NewMaterialOfAtlas.color = m_colorAtlas;
			m_NewMaterialOfAtlas.mainTextureScale = m_v2ScaleTexAtlas;
			m_NewMaterialOfAtlas.mainTextureOffset = m_v2OffsetTexAtlas;
		}
		else
		{
			if (MaterialsMe.shader != m_shaderAtlas)
			{
				Debug.Log("Not Same shader");
				return false;
			}
			if (MaterialsMe.color != m_colorAtlas)
			{
				Debug.Log("Not Same color");
				return false;
			}
			if (MaterialsMe.mainTextureScale != m_v2ScaleTexAtlas)
			{
				Debug.Log("Not Same Scale Texture");
				return false;
			}
			if (MaterialsMe.mainTextureOffset != m_v2OffsetTexAtlas)
			{
				Debug.Log("Not Same Offset Texture");
				return false;
			}
			for (int j = 0; j < m_MaterialBeforeAtlas.Count; j++)
			{
				Material material = m_MaterialBeforeAtlas[j];
				// A material already here, or one with the same texture, reuses that part instead
				// of taking a new quarter.
				if (MaterialsMe == material || MaterialsMe.mainTexture == material.mainTexture)
				{
					AddMesh(MeshMat, nSubMeshIdx, j);
					Debug.Log("Already found");
					return true;
				}
			}
			// Four parts fill the sheet, so a fifth distinct texture is refused.
			if (m_nMaterialCount > 3)
			{
				Debug.Log("Full");
				return false;
			}
		}
		m_TextureAtlas.Add(MaterialsMe.mainTexture);
		m_MaterialBeforeAtlas.Add(MaterialsMe);
		AddMesh(MeshMat, nSubMeshIdx, m_nMaterialCount);
		Debug.Log("Added");
		m_nMaterialCount++;
		return true;
	}

	public void DebugPrint()
	{
		Debug.Log("----------------------------------------------------------");
		Debug.Log("New material : " + m_NewMaterialOfAtlas.name);
		Debug.Log("shader " + m_shaderAtlas.name);
		foreach (Material material in m_MaterialBeforeAtlas)
		{
			Debug.Log("Material : " + material.name);
		}
		foreach (MeshInfo mMeshInfo in m_MeshInfoList)
		{
			Debug.Log("Mesh : " + mMeshInfo.m_Mesh.mesh.name);
			Debug.Log("Submesh Index : " + mMeshInfo.m_SubMeshIdx);
			Debug.Log("Atlas Part " + mMeshInfo.m_nAtlasPart);
		}
	}

	public void AddMesh(MeshFilter MeshMat, int nSubMeshIdx, int nAtlasPart)
	{
		MeshInfo meshInfo = default(MeshInfo);
		meshInfo.m_Mesh = MeshMat;
		meshInfo.m_SubMeshIdx = nSubMeshIdx;
		meshInfo.m_nAtlasPart = nAtlasPart;
		m_MeshInfoList.Add(meshInfo);
	}

	/// <summary>
	/// Fewer than two materials leaves nothing to merge, so renderers are left as they are.
	/// </summary>
	public void ApplyNewMaterial()
	{
		if (m_nMaterialCount <= 1)
		{
			return;
		}
		if (m_NewTextureOfAtlas != null)
		{
			m_NewMaterialOfAtlas.mainTexture = m_NewTextureOfAtlas;
			// A mesh shared by several recorded objects has its UVs remapped once per submesh.
			HashSet<KeyValuePair<Mesh, int>> remapped = new HashSet<KeyValuePair<Mesh, int>>();
			foreach (MeshInfo mMeshInfo in m_MeshInfoList)
			{
				// While playing, the renderer's materials and mesh are edited; in the editor, the
				// shared ones.
				if (Application.isPlaying)
				{
					Material[] materials = mMeshInfo.m_Mesh.renderer.materials;
					materials[mMeshInfo.m_SubMeshIdx] = m_NewMaterialOfAtlas;
					mMeshInfo.m_Mesh.renderer.materials = materials;
					RecomputeUV(mMeshInfo.m_Mesh.mesh, mMeshInfo.m_SubMeshIdx, mMeshInfo.m_nAtlasPart);
				}
				else
				{
					Material[] sharedMaterials = mMeshInfo.m_Mesh.renderer.sharedMaterials;
					sharedMaterials[mMeshInfo.m_SubMeshIdx] = m_NewMaterialOfAtlas;
					mMeshInfo.m_Mesh.renderer.sharedMaterials = sharedMaterials;
					if (remapped.Add(new KeyValuePair<Mesh, int>(mMeshInfo.m_Mesh.sharedMesh, mMeshInfo.m_SubMeshIdx)))
					{
						RecomputeUV(mMeshInfo.m_Mesh.sharedMesh, mMeshInfo.m_SubMeshIdx, mMeshInfo.m_nAtlasPart);
					}
				}
			}
		}
		else
		{
			Debug.LogWarning("New texture null " + m_pathPics);
		}
	}

	public void RecomputeUV(Mesh mesh, int nSubMesh, int nAtlasPart)
	{
		int[] triangleStrip = mesh.GetTriangleStrip(nSubMesh);
		if (triangleStrip.Length == 0)
		{
			triangleStrip = mesh.GetTriangles(nSubMesh);
		}
		int nIndexCount = triangleStrip.Length;
		if (nIndexCount > 0)
		{
			int nUVCount = mesh.uv.Length;
			Vector2[] v2UVArray = new Vector2[nUVCount];
			// Flags each vertex once remapped, since triangles share vertices and a second pass
			// would halve them again.
			bool[] bRemappedArray = new bool[nUVCount];
			for (int i = 0; i < nUVCount; i++)
			{
				v2UVArray[i] = mesh.uv[i];
				bRemappedArray[i] = false;
			}
			Vector2 v2Offset = Vector2.zero;
			// Part 0 keeps the origin quarter; 1 shifts right, 2 up, 3 both.
			switch (nAtlasPart)
			{
			case 1:
				v2Offset.x = 0.5f;
				break;
			case 2:
				v2Offset.y = 0.5f;
				break;
			case 3:
				v2Offset.x = 0.5f;
				v2Offset.y = 0.5f;
				break;
			}
			Debug.Log("RecomputeUV( " + mesh + " Part " + nAtlasPart + " ) - UV Count : " + nUVCount + " - Offset " + v2Offset);
			for (int j = 0; j < nIndexCount; j++)
			{
				int nVertexIdx = triangleStrip[j];
				if (!bRemappedArray[nVertexIdx])
				{
					// Halving then offsetting maps (0.8, 0.4) in part 3 to (0.9, 0.7); only
					// vertices of this submesh change.
					v2UVArray[nVertexIdx] *= 0.5f;
					v2UVArray[nVertexIdx] += v2Offset;
					bRemappedArray[nVertexIdx] = true;
				}
			}
			mesh.uv = v2UVArray;
		}
		else
		{
			Debug.LogWarning("UV Count at null !!!");
		}
	}
}
