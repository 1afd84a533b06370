using UnityEngine;

// This script handles the auto size of the camera in order to have the same height on any aspect ratio
[RequireComponent(typeof(Camera))]
public class Camera2D : MonoBehaviour
{
	public static float s_Height = 384;
	public static float s_Width = 512;
	
	void Awake()
	{
		Camera thisCam = GetComponent<Camera>();
		
		s_Height = thisCam.orthographicSize;
		s_Width = (float)Screen.width / Screen.height * thisCam.orthographicSize;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
