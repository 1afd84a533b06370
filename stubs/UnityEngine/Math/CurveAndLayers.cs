// Stand-in for UnityEngine's AnimationCurve, Keyframe and LayerMask (the real engine is not available here): Hermite curves; a fixed layer table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own layers (every name the game code asks for).
		static readonly string[] s_names = BuildNames();
		static string[] BuildNames()
		{
			string[] n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			string[] own = { "Road", "Walls", "Decor", "AI", "Shoot", "EnemyShoot", "ShootEnemy", "Truck", "Ghost", "GUI", "GUIPersp", "PlayerCarRenderer", "PlayerTrigger", "RoadTrigger" };
			for (int i = 0; i < own.Length; i++) n[8 + i] = own[i];
			return n;
		}

		int m_Mask;
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

		public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_names, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string s in layerNames)
			{
				int l = NameToLayer(s);
				if (l != -1) mask |= 1 << l;
			}
			return mask;
		}
	}
}
