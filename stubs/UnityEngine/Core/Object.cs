// Stand-in for UnityEngine.Object (the real engine is not available here): ids, fake-null once destroyed, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		int m_id = ++s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_name;
		internal virtual void SetName(string s) { m_name = s; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => m_id;
		internal void NewId() { m_id = ++s_nextId; }

		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
		public override int GetHashCode() => m_id;

		static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Runtime.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.m_dontDestroy = true;
		}

		// Unity copies an asset Object (material, mesh, ...) when instantiated; GameObject hierarchies are deep-copied.
		internal virtual Object CloneObject()
		{
			// MemberwiseClone is shallow, so reference-typed fields such as arrays are shared
			// between the original and the copy in this stub, whereas Unity's Instantiate gives
			// the copy its own data.
			Object o = (Object)MemberwiseClone();
			o.NewId();
			return o;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneGameObject(go, null, null);
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>();
				Cloner.CloneGameObject(c.gameObject, null, null, map);
				return map[c];
			}
			Object copy = original.CloneObject();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneGameObject(go, position, rotation);
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>();
				Cloner.CloneGameObject(c.gameObject, position, rotation, map);
				return map[c];
			}
			return Instantiate(original);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) => Runtime.FindObjects(type, false);
	}

	// Stand-in for Unity's serialization-based copy used by Instantiate.
	static class Cloner
	{
		internal static GameObject CloneGameObject(GameObject original, Vector3? pos, Quaternion? rot, Dictionary<Object, Object> map = null)
		{
			map = map ?? new Dictionary<Object, Object>();
			var gos = new List<GameObject>();
			GameObject root = CopyShell(original, null, map, gos);
			root.name = original.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			if (pos.HasValue) root.transform.position = pos.Value;
			if (rot.HasValue) root.transform.rotation = rot.Value;
			if (!root.m_isAsset) foreach (GameObject g in gos) Runtime.AwakeObject(g);
			return root;
		}

		static GameObject CopyShell(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> gos)
		{
			GameObject go = GameObject.Make(src.name, src.m_active);
			gos.Add(go);
			go.tag = src.tag; go.layer = src.layer; go.isStatic = src.isStatic;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			if (parent != null) t.AttachTo(parent);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in src.m_components)
				if (!(c is Transform)) map[c] = go.CreateComponent(c.GetType());
			foreach (Transform child in st.m_children) CopyShell(child.gameObject, t, map, gos);
			return go;
		}

		static readonly Dictionary<Type, List<System.Reflection.FieldInfo>> s_fields = new();
		const System.Reflection.BindingFlags Inst = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

		// Fields Unity would serialize: public or [SerializeField], not [NonSerialized]; engine components keep all their state.
		static List<System.Reflection.FieldInfo> Fields(Type type)
		{
			if (s_fields.TryGetValue(type, out var list)) return list;
			list = new List<System.Reflection.FieldInfo>();
			bool engine = typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Inst))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			s_fields[type] = list;
			return list;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
			bool engine = src is Component && !(src is MonoBehaviour) && src.GetType().Assembly == typeof(Object).Assembly;
			foreach (var f in Fields(src.GetType()))
			{
				object v = f.GetValue(src);
				if (TryCopy(v, f.FieldType, map, depth, engine, out object copy)) f.SetValue(dst, copy);
			}
		}

		static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

		static bool TryCopy(object v, Type declared, Dictionary<Object, Object> map, int depth, bool engine, out object copy)
		{
			copy = v;
			if (v == null) return true;
			Type t = v.GetType();
			if (Plain(t)) return true;
			if (v is Object o) { if (map.TryGetValue(o, out Object m)) copy = m; return true; }
			if (depth > 7) return false;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				var src = (Array)v;
				var arr = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					if (!TryCopy(src.GetValue(i), et, map, depth + 1, engine, out object e)) return false;
					arr.SetValue(e, i);
				}
				copy = arr;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object item in (System.Collections.IList)v)
				{
					if (!TryCopy(item, t.GetGenericArguments()[0], map, depth + 1, engine, out object e)) return false;
					list.Add(e);
				}
				copy = list;
				return true;
			}
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				foreach (var f in Fields(t))
					if (TryCopy(f.GetValue(v), f.FieldType, map, depth + 1, engine, out object e)) f.SetValue(n, e);
				copy = n;
				return true;
			}
			return engine; // Unity does not serialize other types; engine state is shared as is
		}
	}
}
