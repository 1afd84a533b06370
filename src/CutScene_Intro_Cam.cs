using UnityEngine;

public class CutScene_Intro_Cam : MonoBehaviour {
	
	// Use this for initialization
	void Start ()
	{
		transform.position = new Vector3(-1912.6f,37.5f,3960.658f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float f = 2;
		if(transform.position.y < 41.5f )
		{
			transform.Translate(Time.deltaTime*-0.05f*f,Time.deltaTime*0.1f*f,Time.deltaTime*-0.12f*f);
		}
	}
}
