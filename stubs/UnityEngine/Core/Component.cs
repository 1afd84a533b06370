// Stand-in for UnityEngine's Component, Behaviour and ScriptableObject (the real engine is not available here).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_owner;
		internal GameObject m_gameObject = s_owner;
		internal bool m_awoken;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		internal override string GetName() => m_gameObject != null ? m_gameObject.name : base.GetName();
		internal override void SetName(string s) { if (m_gameObject != null) m_gameObject.name = s; else base.SetName(s); }
		public bool CompareTag(string t) => m_gameObject.tag == t;

		// Hooks for engine components (renderers, physics, audio...): first activation in the scene, and destruction.
		internal virtual void OnAwake_Internal() { }
		internal virtual void OnDestroy_Internal() { }

		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

		public Renderer renderer => m_gameObject.renderer;
		public Rigidbody rigidbody => m_gameObject.rigidbody;
		public Collider collider => m_gameObject.collider;
		public Camera camera => m_gameObject.camera;
		public AudioSource audio => m_gameObject.audio;
		public NetworkView networkView => m_gameObject.networkView;
		public Animation animation => m_gameObject.animation;
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get => m_enabled; set => Runtime.SetEnabled(this, value); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
