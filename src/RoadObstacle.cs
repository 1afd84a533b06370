/*
 * Presents an obstacle as a sphere for the UnitySteer obstacle interfaces, and its visibility
 * follows the component's enabled state. UpdateObstacle stores the centre in path space, with x as
 * the lane index and z as the global path index.
 */
using UnityEngine;
using UnitySteer.Helpers;

[AddComponentMenu("Crazy Cars/Road/Obstacle")]
public class RoadObstacle : MonoBehaviour, IObstacle, ISphericalObstacle {
  public Obstacle	type;

  public bool isVisible { get; private set; }

  public float radius { get; private set; }
  public Vector3 center { get; private set; }

  GameObject IObstacle.gameObject {
    get {
      return gameObject;
    }
  }

  void Awake() {
    center	= Vector3.zero;
    radius	= 0.0f;
  }

  void OnEnable() {
    isVisible	= true;
  }

  void OnDisable() {
    isVisible	= false;
  }

  public void UpdateObstacle(float fGlobalPathIndex, float fLaneIndex, float fRadius) {
    center		= new Vector3(fLaneIndex,0, fGlobalPathIndex);
    radius		= fRadius;
  }
}
