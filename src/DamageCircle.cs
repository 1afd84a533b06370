/*
 * Builds a pie-shaped fan mesh whose swept angle follows a fill ratio from 0 to 1. Start allocates
 * 18 vertices and 16 triangles around a centre vertex and gives them the foreground colour. When a
 * background sprite is set, the mesh also takes that sprite's material and its UV midpoint.
 * SetRatio then rebuilds the vertex positions through UpdateMesh.
 */
using UnityEngine;


[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]
public class DamageCircle : MonoBehaviour
{
	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;
	
	private Mesh m_Mesh;
	
	// Mesh data
	private Vector3 [] m_Vertices;
	private Vector2 [] m_UVs;
	private Color [] m_Colors;
	private int [] m_Triangles;
	
	public Color m_FGColor = Color.red;
	public PackedSprite m_BGSprite;
	private Material m_Material;
	
	private float m_FillRatio;
	
	// Use this for initialization
	void Start ()
	{
		m_MeshFilter = GetComponent<MeshFilter>();
		m_MeshRenderer = GetComponent<MeshRenderer>();
		
		m_Mesh = new Mesh();
		m_Mesh.name = "DamageCircleMesh";
		
		m_Vertices = new Vector3[18];
		m_UVs = new Vector2[18];
		m_Colors = new Color[18];
		m_Triangles = new int[6 * 8];
		
		Vector2 uvCenter = Vector2.zero;
		if( m_BGSprite != null)
		{
			// Update UVs
			m_BGSprite.UpdateUVs();
			
			// Use same material
			m_Material = m_BGSprite.GetComponent<MeshRenderer>().sharedMaterial;
			
			// Use midpoint of UV.
			Vector2 [] bgUVs = m_BGSprite.GetComponent<MeshFilter>().mesh.uv;
			int n = bgUVs.Length;
			for( int i = 0 ; i < n ; ++i )
			{
				uvCenter += bgUVs[i];
			}
			// The UV centre is the mean of the sprite's mesh UVs, so every vertex samples the same
			// point.
			uvCenter /= n;
		}
		
		for( int i = 0 ; i < 16 ; ++i )
		{
			// Triangle i joins the centre with rim vertices i+2 and i+1.
			m_Triangles[3*i+0] = 0;
			m_Triangles[3*i+1] = i+2;
			m_Triangles[3*i+2] = i+1;
			m_Colors[i] = m_FGColor;
			m_UVs[i] = uvCenter;
		}
		
		m_Colors[16] = m_FGColor;
		m_Colors[17] = m_FGColor;
		
		m_UVs[16] = uvCenter;
		m_UVs[17] = uvCenter;
		
		UpdateMesh();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetRatio( float fRatio )
	{
		// Detect if there is change
		if( ! Mathf.Approximately(fRatio,m_FillRatio) )
		{
			// Clamping comes after the change test, so values outside 0 to 1 still count as
			// changes.
			m_FillRatio = Mathf.Clamp01(fRatio);
			UpdateMesh();
		}
	}
	
	private void UpdateMesh()
	{
		// Sixteen equal steps cover the ratio times 2π; ratio 0.5 gives a π/16 step, with rim
		// vertices from angle 0 to π. Using sine for x and cosine for y starts the fan at the top
		// and sweeps it clockwise.
		float fIncAngle = m_FillRatio * Mathf.PI/8.0f;
		
		m_Vertices[0] = Vector3.zero;
		for( int i = 1 ; i < 18 ; ++i )
		{
			float fAngle = fIncAngle * (i-1);
			m_Vertices[i] = new Vector3(Mathf.Sin(fAngle),Mathf.Cos(fAngle),0.0f);
		}
		
		m_Mesh.vertices = m_Vertices;
		m_Mesh.colors = m_Colors;
		m_Mesh.uv = m_UVs;
		m_Mesh.SetTriangles(m_Triangles,0);
		m_Mesh.Optimize();
		
		m_MeshFilter.mesh = m_Mesh;
		m_MeshRenderer.material = m_Material;
	}
}
