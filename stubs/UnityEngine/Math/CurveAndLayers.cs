// Stand-in for UnityEngine's AnimationCurve, Keyframe and LayerMask (the real engine is not available here): Hermite curves; a fixed layer table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get => m_keys.ToArray();
			set { m_keys = new List<Keyframe>(value ?? new Keyframe[0]); m_keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public int length => m_keys.Count;
		public Keyframe this[int i] => m_keys[i];

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_keys.Count && m_keys[i].time < key.time) i++;
			if (i < m_keys.Count && m_keys[i].time == key.time) return -1;
			m_keys.Insert(i, key);
			return i;
		}
		// The new key gets a smooth tangent from its neighbours (flat at the ends).
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i > 0 && i < m_keys.Count - 1)
			{
				Keyframe p = m_keys[i - 1], n = m_keys[i + 1];
				float s = (n.value - p.value) / (n.time - p.time);
				m_keys[i] = new Keyframe(time, value, s, s);
			}
			return i;
		}

		// Clamped at both ends; cubic Hermite between keys, stepped when a tangent is infinite.
		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
	}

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

		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

		public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? "" : "";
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
