// Stand-in for UnityEngine's audio (the real engine is not available here): state only; a source plays until its clip length elapses in game time.
using System;

namespace UnityEngine
{

    public class AudioClip : Object
    {
        public float length = 1f;

    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true, ignoreListenerVolume;
        [NonSerialized] float m_start = Time.time;
        [NonSerialized] bool m_touched;
        bool m_playing, m_paused;
        float m_pausedAt, m_oneShotEnd = float.NegativeInfinity;

        // Play on awake is taken at the first look, from the time the source was made.
        void Touch()
        {
            if (m_touched) return;
            m_touched = true;
            m_playing = playOnAwake && clip != null && gameObject.active;
        }

        float Elapsed { get { return (m_paused ? m_pausedAt : Time.time) - m_start; } }
        float ClipSeconds { get { return clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f); } }

        public bool isPlaying
        {
            get
            {
                Touch();
                if (Time.time < m_oneShotEnd) return true;
                return m_playing && !m_paused && clip != null && (loop || Elapsed < ClipSeconds);
            }
        }

        public void Play() { Play(0); }
        public void Play(ulong delay)
        {
            Touch();
            if (!m_paused) m_start = Time.time + delay / 44100f;
            else m_start += Time.time - m_pausedAt;
            m_playing = true; m_paused = false;
        }
        public void Stop() { Touch(); m_playing = m_paused = false; m_oneShotEnd = float.NegativeInfinity; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Touch();
            if (clip != null) m_oneShotEnd = Mathf.Max(m_oneShotEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
    }
}
