/*
 * Turns a kinematic box trigger into enter and exit events for cars. Awake sets up the required
 * Rigidbody and BoxCollider and puts the object on the RoadTrigger layer. The callbacks look for
 * an FF_CarGameplay on the other collider's parent and skip cut-scene cars. They pass along the
 * car's velocity projected on this trigger's forward axis.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Road/Road Trigger")]
[RequireComponent (typeof(BoxCollider), typeof(Rigidbody))]
public class RoadTrigger : MonoBehaviour {
  public BoxCollider  boxTrigger;

  public delegate void TriggerEnterDelegate(Object triggering, float fDotProduct);
  public delegate void TriggerExitDelegate(Object triggering, float fDotProduct);

  public event TriggerEnterDelegate TriggerEnterEvent;
  public event TriggerExitDelegate TriggerExitEvent;

  void Awake() {
    Rigidbody rb	= GetComponent<Rigidbody>() ;

    // Kinematic and gravity-free, so the trigger stays where it is placed and still receives
    // trigger callbacks.
    rb.isKinematic	= true;
    rb.useGravity	= false;

    boxTrigger				= GetComponent<BoxCollider> () ;
    boxTrigger.isTrigger	= true;

    gameObject.layer		= LayerMask.NameToLayer("RoadTrigger");
  }

  void OnTriggerEnter(Collider other) {
    if( TriggerEnterEvent != null ) {
      Transform parentTransform = other.transform.parent;
      // Do not use single character cars to trigger borders (correct recreation or tunnels preventions)
      if( parentTransform != null ) {
        FF_CarGameplay otherCar = parentTransform.GetComponent<FF_CarGameplay>();
        if( otherCar == null || otherCar.bUsedInCutScene ) {
          return;
        }
        // Positive when the car moves along the trigger's forward and negative against it; e.g.
        // velocity (0,0,10) with forward (0,0,1) gives 10.
        float fDotProduct = Vector3.Dot(otherCar.kinematicVelocity, transform.forward);
        TriggerEnterEvent(otherCar, fDotProduct);
      }
    }
  }

  void OnTriggerExit(Collider other) {
    if( TriggerExitEvent != null ) {
      Transform parentTransform = other.transform.parent;
      // Do not use single character cars to trigger borders (correct recreation or tunnels prevention)
      if( parentTransform != null ) {
        FF_CarGameplay otherCar = parentTransform.GetComponent<FF_CarGameplay>() ;
        if( otherCar == null || otherCar.bUsedInCutScene ) {
          return;
        }
        float fDotProduct = Vector3.Dot(otherCar.kinematicVelocity, transform.forward);
        TriggerExitEvent(otherCar, fDotProduct);
      }
    }
  }

  public void UpdateTrigger(Vector3 center, float width, float height) {
    boxTrigger.center	= center;
    // Adds 2 units of margin to width and height and uses a fixed depth of 5; e.g. width 12 and
    // height 24 give size (14, 26, 5).
    boxTrigger.size		= new Vector3(width + 2.0f, height + 2.0f, 5.0f);
  }
}
