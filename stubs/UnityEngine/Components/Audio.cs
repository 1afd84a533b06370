// Stand-in for UnityEngine's audio (the real engine is not available here): state only; a source plays until its clip length elapses in game time.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100, channels = 1;
        public int samples { get { return (int)(length * frequency); } }

    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
        public AudioRolloffMode rolloffMode;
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

        public float time
        {
            get { Touch(); if (!m_playing || clip == null) return 0f; float t = Elapsed * Mathf.Abs(pitch); return loop ? t % clip.length : Mathf.Min(t, clip.length); }
            set { m_start = (m_paused ? m_pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 0.01f); }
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
        public void Pause() { Touch(); if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.time; } }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Touch();
            if (clip != null) m_oneShotEnd = Mathf.Max(m_oneShotEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.volume = volume;
            src.Play();
            Object.Destroy(go, clip.length);
        }
    }
}
