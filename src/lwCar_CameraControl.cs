using UnityEngine;

///<summary>
/// This script controls the camera
///</summary>
[AddComponentMenu("Crazy Cars/Car/Camera Control")]
public class lwCar_CameraControl : MonoBehaviour {
}
