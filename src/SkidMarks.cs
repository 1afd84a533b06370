/*
 * Keeps a ring buffer of skid sections and rebuilds one shared mesh of quads from them. Callers
 * chain a track by passing the index AddSkidMark returned last time, or -1 to start a new track.
 * Each call stores one section and flags the mesh as changed. LateUpdate then rebuilds the whole
 * mesh at most once per frame. It joins each section to its predecessor with a quad and fades
 * older quads out through vertex alpha.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class Skidmarks : MonoBehaviour {
	/// <summary>
	/// Capacity of the ring buffer; once more marks than this have been added, new marks overwrite
	/// the oldest slots.
	/// </summary>
	public int maxMarks = 1024;
	/// <summary>
	/// Lift along the surface normal so the mark sits just above the ground.
	/// </summary>
	public float groundOffset = 0.02f;
	public float minDistance = 0.1f;
	
	Mesh m_Mesh;
	
	int indexShift;
	/// <summary>
	/// Running count of all marks ever added, never wrapped; the slot for the next mark is numMarks
	/// % maxMarks.
	/// </summary>
	int numMarks;
	markSection[] skidmarks;
	/// <summary>
	/// Set by AddSkidMark and cleared by LateUpdate, so many marks in one frame cost a single mesh
	/// rebuild.
	/// </summary>
	bool updated;
		
	void OnDestroy () 
	{
		Object.Destroy(m_Mesh);
		m_Mesh = null;
		for(int m = 0; m < maxMarks; m++) {
			skidmarks[m] = null;
		}
		skidmarks = null;
	}
	
	
	void Awake()
	{
		// Every section is allocated up front and then reused, so adding marks allocates nothing.
		skidmarks = new markSection[maxMarks];
		for(int m = 0; m < maxMarks; m++) {
			skidmarks[m] = new markSection();
		}
		
		m_Mesh = new Mesh();
		m_Mesh.name = "SkidmarksMesh";
		GetComponent<MeshFilter>().sharedMesh = m_Mesh;
	}

	/// <summary>
	/// Intensity above 1 is clamped to 1. A negative intensity stores nothing and returns -1, which
	/// makes the caller's next mark start a new track.
	/// </summary>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, float width, int lastIndex)
	{
		if( intensity > 1.0f ) {
			intensity = 1.0f;
		}
		if( intensity < 0 ) {
			return -1;
		}
		
		// add new mark
		markSection mark = skidmarks[numMarks % maxMarks];
		mark.pos = pos + normal * groundOffset;
		mark.normal = normal;
		mark.intensity = intensity;
		mark.lastIndex = lastIndex;
		
		if( lastIndex != -1 ) {
			// closure with last mark
			markSection lastMark = skidmarks[lastIndex % maxMarks];
			
			// now we can set up the mark normal and it's side offsets
			Vector3 dir = mark.pos - lastMark.pos;
			// The side direction is perpendicular to both the travel direction and the surface
			// normal, so the quad edges lie across the track on the ground.
			Vector3 newsidedir = Vector3.Cross(dir, normal).normalized;
			
			// set up the quad sides offsets
			mark.posl = mark.pos + newsidedir * width * 0.5f;
			mark.posr = mark.pos - newsidedir * width * 0.5f;
			mark.tangent = new Vector4(newsidedir.x, newsidedir.y, newsidedir.z, 1);
			// A mark that began a track had no predecessor to give it a direction, so its tangent
			// and sides are filled in now from this mark's direction, around its own position.
			if( lastMark.lastIndex == -1 ) {
				// no side offset info for previous mark, can set it up now
				lastMark.tangent = mark.tangent;
				lastMark.posl = lastMark.pos + newsidedir * width * 0.5f;
				lastMark.posr = lastMark.pos - newsidedir * width * 0.5f;
			}
		}
		
		// increase total
		numMarks++;
		updated = true;
		// Returns the running index; the first call ever returns 0, and the 1030th call with
		// maxMarks 1024 returns 1029, which lives in slot 5.
		return numMarks - 1;
	}
	
	public virtual void LateUpdate()
	{
		if( updated ) {
			updated = false;
			
			// update mesh
			m_Mesh.Clear();
			
			// how many quads in this mesh
			int nsections = 0;
			// This first pass only counts quads so the arrays can be sized exactly; a section
			// counts when it has a predecessor that has not yet been overwritten.
			for(int n = 0; n < numMarks && n < maxMarks; n++) {
				if( skidmarks[n].lastIndex != -1 && skidmarks[n].lastIndex > numMarks - maxMarks ) {
					nsections++;
				}
			}
			
			/// set up mesh arrays
			Vector3[] verts = new Vector3[nsections * 4];
			Vector3[] normals = new Vector3[nsections * 4];
			Vector4[] tangents = new Vector4[nsections * 4];
			Color[] colours = new Color[nsections * 4];
	        Vector2[] uvs = new Vector2[nsections * 4];
	        int[] triangles = new int[nsections * 6];
			
			nsections = 0;
			for(int n = 0; n < numMarks && n < maxMarks; n++) {
				// add to mesh
				if( skidmarks[n].lastIndex != -1 && skidmarks[n].lastIndex > numMarks - maxMarks  ) {
					markSection curmark = skidmarks[n];					
					markSection lastmark = skidmarks[curmark.lastIndex % maxMarks];
					
					verts[nsections * 4 + 0] = lastmark.posl;
					verts[nsections * 4 + 1] = lastmark.posr;
					verts[nsections * 4 + 2] = curmark.posl;
					verts[nsections * 4 + 3] = curmark.posr;
					
					normals[nsections * 4 + 0] = lastmark.normal;
					normals[nsections * 4 + 1] = lastmark.normal;
					normals[nsections * 4 + 2] = curmark.normal;
					normals[nsections * 4 + 3] = curmark.normal;
					
					tangents[nsections * 4 + 0] = lastmark.tangent;
					tangents[nsections * 4 + 1] = lastmark.tangent;
					tangents[nsections * 4 + 2] = curmark.tangent;
					tangents[nsections * 4 + 3] = curmark.tangent;
					
					// Alpha ramps from 0 for the oldest surviving links to 1 for the newer half.
					// With maxMarks 1024 and numMarks 2000 the range is 976 to 1488, so lastIndex
					// 1232 gives 0.5.
					float fade = Mathf.InverseLerp(numMarks - maxMarks , numMarks - (maxMarks / 2), curmark.lastIndex);
					
					colours[nsections * 4 + 0] = new Color(0, 0, 0, lastmark.intensity * fade);
					colours[nsections * 4 + 1] = new Color(0, 0, 0, lastmark.intensity * fade);
					colours[nsections * 4 + 2] = new Color(0, 0, 0, curmark.intensity * fade);
					colours[nsections * 4 + 3] = new Color(0, 0, 0, curmark.intensity * fade);

					// U runs across the track and V from the previous mark to this one, so each
					// quad maps the full texture.
					uvs[nsections * 4 + 0] = new Vector2(0, 0);
					uvs[nsections * 4 + 1] = new Vector2(1, 0);
					uvs[nsections * 4 + 2] = new Vector2(0, 1);
					uvs[nsections * 4 + 3] = new Vector2(1, 1);
						
					// Indices are stored out of order, giving triangles (0,2,1) and (2,3,1); this
					// winding decides which side of the quad is its front.
					triangles[nsections * 6 + 0] = (nsections * 4) + 0;
					triangles[nsections * 6 + 2] = (nsections * 4) + 1;
					triangles[nsections * 6 + 1] = (nsections * 4) + 2;
					
					triangles[nsections * 6 + 3] = (nsections * 4) + 2;
					triangles[nsections * 6 + 5] = (nsections * 4) + 1;
					triangles[nsections * 6 + 4] = (nsections * 4) + 3;
					
					nsections++;
				}
			}
			
			// apply arrays to mesh
			m_Mesh.vertices = verts;
			m_Mesh.normals = normals;
			m_Mesh.tangents = tangents;
			m_Mesh.triangles = triangles;
			m_Mesh.colors = colours;
			m_Mesh.uv = uvs;
		}
		
	}

	// private class definitions
	private class markSection {
		public Vector3 pos = Vector3.zero;				// world position
		public Vector3 normal = Vector3.zero;			// surface normal at skidmark
		public Vector4 tangent = Vector4.zero;			// tangent at skidmark (incl. sidedness)
		public Vector3 posl = Vector3.zero;				// left position
		public Vector3 posr = Vector3.zero;				// right position
		public float intensity = 0;						// skid intensity (0..1)
		/// <summary>
		/// Running index of the predecessor mark, or -1 for the first mark of a track.
		/// </summary>
		public int lastIndex = 0;						// last index	for continuous skidding
	};
	
}//class Skidmarks
