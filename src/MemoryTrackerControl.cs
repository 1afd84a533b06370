/*
 * Debug scene controller: it cleans up any existing game singleton, releases loaded resources,
 * then shows buttons for taking and comparing memory snapshots until the user chooses to proceed,
 * and then loads the Loading scene. m_bSkipToLoadingScreen both hides the buttons and ends the
 * wait.
 */
using UnityEngine;
using System.Collections;

public class MemoryTrackerControl : MonoBehaviour
{
	bool m_bSkipToLoadingScreen = true;

	void Start()
	{
		StartCoroutine( CleanupAndWaitSkip() );
	}
	
	IEnumerator CleanupAndWaitSkip()
	{
		m_bSkipToLoadingScreen = true;
		
		// Looked up in the scene rather than through Instance, so Cleanup runs only on one that
		// already exists.
		GameSingleton ExistingGameSingleton = (GameSingleton)FindObjectOfType(typeof(GameSingleton));
	    if(ExistingGameSingleton != null)
	    {
	        ExistingGameSingleton.Cleanup();
	    }	
	
		yield return StartCoroutine(GameSingleton.Instance.ReleaseLoadedResourcesAsync());
		
		m_bSkipToLoadingScreen = false;
		
		while(!m_bSkipToLoadingScreen)
		{
			yield return null;
		}
		
		yield return Application.LoadLevelAsync("Loading");
	}
	
	void OnGUI()
	{
		if(!m_bSkipToLoadingScreen)
		{
			GUILayout.BeginVertical();
			if(GUILayout.Button("MemoryTracker snapshot"))
			{
		        MemoryTracker.SnapshotReferenceMemoryState();
			}
			
			if(GUILayout.Button("MemoryTracker compare"))
			{
		        MemoryTracker.CompareMemoryStateToSnapshot();
			}
			
			if(GUILayout.Button("Access GameSingleton"))
			{
				string name = GameSingleton.Instance.gameObject.name;
				Debug.Log(name);
			}
			
			if(GUILayout.Button("Access AssetHolder"))
			{
				string name = AssetHolder.get().name;
				Debug.Log(name);
			}
			
			if(GUILayout.Button("ProceedToLoading"))
			{
				m_bSkipToLoadingScreen = true;
			}
			
			GUILayout.EndVertical();
		}
	}
}
