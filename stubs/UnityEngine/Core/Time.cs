// Stand-in for UnityEngine's Time (the real engine is not available here): simulated and deterministic, one frame = Runtime.FrameStep.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time, s_fixedTime, s_delta, s_unscaledDelta, s_unscaledTime, s_levelLoadTime;
		internal static double s_realtime;  // in double: Network.time runs on it, and the peers keep step by it
		internal static bool s_inFixed;
		static float s_scale = 1f;

		public static float time => s_inFixed ? s_fixedTime : s_time;
		public static float deltaTime => s_inFixed ? fixedDeltaTime : s_delta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get => s_scale; set => s_scale = Math.Max(0f, value); }
		public static float realtimeSinceStartup => (float)s_realtime;
		public static float timeSinceLevelLoad => time - s_levelLoadTime;
		public static int frameCount { get; private set; }

		// The first frame starts at time 0; later frames advance by the frame step, scaled.
		internal static void BeginFrame(float step)
		{
			s_unscaledDelta = Math.Min(step, maximumDeltaTime);
			s_delta = s_unscaledDelta * s_scale;
			if (frameCount == 0) return;
			s_time += s_delta;
			s_unscaledTime += s_unscaledDelta;
			s_realtime += step;
		}
		internal static void EndFrame() { frameCount++; }

		internal static void Reset()
		{
			s_time = s_fixedTime = s_delta = s_unscaledDelta = s_unscaledTime = s_levelLoadTime = 0f;
			s_realtime = 0;
			s_inFixed = false; s_scale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; frameCount = 0;
		}
	}
}
