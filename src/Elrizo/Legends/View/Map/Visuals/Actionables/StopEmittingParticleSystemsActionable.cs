/*
 * Stops every listed particle system from emitting new particles while existing ones live out
 * their lifetime; withChildren extends this to child systems. ExecuteInstant does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class StopEmittingParticleSystemsActionable : Actionable
    {
        public List<ParticleSystem> particleSystems;
        public bool withChildren;

        // IActionable

        public override void Execute()
        {
            foreach (var ps in this.particleSystems)
            {
                ps.Stop(this.withChildren, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        public override void ExecuteInstant() {}
    }
}
