// Stand-in for UnityEngine's MonoBehaviour (the real engine is not available here): coroutines, Invoke, and messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started, m_enableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindFor(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = Messages.Invoke(this, m, value);
			return r is IEnumerator e ? Coroutine.Start(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.m_name == methodName); }
		public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }
	}

	// Methods are looked up as Unity does: by name, public or private, on the type or its bases (cached per type).
	static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			if (s_cache.TryGetValue((type, name, argCount), out MethodInfo m)) return m;
			m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					if (mi.GetParameters().Length == argCount) { m = mi; break; }
				}
			return s_cache[(type, name, argCount)] = m;
		}

		// Prefers the overload that fits the argument, as Unity does.
		internal static MethodInfo FindFor(Type type, string name, object arg) =>
			arg != null ? Find(type, name, 1) ?? Find(type, name, 0) : Find(type, name, 0) ?? Find(type, name, 1);

		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			return InvokeArgs(target, m, args);
		}

		internal static object InvokeArgs(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target as Object); }
			catch (Exception e) { Debug.LogException(e, target as Object); }
			return null;
		}

		// Calls a parameterless (or one-argument) message; an IEnumerator result runs as a coroutine. False if no such method.
		internal static bool Call(object target, string name, object arg = null)
		{
			MethodInfo m = FindFor(target.GetType(), name, arg);
			if (m == null) return false;
			object r = Invoke(target, m, arg);
			if (r is IEnumerator e && target is MonoBehaviour mb) Coroutine.Start(mb, e, name);
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) any |= Call(mb, name, arg);
			return any;
		}
	}
}
