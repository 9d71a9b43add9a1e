/*
 * Stops emission on each listed particle system when Execute is called. Particles already alive
 * finish naturally, and withChildren applies the stop to child systems too.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleEmitterControlAction : MonoBehaviour
{
    public List<ParticleSystem> particleSystems;

    public bool withChildren;

    public void Execute()
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }
    }
}
