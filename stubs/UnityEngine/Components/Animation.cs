// Stand-in for UnityEngine's legacy Animation (the real engine is not available here): states keep time in game time; a non-looping clip plays for its length; nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public int layer;
        public WrapMode wrapMode;
        internal Animation m_owner;
        bool m_enabled;
        float m_time, m_last;

        /// <summary>
        /// Unity's AnimationState.length is read-only, but in this stub setting it rewrites the
        /// shared clip's length, so every state and Animation using that clip sees the new value.
        /// </summary>
        public float length { get { return clip != null ? clip.length : 0f; } set { if (clip != null) clip.length = value; } }

        // Brings time up to now; a clip that does not repeat stops at its end and rewinds.
        internal void Sample()
        {
            float now = Time.time;
            if (m_enabled) m_time += (now - m_last) * speed;
            m_last = now;
            WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_owner != null ? m_owner.wrapMode : WrapMode.Default;
            if (m_enabled && (w == WrapMode.Default || w == WrapMode.Once) && m_time >= length) { m_enabled = false; m_time = 0f; }
        }

        public bool enabled { get { Sample(); return m_enabled; } set { Sample(); m_enabled = value; } }
        public float time { get { Sample(); return m_time; } set { Sample(); m_time = value; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        List<AnimationClip> m_clips = new List<AnimationClip>();
        List<string> m_names = new List<string>();
        [NonSerialized] Dictionary<string, AnimationState> m_states;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new Dictionary<string, AnimationState>();
                    if (clip != null) Add(clip, clip.name);
                    for (int i = 0; i < m_clips.Count; i++) Add(m_clips[i], m_names[i]);
                }
                return m_states;
            }
        }

        void Add(AnimationClip c, string name)
        {
            if (!m_states.ContainsKey(name)) m_states[name] = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode, m_owner = this };
        }

        public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips.Add(clip); m_names.Add(newName);
            if (m_states != null) Add(clip, newName);
        }

        public bool Play(PlayMode mode = PlayMode.StopSameLayer) { return clip != null && Play(clip.name, mode); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState st = this[animation];
            if (st == null) return false;
            foreach (AnimationState s in States.Values)
                if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) { s.enabled = false; s.time = 0f; }
            st.enabled = true;
            return true;
        }
        public void Stop() { foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0f; } }
    }
}
