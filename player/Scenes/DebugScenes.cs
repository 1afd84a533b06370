// Scene content of the debug and test screens, each a scene of its own started by naming it: the memory
// tracker, the shader lister (with a road and a car to list), the app-store page test and the explosion demo.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterDebugScenes()
		{
			Runtime.RegisterScene("MemoryTracker", () => Obj("MemoryTracker").AddComponent<MemoryTrackerControl>());
			Runtime.RegisterScene("ShaderLister", BuildShaderLister);
			Runtime.RegisterScene("TestOpenAppStorePage", () => Obj("TestOpenAppStorePage").AddComponent<TestOpenAppStorePage>());
			Runtime.RegisterScene("demoGUI", () => Obj("demoGUI").AddComponent<demoGUI>().explosions = AssetHolder.get().m_explosionArray);
		}

		static void BuildShaderLister()
		{
			GameObject lister = Obj("ShaderLister");
			lister.AddComponent<ShaderLister>();
			foreach (string sName in new string[] { "Road:Diffuse", "Car:Mobile/Diffuse" })
			{
				string[] part = sName.Split(':');
				MeshRenderer renderer = Obj(part[0], lister.transform).AddComponent<MeshRenderer>();
				renderer.sharedMaterial = new Material(Shader.Find(part[1])) { name = part[0] + "Mat" };
			}
		}
	}
}
