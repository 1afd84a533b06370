/*
 * Static helpers that build road geometry from path points. ComputePathPointBasis must run first,
 * because the vertex and normal methods read each point's tangent, left and normal vectors. The
 * collider methods lay out vertices per path point, either as a grid across the road or as four
 * points shared by two walls and a ceiling, and the triangle methods index into those layouts.
 * ComputeRoadVisualGeom and ComputeSingleStripTriangles build one road strip over interior points
 * only. Array arguments are passed by ref and reallocated only when null or the wrong length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TrackUtils
{
	/// <summary>
	/// Needs at least two points. Inner points take the normalized difference between their two
	/// neighbours as the tangent, and the end points use a one-sided difference.
	/// </summary>
	public static void ComputePathPointBasis(PathPoint[] pathPoints)
	{
		int pathPointCount = pathPoints.Length;
		
		float fRollAngle = pathPoints[0].fRollAngle;
		Vector3 v3Tangent = (pathPoints[1].v3Position - pathPoints[0].v3Position).normalized;
		// Left is tangent × up, rotated by fRollAngle degrees about the tangent, and normal is
		// left × tangent. Heading along +z with no roll gives left (-1,0,0) and normal (0,1,0). A
		// tangent parallel to up makes the cross product zero.
		Vector3 v3Left = Vector3.Cross (v3Tangent, Vector3.up).normalized;
		v3Left = Quaternion.AngleAxis(fRollAngle, v3Tangent) * v3Left;
		Vector3 v3Normal = Vector3.Cross (v3Left, v3Tangent);
		
		pathPoints[0].v3Tangent = v3Tangent;
		pathPoints[0].v3Normal = v3Normal;
		pathPoints[0].v3Left = v3Left;
		
		for (int nIdx = 1; nIdx < pathPointCount - 1; nIdx++)
		{
			fRollAngle = pathPoints[nIdx].fRollAngle;
			v3Tangent = (pathPoints[nIdx + 1].v3Position - pathPoints[nIdx - 1].v3Position).normalized;
			v3Left = Vector3.Cross (v3Tangent, Vector3.up).normalized;
			v3Left = Quaternion.AngleAxis(fRollAngle, v3Tangent) * v3Left;
			v3Normal = Vector3.Cross (v3Left, v3Tangent);

			pathPoints[nIdx].v3Tangent = v3Tangent;
			pathPoints[nIdx].v3Normal = v3Normal;
			pathPoints[nIdx].v3Left = v3Left;
		}
		
		fRollAngle = pathPoints[pathPointCount - 1].fRollAngle;
		v3Tangent = (pathPoints[pathPointCount - 1].v3Position - pathPoints[pathPointCount - 2].v3Position).normalized;
		v3Left = Vector3.Cross (v3Tangent, Vector3.up).normalized;
		v3Left = Quaternion.AngleAxis(fRollAngle, v3Tangent) * v3Left;
		v3Normal = Vector3.Cross (v3Left, v3Tangent);
		
		pathPoints[pathPointCount - 1].v3Tangent = v3Tangent;
		pathPoints[pathPointCount - 1].v3Normal = v3Normal;
		pathPoints[pathPointCount - 1].v3Left = v3Left;
	}

	public static void ComputeRoadColliderVertices (ref Vector3[] vertices, IList<PathPoint> pathPoints, int nSubMeshCount)
	{
		int nPathPointCount = pathPoints.Count;
		
		if (vertices == null || vertices.Length != (nSubMeshCount + 1) * nPathPointCount)
		{
			vertices = new Vector3[(nSubMeshCount + 1) * nPathPointCount];
		}
		
		for (int i = 0; i < nPathPointCount; i++)
		{	
			PathPoint pathPoint = pathPoints[i];
			
			// The collider is 10% wider than the road, at 0.55 of the width on each side.
			float fHalfWidth = 0.55f * pathPoint.fWidth;
			for(int j = 0;j < nSubMeshCount + 1;j++)
			{
				// Row i holds nSubMeshCount + 1 points from the -left edge to the +left edge; with
				// 4 subdivisions the factors are -1, -0.5, 0, 0.5 and 1.
				vertices[i * (nSubMeshCount + 1) + j] = pathPoint.v3Position + pathPoint.v3Left * fHalfWidth * (2.0f * j / nSubMeshCount - 1.0f);
			}
		}
	}

	public static void ComputeRoadColliderNormals (ref Vector3[] normals, IList<PathPoint> pathPoints, int nSubMeshCount)
	{
		int nPathPointCount = pathPoints.Count;
		if (normals == null || normals.Length != (nSubMeshCount + 1) * nPathPointCount)
		{
			normals = new Vector3[(nSubMeshCount + 1) * nPathPointCount];
		}
		
		for (int i = 0; i < nPathPointCount; i++)
		{
			PathPoint pathPoint = pathPoints[i];
			
			for(int j = 0;j < nSubMeshCount + 1;j++)
			{
				// Each row is flat: every vertex in it takes that path point's normal.
				normals[i * (nSubMeshCount + 1) + j] = pathPoint.v3Normal;
			}
		}
	}
	
	public static void ComputeRoadColliderTriangles (ref int[] triangles, int nPathPointCount, int nSubMeshIdx, int nSubMeshCount)
	{
		// Uses every path point, so there are count - 1 quads; with no points it returns and
		// leaves triangles as it was passed in.
		int nTrianglesCount = nPathPointCount - 1;
		if (nTrianglesCount < 0)
		{
			return;
		}
		
		if (triangles == null || triangles.Length != 6 * nTrianglesCount)
		{
			triangles = new int[6 * nTrianglesCount];
		}
		
		for (int i = 0; i < nTrianglesCount; i++)
		{
			int i6 = 6 * i;
			// Covers only column nSubMeshIdx of the grid, whose row stride is nSubMeshCount + 1;
			// with 4 subdivisions, column 1 of row 0 gives (1,2,6) and (6,2,7).
			triangles[i6] = nSubMeshIdx + (nSubMeshCount + 1) * i;
			triangles[i6 + 1] = nSubMeshIdx + (nSubMeshCount + 1) * i + 1;
			triangles[i6 + 2] = nSubMeshIdx + (nSubMeshCount + 1) * i + (nSubMeshCount + 1);
			
			triangles[i6 + 3] = nSubMeshIdx + (nSubMeshCount + 1) * i+ (nSubMeshCount + 1);
			triangles[i6 + 4] = nSubMeshIdx + (nSubMeshCount + 1) * i + 1;
			triangles[i6 + 5] = nSubMeshIdx + (nSubMeshCount + 1) * i + (nSubMeshCount + 2);
		}
	}
	
	public static void ComputeRoadVisualGeom (ref Vector3[] vertices, ref Vector3[] normals, ref Vector4[] tangents, ref Vector2[] uv, ref Vector2[] uv2, IList<PathPoint> pathPoints, float uvRepeatU, float uvRepeatV, int nSubMeshIdx, int nSubMeshCount)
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
		if (uv == null || uv.Length != 2 * (nPathPointCount - 2))
		{
			uv = new Vector2[2 * (nPathPointCount - 2)];
		}
		if (uv2 == null || uv2.Length != 2 * (nPathPointCount - 2))
		{
			uv2 = new Vector2[2 * (nPathPointCount - 2)];
		}
		
		// V reaches exactly uvRepeatV on the last row, index count - 3, which needs more than
		// three points for a nonzero divisor.
		float fUVDeltaV = uvRepeatV / (nPathPointCount - 3);
		
		for (int nIdx = 0; nIdx < nPathPointCount - 2; nIdx++)
		{
			// Skips the first and last path points, matching the tunnel strip layout.
			PathPoint pathPoint = pathPoints[nIdx + 1];
			
			float fHalfWidth = 0.5f * pathPoints[nIdx + 1].fWidth;
			
			Vector3 v3Position = pathPoint.v3Position;				
			Vector3 v3Tangent = pathPoint.v3Tangent;
			Vector3 v3Left = pathPoint.v3Left;
			Vector3 v3Normal = pathPoint.v3Normal;
			
			// U is each edge's distance from the centreline times uvRepeatU / 20, so the two
			// halves of the road mirror the texture. With 4 strips, a half-width of 10 and a
			// repeat of 3, strip 0 has U 1.5 at its outer edge and 0.75 at its inner edge.
			Vector2 v2UV = new Vector2(Mathf.Abs((-2.0f * nSubMeshIdx / nSubMeshCount + 1.0f) * fHalfWidth * uvRepeatU / 20.0f), nIdx * fUVDeltaV);
			Vector2 v2UV2 = new Vector2(Mathf.Abs((-2.0f * (nSubMeshIdx + 1) / nSubMeshCount + 1.0f) * fHalfWidth * uvRepeatU / 20.0f), nIdx * fUVDeltaV);
			uv[2 * nIdx] = v2UV;
			uv[2 * nIdx + 1] = v2UV2;
			
			// uv2 uses the same mapping clamped to 0..1, so 1.5 becomes 1.
			v2UV.x = Mathf.Clamp01(v2UV.x);
			v2UV2.x = Mathf.Clamp01(v2UV2.x);
			uv2[2 * nIdx] = v2UV;
			uv2[2 * nIdx + 1] = v2UV2;
			
			normals[2 * nIdx] = v3Normal;		
			normals[2 * nIdx + 1] = v3Normal;
			
			// A w of 1 sets the bitangent sign for every vertex.
			Vector4 v4Tangent = new Vector4(v3Tangent.x, v3Tangent.y, v3Tangent.z, 1.0f);
			tangents[2 * nIdx] = v4Tangent;		
			tangents[2 * nIdx + 1] = v4Tangent;
			
			// Edge factors run from -1 to +1 across the strips, as in the collider grid but at the
			// plain half-width.
			vertices[2 * nIdx] = v3Position + v3Left * fHalfWidth * (2.0f * nSubMeshIdx / nSubMeshCount - 1.0f);		
			vertices[2 * nIdx + 1] = v3Position + v3Left * fHalfWidth * (2.0f * (nSubMeshIdx + 1) / nSubMeshCount - 1.0f);
		}
	}
	
	public static void ComputeSingleStripTriangles (ref int[] triangles, int nVerticesCount)
	{
		// Vertices form rows of two, so 10 vertices give 4 quads and 24 indices; fewer than two
		// vertices returns without touching triangles.
		int nTrianglesCount = nVerticesCount / 2 - 1;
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

	public static void ComputeWallColliderVerticesNormals (ref Vector3[] vertices, ref Vector3[] normals, IList<PathPoint> pathPoints, int nSubMeshCount)
	{
		int pathPointCount = pathPoints.Count;
		
		if (vertices == null || vertices.Length != 4 * pathPointCount)
		{
			vertices = new Vector3[4 * pathPointCount];
		}
		if (normals == null || normals.Length != 4 * pathPointCount)
		{
			normals = new Vector3[4 * pathPointCount];
		}
		
		for (int i = 0; i < pathPointCount; i++)
		{	
			PathPoint pathPoint = pathPoints[i];

			// The walls stand at the road edges and reach 2 units below the path and 1.5 times
			// wallHeight above it.
			float halfWidth = (1.0f * 1) * pathPoint.fWidth * 0.5f;
			float wallHeight = pathPoint.fWallHeight * 1.5f;
			
			// For each point, 4i and 4i+1 are the bottom and top on the -left side, and 4i+2 and
			// 4i+3 are the same on the +left side. Each wall's normals face across the road.
			Vector3 v3P = pathPoint.v3Position - pathPoint.v3Left * halfWidth;
			vertices[4 * i] = v3P - 2.0f * pathPoint.v3Normal;			
			vertices[4 * i + 1] = v3P + wallHeight * pathPoint.v3Normal;			
			normals[4 * i] = pathPoint.v3Left;
			normals[4 * i + 1] = pathPoint.v3Left;
			
			Vector3 v3Q = pathPoint.v3Position + pathPoint.v3Left * halfWidth;
			vertices[4 * i + 2] = v3Q - 2.0f * pathPoint.v3Normal;
			vertices[4 * i + 3] = v3Q + wallHeight * pathPoint.v3Normal;			
			normals[4 * i + 2] = -pathPoint.v3Left;
			normals[4 * i + 3] = -pathPoint.v3Left;
		}
	}
	
	public static void ComputeWallColliderTriangles (ref int[] triangles, int nPathPointCount, bool side)
	{
		int nTrianglesCount = nPathPointCount - 1;
		if (nTrianglesCount < 0)
		{
			return;
		}
		
		if (triangles == null || triangles.Length != 6 * nTrianglesCount)
		{
			triangles = new int[6 * nTrianglesCount];
		}
		
		// side true stitches the -left wall from 4i and 4i+1 to the next row's 4i+4 and 4i+5. side
		// false stitches the +left wall from 4i+2, 4i+3, 4i+6 and 4i+7, each with its own winding.
		if (side)
		{
			for (int i = 0; i < nTrianglesCount; i++)
			{
				int i6 = 6 * i;
				triangles[i6] = 4 * i;
				triangles[i6 + 1] = 4 * i + 4;
				triangles[i6 + 2] = 4 * i + 1;
				
				triangles[i6 + 3] = 4 * i + 1;
				triangles[i6 + 4] = 4 * i + 4;
				triangles[i6 + 5] = 4 * i + 5;
			}
		}
		else
		{
			for (int i = 0; i < nTrianglesCount; i++)
			{
				int i6 = 6 * i;
				triangles[i6] = 4 * i + 3;
				triangles[i6 + 1] = 4 * i + 6;
				triangles[i6 + 2] = 4 * i + 2;
				
				triangles[i6 + 3] = 4 * i + 6;
				triangles[i6 + 4] = 4 * i + 3;
				triangles[i6 + 5] = 4 * i + 7;
			}
		}
	}
	
	public static void ComputeCeilingColliderTriangles (ref int[] triangles, int nPathPointCount)
	{
		int nTrianglesCount = nPathPointCount - 1;
		if (nTrianglesCount < 0)
		{
			return;
		}
		
		if (triangles == null || triangles.Length != 6 * nTrianglesCount)
		{
			triangles = new int[6 * nTrianglesCount];
		}
		
		for (int i = 0; i < nTrianglesCount; i++)
		{
			int i6 = 6 * i;
			// Joins the two wall tops (4i+1 and 4i+3) to the next row's tops, which puts a ceiling
			// at wall-top height over the same vertex array.
			triangles[i6] = 4 * i + 3;
			triangles[i6 + 1] = 4 * i + 1;
			triangles[i6 + 2] = 4 * i + 5;
			
			triangles[i6 + 3] = 4 * i + 5;
			triangles[i6 + 4] = 4 * i + 7;
			triangles[i6 + 5] = 4 * i + 3;
		}
	}
}
