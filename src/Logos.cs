/*
 * Shows a sequence of logo sprites, then loads the next scene. Awake hides every sprite. Start
 * either skips straight to the next scene or runs ShowLogos, which reveals each sprite in turn and
 * finally calls LoadNextScene. Each logo stays up for a minimum delay and until save data has
 * loaded, so the shared game context is ready before leaving.
 */
using System.Collections;
using UnityEngine;

public class Logos : MonoBehaviour
{
  public string m_sNextScene = "VideoPCTrailer";
  public string m_sNextScene_iOS = "VideoIOSTrailer";

  public bool m_bIsPartnerLogo = false;
  public Sprite[] m_sprites = null;

  void Awake()
  {
    if (GameContext.MOBILE_VERSION)
    {
      Screen.orientation = ScreenOrientation.AutoRotation;
    }

    // Switch off Logo
    foreach (Sprite sp in m_sprites)
    {
      sp.gameObject.renderer.enabled = false;
    }
  }

  private void Start()
  {
    // A partner-logo instance is skipped entirely in builds that are not partner builds.
    if (m_bIsPartnerLogo && !lwBuildSettings.IsPartnerBuild())
    {
      LoadNextScene();
    }
    else
    {
      StartCoroutine(ShowLogos(3.0f));
    }
  }

  private IEnumerator ShowLogos(float fDelay)
  {
    GameContext gameCtx = GameSingleton.Instance.context;

    //Make sure all Logo are OFF
    foreach (Sprite sp in m_sprites)
    {
      sp.gameObject.renderer.enabled = false;
    }

    int nSpriteCount = m_sprites.Length;

    for (int i = 0; i < nSpriteCount; ++i)
    {
      Sprite sp = m_sprites[i];

      if (m_bIsPartnerLogo)
      {
        // Partner logos get their texture from an external source before they are shown.
        yield return StartCoroutine(lwTools.LoadTextureFromExternal(sp, "LogoPartner"));
      }

      sp.gameObject.renderer.enabled = true;

      float fTime = 0.0f;
      // A key press ends the wait early by setting the timer to the delay, but the loop still
      // holds until save data is loaded.
      while (fTime < fDelay || !gameCtx.IsSaveDataLoaded())
      {
        if (Input.anyKeyDown)
        {
          fTime = fDelay;
        }

        fTime += Time.deltaTime;
        yield return null;
      }

      // Switch off Logo
      if (i < nSpriteCount - 1)
      {
        sp.gameObject.renderer.enabled = false;
      }
    }

    LoadNextScene();
  }

  private void LoadNextScene()
  {
    if (GameContext.MOBILE_VERSION)
    {
      Screen.orientation = ScreenOrientation.AutoRotation;
    }

    GameContext gameCtx = GameSingleton.Instance.context;

    if (gameCtx != null)
    {
      string sLevelToload = GameContext.MOBILE_VERSION ? m_sNextScene_iOS : m_sNextScene;
      // Only the exact name menu goes through the context's loader; other scenes use
      // Application.LoadLevel, and nothing loads while the context is null.
      if (sLevelToload == "menu")
      {
        gameCtx.Application_LoadLevel(sLevelToload);
      }
      else
      {
        Application.LoadLevel(sLevelToload);
      }
    }
  }
}
