// Stand-in for UnityEngine's GameObject (the real engine is not available here): components, hierarchy activation, tags, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_isAsset, m_dontDestroy, m_dying;
		Transform m_transform;
		public GameObject(string name) : this(name, true, null) { }
		public GameObject(string name, params Type[] components) : this(name, true, components) { }
		GameObject(string name, bool active, Type[] components)
		{
			this.name = name;
			m_active = active;
			m_isAsset = Runtime.s_assetScope > 0;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			Runtime.Register(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}
		internal static GameObject Make(string name, bool active) => new GameObject(name, active, null);
		public Transform transform => m_transform;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool CompareTag(string t) => tag == t;

		// Unity 4 model: an object runs only while it and all its parents are active.
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public bool activeInHierarchy => m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool bWas = activeInHierarchy;
			m_active = value;
			if (bWas != activeInHierarchy) Propagate(value);
		}
		internal void Propagate(bool value)
		{
			if (value) Runtime.AwakeObject(this); else Runtime.DeactivateObject(this);
			foreach (Transform c in m_transform.m_children.ToArray()) if (c.gameObject.m_active) c.gameObject.Propagate(value);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform c in m_transform.m_children.ToArray()) c.gameObject.SetActiveRecursively(state);
		}
		internal bool IsLive => !m_destroyed && !m_isAsset;

		internal Component CreateComponent(Type type)
		{
			Component.s_owner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			finally { Component.s_owner = null; }
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) Runtime.RegisterBehaviour(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			if (type == typeof(Transform)) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			Component c = CreateComponent(type);
			if (c != null && IsLive && activeInHierarchy && !Runtime.s_building) Runtime.AwakeComponent(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() => Collect(typeof(T), false, false, true).ConvertAll(c => (T)(object)c).ToArray();
		public Component GetComponentInChildren(Type type) { var l = Collect(type, true, false, false); return l.Count > 0 ? l[0] : null; }
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), true, includeInactive, true).ConvertAll(c => (T)(object)c).ToArray();
		// Self first, then children depth first; only active objects unless asked.
		List<Component> Collect(Type type, bool children, bool includeInactive, bool all)
		{
			var list = new List<Component>();
			Gather(this, type, children, includeInactive || !children, all, list);
			return list;
		}
		static void Gather(GameObject go, Type type, bool children, bool includeInactive, bool all, List<Component> list)
		{
			if (includeInactive || go.activeInHierarchy)
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c)) { list.Add(c); if (!all) return; }
			if (children)
				foreach (Transform t in go.m_transform.m_children)
				{
					Gather(t.gameObject, type, true, includeInactive, all, list);
					if (!all && list.Count > 0) return;
				}
		}

		// Legacy shortcuts (Unity 3)
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
		public AudioSource audio => GetComponent<AudioSource>();
		public NetworkView networkView => GetComponent<NetworkView>();
		public Animation animation => GetComponent<Animation>();
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string rootName = i < 0 ? path : path.Substring(0, i);
				foreach (GameObject go in Runtime.SceneObjects())
					if (go.m_transform.parent == null && go.name == rootName && go.activeInHierarchy)
					{
						if (i < 0) return go;
						Transform t = go.m_transform.Find(path.Substring(i + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Runtime.SceneObjects()) if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Runtime.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			Vector3 e = type == PrimitiveType.Plane ? new Vector3(5f, 0f, 5f) : type == PrimitiveType.Quad ? new Vector3(0.5f, 0.5f, 0f)
				: type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? new Vector3(0.5f, 1f, 0.5f) : new Vector3(0.5f, 0.5f, 0.5f);
			var mesh = new Mesh();
			mesh.name = type.ToString();
			var v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
			mesh.vertices = v;
			mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
			mesh.RecalculateBounds();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Plane: case PrimitiveType.Quad: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}
	}
}
