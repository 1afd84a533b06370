using UnityEngine;

public class CutScene_LensFlare : MonoBehaviour {
	
	// Use this for initialization
	void Start ()
	{
		transform.eulerAngles = new Vector3(28.3f,127f,40.2f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(Time.deltaTime*1,0,0);
	}
}
