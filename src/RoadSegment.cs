/*
 * Builds one road segment's render mesh, end walls and collider from path points. UpdateMesh asks
 * TrackUtils for each sub-mesh's geometry and merges the sub-meshes into this object's mesh. It
 * extrudes two wall strips, from the first and last sub-meshes, into a child walls object. It then
 * hands the merged road mesh to the MeshCollider. Meshes and buffers live in fields and are
 * cleared, not reallocated, on later calls. Each Create*Object method adds one static child at the
 * segment's position, holding a single component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;


using Debug = UnityEngine.Debug;

[AddComponentMenu("Crazy Cars/Road/Road Segment")]
[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]
public class RoadSegment : MonoBehaviour {
	
	public TreeSegmentData treeSegmentData;
	
	[HideInInspector]
	public GameObject 					m_Walls		= null;
	[HideInInspector]
	public RoadBorder					m_Border	= null;
	[HideInInspector]
	public RoadTunnel 					m_Tunnel 	= null;
	[HideInInspector]
	public RoadTunnelOccluder 			m_TunnelOcc	= null;
	
	
	/// <summary>
	/// Allocated on the first UpdateMesh call and sized from that call's nSubMeshCount; later calls
	/// only clear them.
	/// </summary>
	private Mesh[]						m_meshArray					= null;
	private CombineInstance[] 			m_combineArray 				= null;
	
	/// <summary>
	/// Index 0 holds the wall built from the first sub-mesh, index 1 the wall from the last.
	/// </summary>
	private Mesh[]						m_wallsMeshArray			= null;
	private CombineInstance[] 			m_wallsCombineArray 		= null;

	private Mesh 						m_finalMesh 				= null;
	private Mesh 						m_finalWallsMesh			= null;

	/// <summary>
	/// Passed by ref to TrackUtils for each sub-mesh, so after the loop they hold the last
	/// sub-mesh's data.
	/// </summary>
	private Vector3[]					vertices					= null;
	private Vector3[] 					normals						= null;
	private Vector4[]					tangents					= null;
	private Vector2[]					uv							= null;
	private Vector2[]					uv2							= null;
	private int[]						indices						= null;
	
	/// <summary>
	/// Buffers for the first wall, reallocated only when the vertex count changes.
	/// </summary>
	private Vector3[] 					wallsVertices				= null;
	private Vector2[]					wallsUV						= null;
	
	public SegmentData data = new SegmentData();
	
	
	/// <summary>
	/// UpdateMesh calls this when m_Walls is null; the child's MeshFilter and MeshRenderer later
	/// receive the combined wall mesh and its material.
	/// </summary>
	public void CreateWallsObject()
	{
		m_Walls = new GameObject (name + "_Walls");
		m_Walls.transform.position = transform.position;
		m_Walls.transform.parent = transform;
		m_Walls.AddComponent<MeshRenderer>();
		m_Walls.AddComponent<MeshFilter>();
		
		m_Walls.isStatic = true;
	}
	
	public void CreateBorderObject()
	{
		GameObject	go = new GameObject (name + "_Border");
		go.transform.position				= transform.position;
		go.transform.parent					= transform;
		m_Border							= go.AddComponent<RoadBorder> ();
		
		go.isStatic = true;
	}
	
	
	
	public void CreateTunnelObject()
	{
		GameObject go = new GameObject (name + "_Tunnel" );
		go.transform.position				= transform.position;
		go.transform.parent					= transform;
		m_Tunnel							= go.AddComponent<RoadTunnel> ();
		
		go.isStatic							= true;
	}
	
	public void CreateTunnelOccObject()
	{
		GameObject go = new GameObject (name + "_Tunnel_Occ");
		go.transform.position				= transform.position;
		go.transform.parent					= transform;
		m_TunnelOcc							= go.AddComponent<RoadTunnelOccluder> ();
		
		go.isStatic							= true;
	}
	
	
	
	
	/// <summary>
	/// Sub-mesh i is computed as part i of nSubMeshCount. wallHeight sets the extrusion of both
	/// walls, and wallMaterial picks their material.
	/// </summary>
	public void UpdateMesh(int nSubMeshCount, IList<PathPoint> pathPoints, float textureRepeatU, 
	                       float textureRepeatV, float wallHeight, WallMaterial wallMaterial)
	{
		AssetHolder assetHolder = AssetHolder.get();
		
		
		// clear previous data ?
		if (m_meshArray == null)
		{
			m_meshArray = new Mesh[nSubMeshCount];
			m_combineArray = new CombineInstance[nSubMeshCount];
			
			for (int i = 0; i < nSubMeshCount; ++i)
			{
				m_meshArray[i] = new Mesh();
				m_meshArray[i].name = "SegSubMesh" + i;
			}
		}
		else
		{
			for (int i = 0; i < nSubMeshCount; ++i)
			{
				m_meshArray[i].Clear();
			}
		}




		
		if (m_wallsMeshArray == null)
		{
			m_wallsMeshArray = new Mesh[2];
			m_wallsCombineArray = new CombineInstance[2];
			
			m_wallsMeshArray[0] = new Mesh();
			m_wallsMeshArray[0].name = "WallMesh0";

			m_wallsMeshArray[1] = new Mesh();
			m_wallsMeshArray[1].name = "WallMesh1";
		}
		else
		{
			m_wallsMeshArray[0].Clear();
			m_wallsMeshArray[1].Clear();
		}
		
		Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;
		
		
		for (int i = 0; i <nSubMeshCount; ++i)
		{
			TrackUtils.ComputeRoadVisualGeom(ref vertices, ref normals, ref tangents, ref uv, ref uv2, pathPoints, 
			                                 textureRepeatU, textureRepeatV, i, nSubMeshCount);
			
			int vertexCount = vertices.Length;
			
			// Indices depend only on the vertex count, so each wall reuses the index list of the
			// sub-mesh it is built from.
			TrackUtils.ComputeSingleStripTriangles(ref indices, vertexCount);
			
			
			// walls, could/should use mesh parts as well, but must watch out for 
			// textures repeated over 3m-long continuous road sections :(
			if (i == 0)
			{
				if (wallsVertices == null || wallsVertices.Length != vertexCount)
				{
					wallsVertices = new Vector3[vertexCount];
					wallsUV = new Vector2[vertexCount];
				}
				
				// Vertices come in pairs. The even vertex of each pair is copied and raised by
				// wallHeight along its normal, so the wall has the same vertex count and index
				// layout as the road strip. V is 0 at the base and 1 at the top, and U follows the
				// road's v coordinate. For example, wallHeight 2 with normal (0,1,0) puts the top
				// 2 units above the base.
				for (int j = 0; j < vertexCount; j += 2)
				{
					Vector3 po = vertices[j];
					Vector3 no = normals[j];
					
					wallsVertices[j    ] = po;
					wallsVertices[j + 1] = po + wallHeight * no;
					
					wallsUV[j    ] = new Vector2(uv[j].y, 0.0f);
					wallsUV[j + 1] = new Vector2(uv[j].y, 1.0f);
				}
				
				m_wallsMeshArray[0].vertices = wallsVertices;
				m_wallsMeshArray[0].uv = wallsUV;
				m_wallsMeshArray[0].SetTriangles(indices, 0);
				
				
				m_wallsCombineArray[0].mesh = null;
				m_wallsCombineArray[0].mesh = m_wallsMeshArray[0];
				m_wallsCombineArray[0].transform = localToWorldMatrix;
				
			}
			else if (i == nSubMeshCount - 1)
			{
				// These locals shadow the cached fields, so the last wall is built in new arrays
				// on each call.
				Vector3[] wallsVertices = new Vector3[vertexCount];
				Vector2[] wallsUV = new Vector2[vertexCount];
				
				// Takes the odd vertex of each pair, the other edge from the first wall, while the
				// UVs still read the even vertex's v.
				for (int j = 0; j < vertexCount; j += 2)
				{
					// use original vertices & normals
					Vector3 po = vertices[j+1];
					Vector3 no = normals[j+1];
					
					wallsVertices[j    ] = po;
					wallsVertices[j + 1] = po + wallHeight * no;
					
					wallsUV[j    ] = new Vector2(uv[j].y, 0.0f);
					wallsUV[j + 1] = new Vector2(uv[j].y, 1.0f);
				}
				
				m_wallsMeshArray[1].vertices = wallsVertices;
				m_wallsMeshArray[1].uv = wallsUV;
				m_wallsMeshArray[1].SetTriangles(indices, 0);
				
				m_wallsCombineArray[1].mesh = null;
				m_wallsCombineArray[1].mesh = m_wallsMeshArray[1];
				m_wallsCombineArray[1].transform = localToWorldMatrix;
			}
			
			
			m_meshArray[i].vertices = vertices;
			m_meshArray[i].normals = normals;
			m_meshArray[i].tangents = tangents;
			m_meshArray[i].uv = uv;
			m_meshArray[i].uv2 = uv2;
			
			m_meshArray[i].SetTriangles(indices, 0);
			
			m_combineArray[i].mesh = null;
			m_combineArray[i].mesh = m_meshArray[i];
			m_combineArray[i].transform = localToWorldMatrix;
		}
		
		
		// combine the mesh array into one big mesh
		if (m_finalMesh == null)
		{
			m_finalMesh = new Mesh();
			m_finalMesh.name = "DynamicSegFinalMesh";
		}
		else
		{
			m_finalMesh.Clear();
		}
		
		// Merges everything into a single sub-mesh; passing false for useMatrices means the stored
		// transforms are not applied, so vertices stay in the coordinates TrackUtils produced.
		m_finalMesh.CombineMeshes(m_combineArray, true, false);
		
		m_finalMesh.Optimize();
		
		
		
		// update MeshFilter
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		
		if (meshFilter)
		{
			// Outside play mode sharedMesh is assigned instead, because the mesh property there
			// would instantiate a copy.
			if (Application.isPlaying)
			{
				meshFilter.mesh = m_finalMesh;
				meshFilter.mesh.RecalculateBounds();
				
			}
			else
			{
				meshFilter.sharedMesh = m_finalMesh;
				meshFilter.sharedMesh.RecalculateBounds();
			}
		}
		
		renderer.sharedMaterial = assetHolder.GetMaterialTrack(6);
		
		
		// do the same for the end/start walls
		
		if (m_Walls == null)
		{
			CreateWallsObject ();
		}
		
		
		
		if (m_finalWallsMesh == null)
		{
			m_finalWallsMesh = new Mesh();
			m_finalWallsMesh.name = "DynamicSegFinalWallMesh";
		}
		else
		{
			m_finalWallsMesh.Clear();
		}
		
		// Wall meshes are given no normals, so they are computed after combining.
		m_finalWallsMesh.CombineMeshes(m_wallsCombineArray, true, false);
		m_finalWallsMesh.RecalculateNormals();
		
		m_finalWallsMesh.Optimize();
		
		
		
		// update MeshFilter
		MeshFilter wallsMeshFilter = m_Walls.GetComponent<MeshFilter>();
		
		if (wallsMeshFilter)
		{
			if (Application.isPlaying)
			{
				wallsMeshFilter.mesh = m_finalWallsMesh;
				wallsMeshFilter.mesh.RecalculateBounds();
				
			}
			else
			{
				wallsMeshFilter.sharedMesh = m_finalWallsMesh;
				wallsMeshFilter.sharedMesh.RecalculateBounds();
			}
		}
		
		// update MeshRenderer;
		MeshRenderer wallsRenderer = m_Walls.GetComponent<MeshRenderer>();
		if (wallsRenderer)
		{
			Material mat;
			
			// Any value other than Invisible, Slide included, gets the default wall material.
			switch (wallMaterial)
			{
			case WallMaterial.Slide:
			default:
				mat = assetHolder.GetMaterialTrack(9);
				break;
				
			case WallMaterial.Invisible:
				mat = assetHolder.GetMaterialTrack(8);
				break;
			}
			wallsRenderer.sharedMaterial = mat;
			
		}
		
		
		
		// add collider
		MeshCollider collider = gameObject.GetComponent<MeshCollider>();
		
		if (collider == null)
		{
			collider = gameObject.AddComponent<MeshCollider>();
		}
		
		Stopwatch sw = new Stopwatch();
		
		sw.Start();
		
		collider.sharedMesh = null; // reset. Cache optimisation
		
		// Relies on the MeshFilter that RequireComponent guarantees on this object.
		collider.sharedMesh = meshFilter.sharedMesh;
		
		sw.Stop();
		
		sw = null;
		
		gameObject.isStatic = true;
	}
}
