// Stand-in for the Unity player loop (the real engine is not available here): object registry, lifecycle, frame loop, scenes; the player's hooks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Runtime
	{
		public static float FrameStep = 1f / 30f;
		public static bool QuitRequested;

		internal static int s_assetScope;
		internal static bool s_building;
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<(string name, Action build)> s_scenes = new List<(string, Action)>();
		internal static readonly Dictionary<string, Func<Object>> s_resources = new Dictionary<string, Func<Object>>();
		static int s_pendingLevel = -1;
		static AsyncOperation s_pendingOp;

		class Invocation { public MonoBehaviour mb; public string name; public float time, repeat; }

		// ---- the player's hooks ----
		public static void RegisterScene(string name, Action build) { s_scenes.Add((name, build)); }
		public static void RegisterResource(string path, Func<Object> load) { s_resources[path] = load; }
		public static IDisposable AssetScope() { s_assetScope++; return new Scope(); }
		sealed class Scope : IDisposable { bool m_done; public void Dispose() { if (!m_done) { m_done = true; s_assetScope--; } } }

		public static void Boot(string firstScene)
		{
			int i = Application.SceneIndex(firstScene);
			if (i < 0) Debug.LogError("Boot: unknown scene " + firstScene); else LoadScene(i, false);
		}

		public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
		public static void Wait(float gameSeconds) { Frames(Math.Max(1, (int)Math.Ceiling(gameSeconds / FrameStep - 1e-4))); }

		// While the player waits for a typed command: one frame if the other players have run past this one (Network.time is
		// one clock for all, and a Unity player runs all along); false if there is none to run.
		public static bool Follow()
		{
			if (QuitRequested || !Network.Behind_Internal) return false;
			Frame();
			return true;
		}

		public static void Frame()
		{
			Network.KeepStep_Internal();
			Time.BeginFrame(FrameStep);
			Try(Network.Update_Internal);
			Input.BeginFrame();
			RunStarts();
			while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time)
			{
				Time.s_fixedTime += Time.fixedDeltaTime;
				Time.s_inFixed = true;
				RunStarts();
				ForEach("FixedUpdate");
				Try(() => Physics.Simulate_Internal(Time.fixedDeltaTime));
				Coroutine.Resume(Coroutine.Phase.Fixed);
				Time.s_inFixed = false;
			}
			RunStarts();
			ForEach("Update");
			RunInvokes();
			Coroutine.Resume(Coroutine.Phase.Update);
			RunStarts();
			ForEach("LateUpdate");
			GUI.BeginPass();
			// Each running behaviour gets one OnGUI call per frame in this stub, whereas Unity
			// calls OnGUI several times a frame: at least once for layout and once for repaint,
			// plus once per input event.
			ForEach("OnGUI");
			GUI.EndPass();
			Coroutine.Resume(Coroutine.Phase.EndOfFrame);
			ProcessDestroyQueue();
			if (s_pendingLevel >= 0) LoadScene(s_pendingLevel, true);
			Time.EndFrame();
			Network.EndFrame_Internal();
		}

		public static void Reset()
		{
			Try(Network.Reset_Internal);
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && go.transform.parent == null && !go.m_isAsset) DestroyNow(go);
			s_behaviours.Clear(); s_startQueue.Clear(); s_destroyQueue.Clear(); s_invokes.Clear(); Coroutine.s_all.Clear();
			s_pendingLevel = -1; s_pendingOp = null; s_building = false;
			Application.s_level = -1; Application.s_levelName = "";
			QuitRequested = false;
			Time.Reset(); Input.Reset(); PlayerPrefs.Unload(); GUI.Reset();
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && !go.m_isAsset) yield return go;
		}

		// ---- registry ----
		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { if (!mb.gameObject.m_isAsset) s_behaviours.Add(mb); }

		internal static Object[] FindObjects(Type type, bool all)
		{
			var list = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || (!all && (go.m_isAsset || !go.activeInHierarchy))) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			var arr = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			list.CopyTo(arr);
			return arr;
		}

		// ---- lifecycle ----
		static void Try(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
		static object Call(MonoBehaviour mb, string name)
		{
			var m = Messages.Find(mb.GetType(), name, 0);
			return m == null ? null : Messages.InvokeArgs(mb, m, null);
		}
		static bool Running(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.IsLive && mb.m_gameObject.activeInHierarchy;

		static void ForEach(string message)
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (mb.m_started && Running(mb)) Call(mb, message);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && s_startQueue.Count > 0; pass++)
			{
				List<MonoBehaviour> list = s_startQueue;
				s_startQueue = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in list) StartOne(mb);
			}
		}
		static void StartOne(MonoBehaviour mb)
		{
			if (mb.m_started || !mb.m_awoken || !Running(mb)) return;
			mb.m_started = true;
			if (Call(mb, "Start") is IEnumerator e) Coroutine.Start(mb, e, "Start");
		}

		// An object's Start runs before the object takes its first network message (an RPC or a state from another peer).
		internal static void StartObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb) StartOne(mb);
		}

		// Awake and OnEnable for an object that is (or becomes) active in the scene.
		internal static void AwakeObject(GameObject go)
		{
			if (s_building || !go.IsLive || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) return;
				if (!c.m_destroyed) AwakeComponent(c);
			}
		}
		internal static void AwakeComponent(Component c)
		{
			if (!(c is MonoBehaviour mb))
			{
				if (!c.m_awoken) { c.m_awoken = true; c.OnAwake_Internal(); }
				return;
			}
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (mb.m_enabled && !mb.m_enableCalled && Running(mb)) { mb.m_enableCalled = true; Call(mb, "OnEnable"); }
			if (!mb.m_started) s_startQueue.Add(mb);
		}
		internal static void DeactivateObject(GameObject go)
		{
			if (!go.IsLive) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
				}
		}
		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_enabled == value) return;
			b.m_enabled = value;
			if (!(b is MonoBehaviour mb) || !mb.m_awoken || mb.m_destroyed || !mb.m_gameObject.IsLive || !mb.m_gameObject.activeInHierarchy) return;
			if (value && !mb.m_enableCalled)
			{
				mb.m_enableCalled = true;
				Call(mb, "OnEnable");
				if (!mb.m_started) s_startQueue.Add(mb);
			}
			else if (!value && mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float time) { s_destroyQueue.Add((obj, time)); }
		static void ProcessDestroyQueue()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var ready = s_destroyQueue.FindAll(d => d.time <= Time.time);
				if (ready.Count == 0) break;
				s_destroyQueue.RemoveAll(d => d.time <= Time.time);
				foreach (var d in ready) DestroyNow(d.obj);
			}
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj is Component c)
			{
				DisableForDestroy(c);
				EndComponent(c);
				c.m_gameObject.m_components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else obj.m_destroyed = true;
		}
		static void DisableForDestroy(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			mb.StopAllCoroutines();
			CancelInvoke(mb, null);
			if (mb.m_enableCalled && mb.m_gameObject.IsLive) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
		}
		static void EndComponent(Component c)
		{
			if (c.m_awoken && c is MonoBehaviour mb && c.m_gameObject.IsLive) Call(mb, "OnDestroy");
			try { c.OnDestroy_Internal(); } catch (Exception e) { Debug.LogException(e); }
			c.m_destroyed = true;
		}
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed || go.m_dying) return;
			go.m_dying = true;
			Component[] comps = go.m_components.ToArray();
			foreach (Component c in comps) DisableForDestroy(c);
			foreach (Transform child in go.transform.m_children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (Component c in comps) EndComponent(c);
			go.m_destroyed = true;
			go.transform.AttachTo(null);
			s_objects.RemoveAll(x => ReferenceEquals(x, go));
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) { s_invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name)); }
		static void RunInvokes()
		{
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (inv.mb.m_destroyed) { s_invokes.Remove(inv); continue; }
				if (inv.time > Time.time || !inv.mb.m_gameObject.activeInHierarchy) continue;
				if (inv.repeat > 0f) inv.time += inv.repeat; else s_invokes.Remove(inv);
				Call(inv.mb, inv.name);
			}
		}

		// ---- scenes ----
		internal static void RequestLoad(int index, AsyncOperation op)
		{
			s_pendingLevel = index;
			if (s_pendingOp != null && s_pendingOp != op) s_pendingOp.m_done = true;
			s_pendingOp = op;
		}
		internal static bool LoadPending => s_pendingLevel >= 0;

		// Unity sends OnLevelWasLoaded for loads, not for the first scene at start.
		static void LoadScene(int index, bool notify)
		{
			s_pendingLevel = -1;
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && !go.m_isAsset && go.transform.parent == null && !Kept(go)) DestroyGameObject(go);
			s_destroyQueue.RemoveAll(d => !d.obj);
			Application.s_level = index;
			Application.s_levelName = s_scenes[index].name;
			Time.s_levelLoadTime = Time.s_time;
			s_building = true;
			// A scene here is whatever its registered build action creates in code, where Unity
			// loads it from built scene data; if the action throws, the error is logged and
			// whatever it built before stays in the scene.
			try { s_scenes[index].build(); } catch (Exception e) { Debug.LogException(e); }
			finally { s_building = false; }
			foreach (GameObject go in s_objects.ToArray()) AwakeObject(go);
			if (notify)
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.IsLive && mb.m_gameObject.activeInHierarchy)
					{
						var m = Messages.Find(mb.GetType(), "OnLevelWasLoaded", 1);
						if (m != null) Messages.InvokeArgs(mb, m, new object[] { index });
					}
			s_behaviours.RemoveAll(b => b.m_destroyed);
			if (s_pendingOp != null) { s_pendingOp.m_done = true; s_pendingOp = null; }
		}
		static bool Kept(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent) if (t.gameObject.m_dontDestroy) return true;
			return false;
		}
	}
}
