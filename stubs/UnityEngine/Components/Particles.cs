// Stand-in for UnityEngine's legacy ParticleEmitter and the ParticleSystem (the real engine is not available here): particles are kept and aged in game time when queried; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, startEnergy, size;
        public Color color;
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true, emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public Vector3 worldVelocity, localVelocity, rndVelocity;
        List<Particle> m_particles = new List<Particle>();
        [NonSerialized] float m_last = Time.time;
        float m_pending;

        // Ages the particles and adds the ones emitted since the last look.
        void Advance()
        {
            float now = Time.time, dt = now - m_last;
            m_last = now;
            if (dt <= 0) return;
            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_particles[i];
                p.energy -= dt;
                p.position += p.velocity * dt;
                if (p.energy <= 0) m_particles.RemoveAt(i); else m_particles[i] = p;
            }
            if (!emit || !enabled || !gameObject.active) return;
            float rate = (minEmission + maxEmission) * 0.5f;
            m_pending += dt * rate;
            int n = (int)m_pending, first = m_particles.Count;
            m_pending -= n;
            Emit(n);
            for (int j = m_particles.Count - 1; j >= first; j--)
            {
                Particle p = m_particles[j];
                p.energy -= (j - first) / rate;
                if (p.energy <= 0) m_particles.RemoveAt(j); else m_particles[j] = p;
            }
        }

        public int particleCount { get { Advance(); return m_particles.Count; } }

        public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

        public void Emit(int count)
        {
            Vector3 v = worldVelocity + transform.TransformDirection(localVelocity);
            for (int i = 0; i < count; i++)
            {
                Vector3 rnd = new Vector3(Random.Range(-1f, 1f) * rndVelocity.x, Random.Range(-1f, 1f) * rndVelocity.y, Random.Range(-1f, 1f) * rndVelocity.z);
                Emit(transform.position, v + rnd, Random.Range(minSize, maxSize), Random.Range(minEnergy, maxEnergy), Color.white);
            }
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
        {
            m_particles.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color });
        }

        public void ClearParticles() { m_particles.Clear(); m_pending = 0; }
        public void Simulate(float deltaTime) { m_last -= deltaTime; Advance(); }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float lifetime, startLifetime, size;
            public Color32 color;
        }

        public float duration = 5f, startLifetime = 5f, startSize = 1f, startSpeed = 5f, gravityModifier, emissionRate = 10f, playbackSpeed = 1f;
        public Color startColor = Color.white;
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public int maxParticles = 1000;
        List<Particle> m_particles = new List<Particle>();
        [NonSerialized] float m_last = Time.time;
        [NonSerialized] bool m_started;
        bool m_playing, m_paused;
        float m_time, m_pending;

        void Advance()
        {
            if (!m_started) { m_started = true; m_playing = playOnAwake; }
            float now = Time.time, dt = (now - m_last) * playbackSpeed;
            m_last = now;
            if (!m_playing || m_paused || dt <= 0) return;
            Step(dt);
        }

        void Step(float dt)
        {
            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_particles[i];
                p.lifetime -= dt;
                p.velocity += Physics.gravity * gravityModifier * dt;
                p.position += p.velocity * dt;
                if (p.lifetime <= 0) m_particles.RemoveAt(i); else m_particles[i] = p;
            }
            bool emitting = loop || m_time < duration;
            m_time += dt;
            if (!emitting || !enableEmission || !gameObject.active) return;
            m_pending += dt * emissionRate;
            int n = (int)m_pending, first = m_particles.Count;
            m_pending -= n;
            Emit(n);
            for (int j = m_particles.Count - 1; j >= first; j--)
            {
                Particle p = m_particles[j];
                p.lifetime -= (j - first) / emissionRate;
                if (p.lifetime <= 0) m_particles.RemoveAt(j); else m_particles[j] = p;
            }
        }

        public bool isPlaying { get { Advance(); return m_playing && !m_paused && (loop || m_time < duration || m_particles.Count > 0); } }
        public bool isStopped { get { return !isPlaying && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public int particleCount { get { Advance(); return m_particles.Count; } }
        public float time { get { Advance(); return loop ? m_time % duration : Mathf.Min(m_time, duration); } set { m_time = value; } }

        public void Play(bool withChildren = true) { Advance(); if (!m_paused) m_time = 0; m_playing = true; m_paused = false; }
        public void Stop(bool withChildren = true) { Advance(); m_playing = false; m_paused = false; m_time = 0; }
        public void Pause(bool withChildren = true) { Advance(); m_paused = true; }
        public void Clear(bool withChildren = true) { Advance(); m_particles.Clear(); m_pending = 0; }
        public bool IsAlive(bool withChildren = true) { return isPlaying || m_particles.Count > 0; }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            Advance();
            if (restart) { m_particles.Clear(); m_time = 0; }
            m_playing = true; m_paused = true;
            Step(t);
        }

        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
                Emit(transform.position, transform.TransformDirection(Random.onUnitSphere) * startSpeed, startSize, startLifetime, startColor);
        }

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
        {
            m_particles.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, startLifetime = lifetime, color = color });
        }

        public int GetParticles(Particle[] particles)
        {
            Advance();
            int n = Mathf.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Advance();
            m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].lifetime > 0) m_particles.Add(particles[i]);
        }
    }
}
