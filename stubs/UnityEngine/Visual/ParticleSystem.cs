// Stand-in for UnityEngine.ParticleSystem: holds its main settings and play state; Emit adds
// particles to a list that GetParticles/SetParticles read and write; they age (and move by their
// velocity) on the simulated clock and are dropped when their lifetime runs out. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        // As in Unity, a single constant and the upper of two constants are the same value.
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        // The modules are views: setting a value through a copy of one writes to the particle system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Looping; set => ps.m_Looping = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        // Only the values set on it override the system's own.
        public struct EmitParams
        {
            Vector3 pos, vel; Color32 col; float size, life;
            internal bool hasPos, hasVel, hasCol, hasSize, hasLife;
            public Vector3 position { get => pos; set { pos = value; hasPos = true; } }
            public Vector3 velocity { get => vel; set { vel = value; hasVel = true; } }
            public Color32 startColor { get => col; set { col = value; hasCol = true; } }
            public float startSize { get => size; set { size = value; hasSize = true; } }
            public float startLifetime { get => life; set { life = value; hasLife = true; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] int m_MaxParticles = 1000;

        [NonSerialized] readonly List<Particle> particles = new List<Particle>();
        [NonSerialized] float agedAt, playedAt;
        [NonSerialized] bool playing, paused;

        public MainModule main => new MainModule(this);

        public bool isPlaying
        {
            get
            {
                if (playing && !paused && !m_Looping && Time.time - playedAt >= m_Duration) playing = false;
                return playing && !paused;
            }
        }
        public int particleCount { get { Age(); return particles.Count; } }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.paused) { ps.playedAt = Time.time; ps.agedAt = Time.time; }
                ps.playing = true;
                ps.paused = false;
            }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) { ps.Age(); ps.paused = true; }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Age();
                ps.playing = ps.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.particles.Clear();
            }
        }
        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.particles.Clear();
        }

        public void Emit(int count) => Emit(new EmitParams(), count);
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
                    startSize = emitParams.hasSize ? emitParams.startSize : m_StartSize.constantMax,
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
            float dt = paused ? 0f : Mathf.Max(0f, Time.time - agedAt);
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
