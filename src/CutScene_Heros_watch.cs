using UnityEngine;


public class CutScene_Heros_watch : MonoBehaviour {
	
	// Use this for initialization
	void Start ()
	{
		animation.Play("Watch");
	}
	
	
	// Update is called once per frame
	void Update ()
	{
	}
}
