/*
 * Draws two columns of IMGUI buttons, one for each explosion prefab, and spawns the clicked prefab
 * at (0, 2, 0) with no rotation.
 */
using UnityEngine;

public class demoGUI : MonoBehaviour
{		
		
	/// <summary>
	/// The array is split in half with Length/2 rounding down, so with 5 entries indices 0–1 go
	/// left and 2–4 go right.
	/// </summary>
	public GameObject[] explosions;

	// Rendering
	void OnGUI ()
	{
		// Left
		for (int i = 0; i < explosions.Length/2; i++) {
			GUI.color = new Color (1f, 0.75f, 0.5f);
			if (GUI.Button (new Rect (10, 10 + (i * 30), 100, 20), explosions [i].name)) {									
				Instantiate (explosions [i], new Vector3 (0, 2, 0), Quaternion.identity);	
			}
		}
		
		// Right		
		for (int i = explosions.Length/2, j=0; i < explosions.Length; i++, j++) {
			GUI.color = new Color (1f, 0.75f, 0.5f);
			if (GUI.Button (new Rect (Screen.width - 120, 10 + (j * 30), 100, 20), explosions [i].name)) {					
 				Instantiate (explosions [i], new Vector3 (0, 2, 0), Quaternion.identity);		
			}
		}
		
		
	}
}
