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
			int[] array = triangleStrip;
			// UVs above 1 mean the texture repeats and can't fit in a quarter; the submesh is then
			// left out, yet the call still returns true.
			foreach (int num in array)
			{
				Vector2 vector = MeshMat.mesh.uv[num];
				if (vector.x > 1f || vector.y > 1f)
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
		foreach (Material item in m_MaterialBeforeAtlas)
		{
			Debug.Log("Material : " + item.name);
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
		MeshInfo item = default(MeshInfo);
		item.m_Mesh = MeshMat;
		item.m_SubMeshIdx = nSubMeshIdx;
		item.m_nAtlasPart = nAtlasPart;
		m_MeshInfoList.Add(item);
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
		int num = triangleStrip.Length;
		if (num > 0)
		{
			int num2 = mesh.uv.Length;
			Vector2[] array = new Vector2[num2];
			// Flags each vertex once remapped, since triangles share vertices and a second pass
			// would halve them again.
			bool[] array2 = new bool[num2];
			for (int i = 0; i < num2; i++)
			{
				array[i] = mesh.uv[i];
				array2[i] = false;
			}
			Vector2 zero = Vector2.zero;
			// Part 0 keeps the origin quarter; 1 shifts right, 2 up, 3 both.
			switch (nAtlasPart)
			{
			case 1:
				zero.x = 0.5f;
				break;
			case 2:
				zero.y = 0.5f;
				break;
			case 3:
				zero.x = 0.5f;
				zero.y = 0.5f;
				break;
			}
			Debug.Log("RecomputeUV( " + mesh + " Part " + nAtlasPart + " ) - UV Count : " + num2 + " - Offset " + zero);
			for (int j = 0; j < num; j++)
			{
				int num3 = triangleStrip[j];
				if (!array2[num3])
				{
					// Halving then offsetting maps (0.8, 0.4) in part 3 to (0.9, 0.7); only
					// vertices of this submesh change.
					array[num3] *= 0.5f;
					array[num3] += zero;
					array2[num3] = true;
				}
			}
			mesh.uv = array;
		}
		else
		{
			Debug.LogWarning("UV Count at null !!!");
		}
	}
}
