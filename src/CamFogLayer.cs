/*
 * Sets global fog to m_bEnabled only while this camera renders, then restores the previous
 * setting.
 */
using UnityEngine;

public class CamFogLayer : MonoBehaviour 
{
	public bool m_bEnabled = false;
	private bool m_bOldState;
	
	void OnPreRender () 
	{
		m_bOldState = RenderSettings.fog;
		RenderSettings.fog = m_bEnabled;
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = m_bOldState;
	}
}
