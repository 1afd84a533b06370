// Scene content: the "menu" scene.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterMenu()
		{
			Runtime.RegisterScene("menu", () => { });
		}
	}
}
