/*
 * Relays road trigger crossings by cars. Awake creates a child RoadTrigger object and subscribes
 * to its enter and exit events. The handlers re-raise those events as this collider's own events
 * only when the triggering object is an FF_CarGameplay. UpdateTrigger then places and sizes that
 * child, so it relies on Awake having run first.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
[AddComponentMenu("Crazy Cars/Road/Road Collider")]
public class RoadCollider : MonoBehaviour {
  public RoadPiece owner;
  public Mesh m_roadMesh;
  public RoadTrigger trigger;

  public delegate void CollisionEnterDelegate(RoadCollider sender, float fDotProduct);
  public delegate void CollisionExitDelegate(RoadCollider sender, float fDotProduct);

  public event CollisionEnterDelegate CollisionEnterEvent;
  public event CollisionExitDelegate CollisionExitEvent;

  void RoadTriggerEntered( Object triggering, float fDotProduct ) {
    if( triggering is FF_CarGameplay && CollisionEnterEvent != null ) {
      CollisionEnterEvent(this, fDotProduct);
    }
  }

  void RoadTriggerExited( Object triggering, float fDotProduct ) {
    if( triggering is FF_CarGameplay && CollisionExitEvent != null ) {
      CollisionExitEvent(this, fDotProduct);
    }
  }

  void Awake() {
    GameObject go				= new GameObject("RoadTrigger");
    go.transform.parent			= transform;
    trigger						= go.AddComponent<RoadTrigger>();
    trigger.TriggerEnterEvent	+= RoadTriggerEntered;
    trigger.TriggerExitEvent	+= RoadTriggerExited;
  }

  public void UpdateTrigger(Vector3 localPosition, Vector3 forward, Vector3 upwards
                            , float width, float height) {
    // Dropping the vertical part keeps the trigger box upright even where the road slopes.
    forward.y			= 0.0f;

    Quaternion rotation	= Quaternion.LookRotation(forward, upwards);
    // Twice the larger extent; e.g. width 12 and height 3 give a height of 24.
    float triggerHeight	= 2.0f * Mathf.Max (width, height);

    Transform xform			= trigger.transform;
    xform.localPosition		= localPosition;
    xform.localRotation		= rotation;

    trigger.UpdateTrigger(Vector3.zero, width, triggerHeight);
  }
}
