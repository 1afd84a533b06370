// Stand-in for UnityEngine's Transform (the real engine is not available here): a real hierarchy with local/world TRS maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		Transform m_parent;
		Vector3 m_pos = Vector3.zero, m_scale = Vector3.one;
		Quaternion m_rot = Quaternion.identity;

		public Vector3 localPosition { get => m_pos; set => m_pos = value; }
		public Quaternion localRotation { get => m_rot; set => m_rot = value; }
		public Vector3 localScale { get => m_scale; set => m_scale = value; }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_parent != null ? m_parent.TransformPoint(m_pos) : m_pos;
			set => m_pos = m_parent != null ? m_parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation
		{
			get => m_parent != null ? m_parent.rotation * m_rot : m_rot;
			set => m_rot = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_scale) : m_scale;

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_pos, m_rot, m_scale);
				return m_parent != null ? m_parent.localToWorldMatrix * m : m;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_rot * Vector3.Scale(m_scale, p) + m_pos;
			return m_parent != null ? m_parent.TransformPoint(v) : v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_parent != null ? m_parent.InverseTransformPoint(p) : p;
			return Unscale(Quaternion.Inverse(m_rot) * (v - m_pos));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		Vector3 Unscale(Vector3 v) => new Vector3(m_scale.x != 0f ? v.x / m_scale.x : 0f, m_scale.y != 0f ? v.y / m_scale.y : 0f, m_scale.z != 0f ? v.z / m_scale.z : 0f);
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(t) : t; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 euler, Space relativeTo) { Rotate(Quaternion.Euler(euler), relativeTo); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		void Rotate(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_rot = m_rot * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool bWasActive = gameObject.activeInHierarchy;
			AttachTo(p);
			// Unity 4: moving under an active (inactive) parent activates (deactivates) the object
			if (bWasActive != gameObject.activeInHierarchy) gameObject.Propagate(!bWasActive);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			if (p != null)
			{
				Vector3 ps = p.lossyScale;
				m_scale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			else m_scale = scale;
		}
		internal void AttachTo(Transform p)
		{
			m_parent?.m_children.RemoveAll(c => ReferenceEquals(c, this));
			m_parent = p;
			p?.m_children.Add(this);
		}
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public int GetChildCount() => m_children.Count;
		/// <summary>
		/// An index outside the child list throws the list's ArgumentOutOfRangeException in this
		/// stub, whereas Unity throws a UnityException reporting that the transform child is out of
		/// bounds.
		/// </summary>
		public Transform GetChild(int index) => m_children[index];

		// Finds a child by name or by a path of names separated by '/', inactive children included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.m_children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);

		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
	}
}
