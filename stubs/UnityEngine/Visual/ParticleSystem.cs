// Stand-in for UnityEngine.ParticleSystem: holds its main settings; Emit adds
// particles to a list that GetParticles/SetParticles read and write; they age (and move by their
// velocity) on the simulated clock and are dropped when their lifetime runs out. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        // As in Unity, a single constant is the upper of the two constants.
        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        // The modules are views: setting a value through a copy of one writes to the particle system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        // Only the values set on it override the system's own.
        public struct EmitParams
        {
            Vector3 pos, vel; Color32 col; float size, life;
            internal bool hasPos, hasVel, hasCol, hasLife;
            public Vector3 position { get => pos; set { pos = value; hasPos = true; } }
            public Vector3 velocity { get => vel; set { vel = value; hasVel = true; } }
            public Color32 startColor { get => col; set { col = value; hasCol = true; } }
            public float startSize { get => size; set => size = value; }
            public float startLifetime { get => life; set { life = value; hasLife = true; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] int m_MaxParticles = 1000;

        [NonSerialized] readonly List<Particle> particles = new List<Particle>();
        [NonSerialized] float agedAt;

        public MainModule main => new MainModule(this);

        public int particleCount { get { Age(); return particles.Count; } }

        /// <summary>
        /// When Unity plays a system, the emission module starts spawning particles. Play here
        /// spawns nothing; it only sets each system's aging clock to the current time. Particles
        /// appear only through Emit.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.agedAt = Time.time;
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Age();
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.particles.Clear();
            }
        }

        public void Emit(int count) => Emit(new EmitParams(), count);
        /// <summary>
        /// Unity gives an emitted particle its start speed along the shape module's direction and
        /// applies startSize. Neither module exists here, and startSize is dropped. A particle with
        /// no velocity set stays where it was placed.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            Age();
            for (int i = 0; i < count && particles.Count < m_MaxParticles; i++)
            {
                float life = emitParams.hasLife ? emitParams.startLifetime : m_StartLifetime.constantMax;
                particles.Add(new Particle
                {
                    // Local simulation space (Unity's default): a particle starts at the system's origin.
                    position = emitParams.hasPos ? emitParams.position : Vector3.zero,
                    velocity = emitParams.hasVel ? emitParams.velocity : Vector3.zero,
                    remainingLifetime = life,
                    startLifetime = life,
                    startColor = emitParams.hasCol ? emitParams.startColor : (Color32)m_StartColor.color,
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            Age();
            int n = Mathf.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size = -1)
        {
            Age();
            this.particles.Clear();
            int n = size < 0 ? particles.Length : Mathf.Min(size, particles.Length);
            for (int i = 0; i < n; i++) if (particles[i].remainingLifetime > 0f) this.particles.Add(particles[i]);
        }

        // Brings the particles up to the clock: lifetimes run down, positions follow velocities.
        void Age()
        {
            float dt = Mathf.Max(0f, Time.time - agedAt);
            agedAt = Time.time;
            if (dt <= 0f) return;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                particles[i] = p;
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
            => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
