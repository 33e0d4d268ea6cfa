// Stand-in for the Unity engine (UnityEngine.ParticleSystem, ParticleSystem.Particle), written from the project's callers.
using System;

namespace UnityEngine
{
    // Nothing is simulated, so no particle is emitted: the system holds only the particles set on it.
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float m_StartSize = 1f;
        [SerializeField]
        private Color m_StartColor = Color.white;
        [SerializeField]
        private float m_StartDelay;
        [SerializeField]
        private int m_MaxParticles = 1000;
        private Particle[] m_Particles = new Particle[0];

        public float startSize
        {
            get { return m_StartSize; }
            set { m_StartSize = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public float startDelay
        {
            get { return m_StartDelay; }
        }

        public int maxParticles
        {
            get { return m_MaxParticles; }
        }

        // Copies the live particles into the array; returns how many.
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            int count = Math.Max(0, Math.Min(Math.Min(size, particles.Length), m_MaxParticles));
            m_Particles = new Particle[count];
            Array.Copy(particles, m_Particles, count);
        }

        public struct Particle
        {
            public float startSize;
            public Color startColor;
        }
    }
}
