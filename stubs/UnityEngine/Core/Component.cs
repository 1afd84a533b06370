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
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
		public bool CompareTag(string t) => m_gameObject.tag == t;

		// Hooks for engine components (renderers, physics, audio...): first activation in the scene, and destruction.
		internal virtual void OnAwake_Internal() { }
		internal virtual void OnDestroy_Internal() { }

		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_gameObject.GetComponent(type);
		public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

		public Renderer renderer => m_gameObject.renderer;
		public Rigidbody rigidbody => m_gameObject.rigidbody;
		public Collider collider => m_gameObject.collider;
		public Camera camera => m_gameObject.camera;
		public AudioSource audio => m_gameObject.audio;
		public NetworkView networkView => m_gameObject.networkView;
		public Animation animation => m_gameObject.animation;
		public Light light => m_gameObject.light;
		public ParticleEmitter particleEmitter => m_gameObject.particleEmitter;
		public ConstantForce constantForce => m_gameObject.constantForce;

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { m_gameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessageUpwards(methodName, value, options); }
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
