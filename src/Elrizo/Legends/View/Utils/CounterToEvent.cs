/*
 * Counts calls to Execute and fires onUncompleteEvent until the count reaches times, then fires
 * onCompleteEvent on every later call until Reset.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Utils {
    public class CounterToEvent : MonoBehaviour {
        public int times = 1;
        public UnityEvent onCompleteEvent;
        public UnityEvent onUncompleteEvent;

        private int counter;

        public void Execute() {
            // With times 2, the first two calls fire onUncompleteEvent, and the third and later
            // calls fire onCompleteEvent.
            if(counter < times) {
                counter++;
                if (onUncompleteEvent != null) {
                    onUncompleteEvent.Invoke();
                }
            } else {
                if (onCompleteEvent != null) {
                    onCompleteEvent.Invoke();
                }
            }
        }

        public void Reset() {
            counter = 0;
        }
    }
}
