/*
 * Holds one road piece's geometry and path points; position adds localPosition to root's world
 * position, so root must be set before it is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadPiece
{
  public Vector3[]	roadVertices;
  public Vector3[]	roadNormals;
  public Vector3[]	wallVertices;
  public Vector3[]	wallNormals;
  public IList<PathPoint> pathPoints;
  public Transform	root;
  public float		wallHeight;

  public Vector3 localPosition = Vector3.zero;
  public Vector3 position {
    get {
      return root.position + localPosition;
    }
  }
  public Vector3 debugPosition = Vector3.zero;
}
