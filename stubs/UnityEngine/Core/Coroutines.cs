// Stand-in for Unity's coroutine scheduler and yield instructions (the real engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone => m_done;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_name;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		readonly List<Coroutine> m_waiters = new List<Coroutine>();
		internal object m_wait;
		float m_until;
		int m_frame;
		internal bool m_done;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string name) { m_owner = owner; m_root = routine; m_name = name; m_stack.Push(routine); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			var c = new Coroutine(owner, routine, name);
			s_all.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_all) if (c.m_owner == (object)owner && !c.m_done && match(c)) c.m_done = true;
		}

		// Runs until the next yield; a finished nested routine hands control back to its parent at once.
		void Step()
		{
			while (!m_done)
			{
				if (m_stack.Count == 0) { Finish(); return; }
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, m_owner); m_done = true; return; }
				if (m_done) return;
				if (!more) { m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				if (y is Coroutine co) { if (co.m_done) continue; co.m_waiters.Add(this); }
				m_wait = y;
				m_frame = Time.frameCount;
				if (y is WaitForSeconds w) m_until = Time.time + w.m_Seconds;
				return;
			}
		}

		void Finish()
		{
			m_done = true;
			foreach (Coroutine w in m_waiters) if (!w.m_done && w.m_wait == this) w.Step();
		}

		internal enum Phase { Update, Fixed, EndOfFrame }

		internal static void Resume(Phase phase)
		{
			for (int i = 0; i < s_all.Count; i++)
			{
				Coroutine c = s_all[i];
				if (c.m_done || c.m_owner.m_destroyed) continue;
				object w = c.m_wait;
				bool go;
				switch (phase)
				{
					case Phase.Fixed: go = w is WaitForFixedUpdate; break;
					case Phase.EndOfFrame: go = w is WaitForEndOfFrame; break;
					default:
						go = c.m_frame < Time.frameCount && !(w is WaitForFixedUpdate || w is WaitForEndOfFrame || w is Coroutine)
							&& (!(w is WaitForSeconds) || Time.time >= c.m_until) && (!(w is AsyncOperation op) || op.isDone);
						break;
				}
				if (go) c.Step();
			}
			s_all.RemoveAll(c => c.m_done || c.m_owner.m_destroyed);
		}
	}
}
