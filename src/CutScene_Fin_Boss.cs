/*
 * Places the object at a fixed start pose. Each frame it then moves forward at 80 units per second
 * with a sine-driven roll, and it is deactivated once its world x falls below -437.
 */
using UnityEngine;

public class CutScene_Fin_Boss : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		gameObject.SetActiveRecursively(true);
		transform.position = new Vector3(183.1648f,31.8714f,668.3586f);
		transform.eulerAngles = new Vector3(0,316.6891f,0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(transform.position.x < -437)
		{
			gameObject.SetActiveRecursively(false);
		}		
		else
		{
			transform.Translate(0,0,Time.deltaTime*80,Space.Self);
			transform.Rotate(0,0,Time.deltaTime*-5,Space.Self);
			transform.eulerAngles = new Vector3(0,316.6891f,20f*Mathf.Sin(0.5f-1f*Time.time));
		}
	}
}
