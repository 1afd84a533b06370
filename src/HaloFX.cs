/*
 * Tints a mesh by writing one colour into every vertex colour. The colour starts as haloColor in
 * Awake and can be changed later through SetColor or SetAlpha.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/FX/Halo")]
public class HaloFX : MonoBehaviour {
	
	public Color haloColor = new Color(1.0f,1.0f,1.0f,0.5f);
	
	private Color[] m_haloVertexColors;
	private Mesh m_haloMesh;
	
	void Awake()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		
		if( meshFilter != null && meshFilter.sharedMesh != null )
		{
			// Reading mesh rather than sharedMesh gives this object its own copy, so the tint does
			// not change other users of the shared mesh.
			m_haloMesh = meshFilter.mesh;
			
			m_haloVertexColors = new Color[m_haloMesh.vertexCount];
			for( int i = 0; i < m_haloMesh.vertexCount; i++ )
			{
				m_haloVertexColors[i] = haloColor;
			}
			
			m_haloMesh.colors = m_haloVertexColors;
		}
		else
		{
			Debug.LogError("No mesh filter on this gameObject!");
			// Without a mesh the component removes itself, so its colour array and mesh are never
			// filled.
			Destroy(this);
		}
	}
	
	void Start ()
	{
	}
	
	void OnDestroy()
	{
		// The mesh copy made in Awake belongs to this component alone.
		if( m_haloMesh != null )
		{
			Destroy(m_haloMesh);
		}
		m_haloVertexColors = null;
		m_haloMesh = null;
	}
	
	public void SetColor( Color color )
	{
		for( int i = 0; i < m_haloVertexColors.Length; i++ )
		{
			m_haloVertexColors[i] = color;
		}
		
		m_haloMesh.colors = m_haloVertexColors;
	}
	
	public void SetAlpha( float fAlpha )
	{
		fAlpha = Mathf.Clamp01( fAlpha );
		// Keeps the RGB of the first vertex, which matches every vertex because all are written
		// with the same colour.
		Color color = m_haloVertexColors[0];
		
		SetColor( new Color( color.r, color.g, color.b, fAlpha ) );
	}
}
