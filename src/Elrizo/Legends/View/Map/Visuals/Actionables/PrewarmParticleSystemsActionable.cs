/*
 * Only ExecuteInstant does work: it advances each listed particle system by time seconds with
 * Simulate and then plays it, so effects appear already running.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class PrewarmParticleSystemsActionable : Actionable
    {
        public List<ParticleSystem> particleSystems;
        public float time;

        // IActionable

        public override void Execute()
        {
        }

        public override void ExecuteInstant()
        {
            foreach (var ps in this.particleSystems)
            {
                ps.Simulate(this.time);
                ps.Play();
            }
        }
    }
}
