/*
 * Wires a set of map buttons to scene loads, each button carrying its own index as data.
 */
using UnityEngine;
using System.Collections;

public class MapMenu : MonoBehaviour {

  public UIActionBtn[] ButtonArray = null;

	// Use this for initialization
	void Start () {
    int buttonCount = ButtonArray.Length;
    for (int i = 0; i < buttonCount; ++i)
    {
      UIActionBtn btn = ButtonArray[i];
      // Each button stores its array index, which LoadTrack maps to a scene name.
      btn.data = i;
      btn.SetValueChangedDelegate(LoadTrack);
    }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

  public void LoadTrack(IUIObject obj)
  {
    UIActionBtn btn = (UIActionBtn)obj;
    int nTrackIndex = (int)btn.data;

    string sTrack;
    // Index 1 loads track_03 and index 2 loads track_04; 0 and any other value fall back to
    // dev_editor.
    switch (nTrackIndex)
    {
      case 1:
        sTrack = "track_03";
        break;
      case 2:
        sTrack = "track_04";
        break;
      default:
      case 0:
        sTrack = "dev_editor";
        break;
    };

    StartCoroutine(LoadLevel(sTrack));
  }

  protected IEnumerator LoadLevel(string scenename)
  {
    // Waits one frame before loading through the game context.
    yield return null;
    GameSingleton.Instance.context.Application_LoadLevel(scenename);
  }
}
