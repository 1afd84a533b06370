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
        /// <summary>
        /// Nothing in this stub reads emit or the size, energy, velocity and emission ranges, and
        /// nothing ages the kept particles, so an emitter only holds what Emit adds; Unity's legacy
        /// emitter spawns and ages particles by itself each frame while emit is true.
        /// </summary>
        public bool enabled = true, emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public Vector3 localVelocity, rndVelocity;
        List<Particle> m_particles = new List<Particle>();
        float m_pending;

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
        {
            m_particles.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color });
        }

        public void ClearParticles() { m_particles.Clear(); m_pending = 0; }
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
