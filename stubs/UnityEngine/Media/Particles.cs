// Stand-in for the engine's ParticleSystem: its main and emission settings are held, play state and time are kept, no particle is simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor) => mode switch
            {
                ParticleSystemCurveMode.Constant => constantMax,
                ParticleSystemCurveMode.TwoConstants => Mathf.Lerp(constantMin, constantMax, lerpFactor),
                ParticleSystemCurveMode.Curve => (curve ?? curveMax)?.Evaluate(time) * curveMultiplier ?? 0f,
                _ => Mathf.Lerp(curveMin?.Evaluate(time) ?? 0f, curveMax?.Evaluate(time) ?? 0f, lerpFactor) * curveMultiplier,
            };
        }

        // Module settings live on the particle system, so a copy of a module struct changes the same settings.
        internal sealed class Settings
        {
            public float duration = 5f;
            public bool prewarm, emissionEnabled = true;
            public ParticleSystemSimulationSpace simulationSpace;
        }
        [NonSerialized] internal Settings m_Settings = new Settings();

        public struct MainModule
        {
            internal Settings s;
            public float duration { get => s.duration; set => s.duration = value; }
            public bool prewarm { get => s.prewarm; set => s.prewarm = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
        }
        public struct EmissionModule
        {
            internal Settings s;
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
        }

        bool m_Playing;
        float m_Time;

        public MainModule main => new MainModule { s = m_Settings };
        public EmissionModule emission => new EmissionModule { s = m_Settings };
        /// <summary>
        /// Always 0, since no particle is simulated. Unity reports how many particles are alive.
        /// </summary>
        public int particleCount => 0;

        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) { p.m_Playing = true; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (var p in Family(withChildren)) { p.m_Playing = false; if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.m_Time = 0f; } }
        /// <summary>
        /// Clear and Emit do nothing here, while Unity removes or spawns particles.
        /// </summary>
        public void Clear(bool withChildren) { }
        public void Emit(EmitParams emitParams, int count) { }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        /// <summary>
        /// Only the time is set and the system is marked as playing. Unity simulates particles over
        /// that time and then leaves the system paused.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart) { foreach (var p in Family(withChildren)) { p.m_Time = restart ? t : p.m_Time + t; p.m_Playing = true; } }
        /// <summary>
        /// Alive means only that Play ran with no later Stop. Unity also counts particles still
        /// living after StopEmitting, and it stops a non-looping system once its duration ends.
        /// </summary>
        public bool IsAlive(bool withChildren) { foreach (var p in Family(withChildren)) if (p.m_Playing) return true; return false; }
    }
}
