/*
 * Destroys its GameObject once the particle system stops being alive, falling back to this
 * object's own system if none is assigned.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Utils {

    public class DestroyParticlesWhenFinished : MonoBehaviour {
        public ParticleSystem particleSystem;
        public bool withChildren;

        private void Awake() {
            if(particleSystem == null) {
                particleSystem = GetComponent<ParticleSystem>();
            }
        }

        private void Update() {
            // When withChildren is true, child systems still alive keep the object alive.
            if (!particleSystem.IsAlive(withChildren)) {
                Destroy(gameObject);
            }
        }
    }

}
