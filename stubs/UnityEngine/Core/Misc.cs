// Stand-in for UnityEngine's attributes, small enums, Screen, SystemInfo and QualitySettings (the real engine is not available here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)] public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
		German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
		Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay fixed at 1024 by 768 in this stub, where Unity reports the current
		/// screen or window size.
		/// </summary>
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool showCursor { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string deviceName => Environment.MachineName;
		/// <summary>
		/// Both memory sizes are fixed numbers in this stub, where Unity reports the device's
		/// actual system and graphics memory in megabytes.
		/// </summary>
		public static int systemMemorySize => 1024;
		public static int graphicsMemorySize => 256;
	}

	public static class QualitySettings
	{
		static int s_level = 3;
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() => s_level;
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(names.Length - 1, index)); }
		public static int vSyncCount { get; set; }
	}
}
