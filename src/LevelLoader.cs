/*
 * Drives scene changes through an intermediate scene named Loading: when that scene is active, the
 * pending levelName is loaded asynchronously after the game's resources are released. Start treats
 * the current scene as just loaded, with menu as the target, and Unity's OnLevelWasLoaded message
 * repeats the check on each later load. DoLoadLevel clears levelName once it runs, so the next
 * pass through Loading falls back to Race unless a caller sets a name first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour
{
    public string levelName = "menu";
    /// <summary>
    /// Starts at 200 so the first call, made from Start with index 0, is not skipped as a repeat.
    /// </summary>
    private int m_nPreviousLevel = 200;

    void Start()
    {
        levelName = "menu";
        OnLevelWasLoaded(0);
    }

    void OnLevelWasLoaded(int nLevel)
    {
        if (nLevel != m_nPreviousLevel)
        {
            m_nPreviousLevel = nLevel;

            if (Application.loadedLevelName != "Loading" && Application.loadedLevelName != "Race")
            {
                GameSingleton gameSingleton = GameSingleton.Instance;
                if (gameSingleton.loading != null)
                {
                    gameSingleton.loading.StopLoading();
                }
            }

            if (string.IsNullOrEmpty(levelName))
                levelName = "Race";

            if (Application.loadedLevelName == "Loading" && !string.IsNullOrEmpty(levelName))
            {
                StartCoroutine(DoLoadLevel(levelName));
            }
        }
    }

    IEnumerator DoLoadLevel(string sLevelName)
    {
        GameSingleton gameSingleton = GameSingleton.Instance;
        if( gameSingleton.loading != null )
        {
            // The loading screen waits for a click only when the target is Race.
            gameSingleton.loading.StartLoading( sLevelName == "Race" );
        }

        gameSingleton.Cleanup();

        yield return StartCoroutine(gameSingleton.ReleaseLoadedResourcesAsync());

        levelName = string.Empty;

        yield return null;

        yield return Application.LoadLevelAsync(sLevelName);
    }

    public IEnumerator NetworkLoadLevel()
    {
        if (string.IsNullOrEmpty(levelName))
            Debug.LogError("NetworkLoadLevel : this.levelName is null or empty !!!");

        if (Application.loadedLevelName == "Loading" && !string.IsNullOrEmpty(levelName))
        {
            yield return StartCoroutine(DoLoadLevel(levelName));
        }
    }
}
