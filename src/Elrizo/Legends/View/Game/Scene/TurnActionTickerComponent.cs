/*
 * Tells the stage's turn action controller every frame that something is still playing, passing a
 * position and game object. LogicTurnActionTickerComponent ticks with a chosen type. When given a
 * positive timeLeft, it destroys itself once that time runs out. TurnActionTickerComponent ticks
 * as FX, either for itself or once for each child particle system still alive. It stops ticking
 * after maxTime when maxTime is nonzero.
 */
using Elrizo.Legends.Model.Game;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Scene {
    public class LogicTurnActionTickerComponent : MonoBehaviour {
        public TurnActionController.TickInfoType tickType;
        public float timeLeft;

        private void Update() {
            // A timeLeft of 0 or less means ticking with no time limit.
            if (timeLeft > 0) {
                timeLeft -= Time.deltaTime;
                
                // The frame that crosses zero destroys the object without ticking.
                if (timeLeft < 0) {
                    Destroy(gameObject);
                    return;
                }
            }
            
             Tick();
        }

        public void Tick() {
            Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo() {
                position = transform.position,
                type = tickType,
                referenceGameobject = gameObject
            });
        }
    }
    
    public class TurnActionTickerComponent : MonoBehaviour {
        public bool monitorParticleSystems;
        public float maxTime;

        private ParticleSystem[] particleSystems;
        private float timer;

        private void Awake() {
            if (monitorParticleSystems) {
                particleSystems = GetComponentsInChildren<ParticleSystem>();
            }
        }

        private void Update() {
            timer += Time.deltaTime;
            
            // The component stays after maxTime but no longer ticks; the timer keeps growing.
            if (maxTime != 0 && timer >= maxTime) {
                return;
            }
            
            if (monitorParticleSystems) {
                foreach (var particleSystem in particleSystems) {
                    // Each living system ticks separately, so several live systems give several
                    // ticks per frame.
                    if (particleSystem.IsAlive(true)) {
                        Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo() {
                            position = transform.position,
                            type = TurnActionController.TickInfoType.FX,
                            referenceGameobject = particleSystem.gameObject
                        });
                    }
                }
            } else {
                Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo() {
                    position = transform.position,
                    type = TurnActionController.TickInfoType.FX,
                    referenceGameobject = gameObject
                });
            }
        }
    }
}
