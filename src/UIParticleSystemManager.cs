/*
 * Scene singleton exposing a list of MoveParticleFXOnHud components.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

public class UIParticleSystemManager : MonoSingleton<UIParticleSystemManager> {
    public List<MoveParticleFXOnHud> particleSystems = new List<MoveParticleFXOnHud>();
}
