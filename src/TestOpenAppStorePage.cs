/*
 * Draws a centred test screen with three controls. A text field takes an app ID, an Open button
 * passes the typed text to the app-store page call, and a Quit button ends the application.
 */
using UnityEngine;

public class TestOpenAppStorePage : MonoBehaviour
{
	//##########################################################v	#################
	
	private string m_sAppID = string.Empty;


	//##############################################################################
	
	void OnGUI()
    {
		float fCenterX = Screen.width * 0.5f;
		float fCenterY = Screen.height * 0.5f;
		
        //##############################################################################
		float fWidth = 200;
        float fHeight = 50;
		// The text field is 200 by 50 and centred on screen; the Open button sits to its right,
		// 100 wide, and Quit sits directly below it.
		m_sAppID = GUI.TextField(new Rect(fCenterX - fWidth*0.5f, fCenterY - fHeight*0.5f, fWidth, fHeight), m_sAppID);
		if (GUI.Button(new Rect(fCenterX + fWidth*0.5f, fCenterY - fHeight*0.5f, fHeight*2, fHeight), "Open"))
		{
			TallariaSDKBinding.OpenAppStorePage(m_sAppID);
		}
		if (GUI.Button(new Rect(fCenterX - fWidth*0.5f, fCenterY + fHeight*0.5f, fWidth, fHeight), "Quit"))
		{
			Application.Quit();
		}
	}
}
