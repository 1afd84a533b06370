/*
 * Each frame eases smoothFps toward timeScale divided by deltaTime.
 */
using UnityEngine;

namespace lwGUI
{
	// Smoothed frames per second, shown by the HUD
	public class FPS : MonoBehaviour
	{
		public float smoothFps = 0.0f;
		public float m_fSmoothFactor = 0.1f;
		//----------------------------------------------
		void Update()
		{
			if (Time.deltaTime > 0.0f)
			{
				float fFps = Time.timeScale / Time.deltaTime;
				// Zero means no reading yet, so the first reading is taken as is; after that, 60
				// and a reading of 30 give 57 at factor 0.1.
				smoothFps = (smoothFps == 0.0f) ? fFps : Mathf.Lerp(smoothFps, fFps, m_fSmoothFactor);
			}
		}
	}
}
