/*
 * Refines a polyline by corner cutting. Each pass keeps every edge midpoint and replaces each
 * interior point with a 1/8, 3/4, 1/8 blend of itself and its two neighbours. The three overloads
 * (PathPoint, Vector3 and float) each copy the input, run their private step the requested number
 * of times while swapping between two lists, and return the last list. Both end points are dropped
 * on every pass, so n points become 2n - 3, and after k passes there are (n - 3)·2^k + 3; for
 * example 7 points over 4 passes give 67.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CatmullClarkScheme
{
    /// <summary>
    /// Returns null for fewer than two points. With exactly two, one pass leaves a single midpoint
    /// and the loop then stops on p.Count, so a one-point array is returned.
    /// </summary>
    public static PathPoint[] Subdivide(IList<PathPoint> values, int nSubdivisionCount)
    {
		if(values.Count < 2)
			return null;
		
		List<PathPoint> p = new List<PathPoint>(values);
		List<PathPoint> q = new List<PathPoint>();
		
		for(int i = 0; i < nSubdivisionCount && p.Count >= 2; ++i)
		{
			q.Clear();
			DoCatmullClarkStep_PathPoint(p, ref q);
			// Swapping reuses the previous input list as the next output; it is cleared at the top
			// of the next pass.
			List<PathPoint> tmp = p;
			p = q;
			q = tmp;
		}
		return p.ToArray();
	}
	
	/// <summary>
	/// Only position, roll, width and wall height are blended; tangent, normal and left keep their
	/// defaults, so the basis has to be rebuilt afterwards. After the loop i equals p.Count - 2, so
	/// the final add is the midpoint of the last edge.
	/// </summary>
	private static void DoCatmullClarkStep_PathPoint(IList<PathPoint> p, ref List<PathPoint> q)
	{
		int i = 0;
		for(; i < p.Count - 2; ++i)
		{
			q.Add(new PathPoint() {
				v3Position = 0.5f * p[i].v3Position + 0.5f * p[i+1].v3Position,
				fRollAngle = 0.5f * p[i].fRollAngle + 0.5f * p[i+1].fRollAngle,
				fWidth = 0.5f * p[i].fWidth + 0.5f * p[i+1].fWidth,
				fWallHeight = 0.5f * p[i].fWallHeight + 0.5f * p[i+1].fWallHeight
			});
			
			q.Add(new PathPoint() {
				v3Position = 0.125f * p[i].v3Position + 0.75f * p[i+1].v3Position + 0.125f * p[i+2].v3Position,
				fRollAngle = 0.125f * p[i].fRollAngle + 0.75f * p[i+1].fRollAngle + 0.125f * p[i+2].fRollAngle,
				fWidth = 0.125f * p[i].fWidth + 0.75f * p[i+1].fWidth + 0.125f * p[i+2].fWidth,
				fWallHeight = 0.125f * p[i].fWallHeight + 0.75f * p[i+1].fWallHeight + 0.125f * p[i+2].fWallHeight
			});
		}
		
		q.Add(new PathPoint() {
			v3Position = 0.5f * p[i].v3Position + 0.5f * p[i+1].v3Position,
			fRollAngle = 0.5f * p[i].fRollAngle + 0.5f * p[i+1].fRollAngle,
			fWidth = 0.5f * p[i].fWidth + 0.5f * p[i+1].fWidth,
			fWallHeight = 0.5f * p[i].fWallHeight + 0.5f * p[i+1].fWallHeight
		});
	}
	
    public static Vector3[] Subdivide(IList<Vector3> values, int nSubdivisionCount)
    {
		if(values.Count < 2)
			return null;
		
		List<Vector3> p = new List<Vector3>(values);
		List<Vector3> q = new List<Vector3>();
		
		for(int i = 0; i < nSubdivisionCount && p.Count >= 2; ++i)
		{
			q.Clear();
			DoCatmullClarkStep_Vector3(p, ref q);
			List<Vector3> tmp = p;
			p = q;
			q = tmp;
		}
		return p.ToArray();
	}
	
	private static void DoCatmullClarkStep_Vector3(IList<Vector3> p, ref List<Vector3> q)
	{
		int i = 0;
		for(; i < p.Count - 2; ++i)
		{
			q.Add(0.5f * p[i] + 0.5f * p[i+1]);
			q.Add(0.125f * p[i] + 0.75f * p[i+1] + 0.125f * p[i+2]);
		}
		q.Add(0.5f * p[i] + 0.5f * p[i+1]);
	}
	
    public static float[] Subdivide(IList<float> values, int nSubdivisionCount)
    {
		if(values.Count < 2)
			return null;
		
		List<float> p = new List<float>(values);
		List<float> q = new List<float>();
		
		for(int i = 0; i < nSubdivisionCount && p.Count >= 2; ++i)
		{
			q.Clear();
			DoCatmullClarkStep_Float(p, ref q);
			List<float> tmp = p;
			p = q;
			q = tmp;
		}
		return p.ToArray();
	}
	
	private static void DoCatmullClarkStep_Float(IList<float> p, ref List<float> q)
	{
		int i = 0;
		for(; i < p.Count - 2; ++i)
		{
			q.Add(0.5f * p[i] + 0.5f * p[i+1]);
			q.Add(0.125f * p[i] + 0.75f * p[i+1] + 0.125f * p[i+2]);
		}
		q.Add(0.5f * p[i] + 0.5f * p[i+1]);
	}
}
