/*
 * Effect run by timers that fires UnityEvents instead of animating. StartFX enters PLAYING for
 * startDuration seconds, then moves to LOOPING if loops is set, otherwise to STOPPING. LOOPING
 * lasts until StopFX is called. STOPPING lasts stopDuration and then reaches STOPPED, which fires
 * finishedEvent and can destroy the object. Each state change fires its event once, and zero
 * durations chain at once through recursive GoToState calls.
 */
using Elrizo.Legends.View.Game.Order;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXComponentSimple : FXComponent
    {
        public enum State
        {
            STOPPED,
            PLAYING,
            LOOPING,
            STOPPING,
        }
        
        [SerializeField]
        [ReadOnlyAttribute]
        private State state;

        /// <summary>
        /// Length of PLAYING, in seconds.
        /// </summary>
        public float startDuration;
        
        public bool loops;

        public float stopDuration;

        public bool autoKillAfterStop;

        public UnityEvent startingEvent;
        public UnityEvent loopingEvent;
        public UnityEvent stoppingEvent;
        public UnityEvent finishedEvent;

        /// <summary>
        /// Seconds left in the current timed state. It counts down in every state, but only PLAYING
        /// and STOPPING read it.
        /// </summary>
        [SerializeField]
        [ReadOnlyAttribute]
        private float stateDuration;

        /// <see cref="FXComponent.StartFX"/>
        public override void StartFX(FXConfig config)
        {
            GoToState(State.PLAYING);
        }
        
        /// <see cref="FXComponent.StopFX"/>
        [ContextMenu("Stop")]
        public override void StopFX()
        {
            // Works from any state, even STOPPED, and fires stoppingEvent again each time.
            GoToState(State.STOPPING);
        }
        
        public void Update()
        {
            stateDuration -= Time.deltaTime;

            switch (state)
            {
                case State.PLAYING:
                    // Any time past the limit is dropped rather than carried into the next state.
                    if (stateDuration < 0)
                    {
                        GoToState(loops ? State.LOOPING : State.STOPPING);
                    }

                    break;
                case State.STOPPING:
                    if (stateDuration < 0)
                    {
                        GoToState(State.STOPPED);
                    }

                    break;
                case State.STOPPED:
                    break;
                case State.LOOPING:
                    break;
            }
        }

        private void GoToState(State state)
        {
            if (this.state == state)
            {
                // A repeated transition is only logged; it still runs and fires its event again.
                Debug.LogErrorFormat("GO: {0} Is going to the state {1} twice", gameObject, state);
            }
            
            this.state = state;

            switch (state)
            {
                case State.PLAYING:
                {
                    // Listeners run before the timer is set, and they may change the state
                    // themselves.
                    startingEvent.Invoke();
                    stateDuration = startDuration;

                    // Si startDuration es cero y PLAYING no llegamos a pasar nunca por StopFX
                    if (this.state == State.PLAYING && startDuration == 0)
                    {
                        // With a zero start time the play phase is skipped within this call.
                        if (loops)
                        {
                            GoToState(State.LOOPING);
                        }
                        else
                        {
                            GoToState(State.STOPPING);
                        }
                    }
                    break;
                }
                case State.LOOPING:
                {
                    loopingEvent.Invoke();
                    break;
                }
                case State.STOPPING:
                {
                    stoppingEvent.Invoke();
                    stateDuration = stopDuration;

                    // For example, with startDuration 0, loops false, stopDuration 0 and
                    // autoKillAfterStop set, one StartFX call fires the starting, stopping and
                    // finished events and destroys the object.
                    if (stopDuration == 0)
                    {
                        GoToState(State.STOPPED);
                    }

                    break;
                }
                case State.STOPPED:
                {
                    finishedEvent.Invoke();
                    if (autoKillAfterStop)
                    {
                        Finished();
                    }
                    break;
                }
            }
        }
    }
}
