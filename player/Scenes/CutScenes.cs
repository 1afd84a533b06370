// Scene content: the cut scenes "CutScene_Intro" (before the first conflict, leads on to "Race") and "CutScene_Fin"
// (after the tenth, leads back to "menu"): the camera, sun, rotating sky and actors with the CutScene_* components,
// and the GUI text (TextAppearance) whose Next button ends the scene. Also registers the freemium popup.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterCutScenes()
		{
			Runtime.RegisterScene("CutScene_Intro", BuildCutSceneIntro);
			Runtime.RegisterScene("CutScene_Fin", BuildCutSceneFin);
			Runtime.RegisterResource("GUI/FreemiumPopup", BuildFreemiumPopup);
		}

		static void BuildCutSceneIntro()
		{
			Camera cam = BuildCutSceneCommon("str_cut_intro", "Race");
			cam.gameObject.AddComponent<CutScene_Intro_Cam>();
			GameObject heroes = Obj("Heroes");
			Animation anim = heroes.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = "Watch";
			anim.AddClip(clip, "Watch");
			heroes.AddComponent<CutScene_Heros_watch>();
		}

		static void BuildCutSceneFin()
		{
			Camera cam = BuildCutSceneCommon("str_cut_fin", "menu");
			cam.gameObject.AddComponent<CutScene_Fin_Cam>();
			Obj("Boss").AddComponent<CutScene_Fin_Boss>();
		}

		// The 3D camera (returned), the sun, the sky turning around the scene, and the GUI camera with the text.
		static Camera BuildCutSceneCommon(string sTextId, string sNextScene)
		{
			GameObject camGo = Obj("Camera");
			camGo.tag = "MainCamera";
			camGo.AddComponent<AudioListener>();
			Camera cam = camGo.AddComponent<Camera>();
			GameObject sun = Obj("Sun");
			sun.AddComponent<Light>();
			sun.AddComponent<LensFlare>();
			sun.AddComponent<CutScene_LensFlare>();
			CutScene_SkyRotation sky = Obj("SkyRotation").AddComponent<CutScene_SkyRotation>();
			sky.m_sceneObjectArray = new GameObject[] { Obj("SkyDome"), Obj("Clouds") };

			GameObject gui = Obj("GUI");
			Camera guiCam = GuiCamera("CameraGUI", gui.transform);
			SpriteText label = Text("StoryText", gui.transform);
			label.characterSize = 24f;
			TextAppearance text = label.gameObject.AddComponent<TextAppearance>();
			text.m_cameraGUI = guiCam;
			text.m_sTextId = sTextId;
			text.m_fSpeed = 500f;
			text.m_fSpeedIfTouched = 2000f;
			text.m_sNextRace = sNextScene;
			text.m_nextButton = Button("Next", gui.transform, "str_cut_next");
			return cam;
		}
	}
}
