/*
 * Controls a projectile's visibility through the renderers and particle systems found under it at
 * Awake. ProjectileInitialized restarts each prewarmed system from one full simulated duration, so
 * it starts in its running state at launch. MakeInvisible disables sprite and mesh renderers and
 * turns off emission, which lets particles already emitted live out.
 */
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileVisiblityControlSpriteAndParticles : MonoBehaviour, ProjectileVisibilityControl {
        private SpriteRenderer[] spriteRenderers;
        private ParticleSystem[] particleSystems;
        private MeshRenderer[] meshRenderers;
        private ParticleSystem[] prewarmedSystems;

        private void Awake() {
            this.spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            this.particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
            this.meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            this.prewarmedSystems = particleSystems.Where(system => system.main.prewarm).ToArray();
        }

        public void ProjectileInitialized() {
            foreach (var system in this.prewarmedSystems) {
                // The false arguments act on each system alone, since its children are already in
                // the list on their own.
                system.Clear(false);
                system.Simulate(system.main.duration, false);
                system.Play(false);
            }
        }

        public void MakeInvisible() {
            foreach (var renderer in this.spriteRenderers) {
                renderer.enabled = false;
            }
            
            foreach (var meshRenderer in this.meshRenderers) {
                meshRenderer.enabled = false;
            }

            foreach (var system in particleSystems) {
                var emission = system.emission;
                emission.enabled = false;
            }
        }
    }
}
