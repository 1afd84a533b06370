/*
 * Scripted camera move timed from Start. The camera holds still for 11.2 s, shakes its roll by up
 * to 2 degrees until 13.5 s, then levels out, and from 27 s drifts slowly.
 */
using UnityEngine;

public class CutScene_Fin_Cam : MonoBehaviour
{
	private float fInitTime;
	public float fCurrTime;
	// Use this for initialization
	void Start ()
	{
		fInitTime = Time.time;
		transform.position = new Vector3(-22.2017f,17.375f,877.3468f);
		transform.eulerAngles = new Vector3(0,321.2716f,0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float f = 1f;
		fCurrTime = Time.time;
		if(Time.time> fInitTime + 11.2f)
		{
			if(Time.time < fInitTime + 13.5f)
			{
				transform.eulerAngles = new Vector3(0,321.2716f,2f*Mathf.Sin(20-40*(Time.time + Random.value)));
			}
			else
			{
				transform.eulerAngles = new Vector3(0,321.2716f,0);
				if(Time.time> fInitTime + 27f)
				{
					if(transform.position.y < 20.5f)
					{
						// Rising 0.05 units per second from a height of 17.375, the camera reaches
						// 20.5 after about 62.5 s of drift.
						transform.Translate(Time.deltaTime*0.07f*f,Time.deltaTime*0.05f*f,Time.deltaTime*-0.5f*f);
					}
				}
			}
		}
	}
}
