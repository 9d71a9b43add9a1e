/*
 * Shows a map node's sprite and switches its visual states. A node with no persistent listeners on
 * either event fades in through an alpha value on every child renderer; any other node uses its
 * events to hide and reveal. States are child VisualStateController objects matched by GameObject
 * name. While the node is hidden, SetState only records the state, and Reveal enters it instantly.
 * After the reveal, each change exits the old state before entering the new one.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Map.Visuals
{
    public class MapNodeVisualSimpleSprite : MapNodeVisual
    {
        public UnityEvent revealEvent;

        public UnityEvent initCustoReveal;

        /// <summary>
        /// The state entered, or only recorded while hidden; nextStateQueued holds a choice just
        /// until SetState or UpdateState takes it.
        /// </summary>
        private VisualStateController currentState;
        private VisualStateController nextStateQueued;

        private bool revealed;

        private List<VisualStateController> states;
        private MaterialPropertyBlock cachedPropertyBlock;

        public void Awake()
        {
            // The property block is created only on this path. UpdateGlobalAlpha relies on it, so
            // Hide runs initCustoReveal instead on the other path.
            if (revealEvent.GetPersistentEventCount() == 0 && initCustoReveal.GetPersistentEventCount() == 0)
            {
                cachedPropertyBlock = new MaterialPropertyBlock();
                UpdateGlobalAlpha(0f);
            }
            else
            {
                initCustoReveal.Invoke();
            }

            // Collected once here, so later child states are not found; inactive children are
            // skipped.
            states = GetComponentsInChildren<VisualStateController>().ToList();
        }

        /// <summary>
        /// Reads each renderer's block before writing so its other overrides are kept;
        /// _AlphaMultiply goes from 0 (hidden) to 1 (fully shown).
        /// </summary>
        public void UpdateGlobalAlpha(float alpha)
        {
            foreach (var r in GetComponentsInChildren<Renderer>())
            {
                r.GetPropertyBlock(cachedPropertyBlock);
                cachedPropertyBlock.SetFloat("_AlphaMultiply", alpha);
                r.SetPropertyBlock(cachedPropertyBlock);
            }
        }

        [ContextMenu("Reveal")]
        public override void Reveal()
        {
            // Repeat calls do nothing until Hide clears the flag.
            if (revealed)
            {
                return;
            }

            if (revealEvent.GetPersistentEventCount() == 0 && initCustoReveal.GetPersistentEventCount() == 0)
            {
                // Fades the alpha from 0 to 1 over 0.4 s.
                DOTween.To(UpdateGlobalAlpha, 0, 1, 0.4f);
                revealed = true;
            }
            else
            {
                revealEvent.Invoke();
                revealed = true;
            }

            // A state recorded while hidden was never entered, so it is entered now without its
            // transition.
            if (currentState != null)
            {
                currentState.EnterInstant();
            }
        }

        public void Hide()
        {
            // Lets Reveal run again; the current state is not exited.
            revealed = false;
            // Hidden the way Awake hides it: a node with a custom reveal runs its init event,
            // which its revealEvent undoes; a zero alpha would stay after that reveal.
            if (cachedPropertyBlock == null)
            {
                initCustoReveal.Invoke();
                return;
            }
            UpdateGlobalAlpha(0);
        }

        public override bool HasState(string state)
        {
            return states.Any(controller => controller.name == state);
        }

        /// <summary>
        /// A name equal to the current state's does nothing. An unknown name yields null, so once
        /// revealed the old state exits and no state is entered.
        /// </summary>
        public override void SetState(string state)
        {
            if (currentState != null && currentState.name == state)
            {
                return;
            }


            var nextState = states.FirstOrDefault(controller => controller.name == state);
            nextStateQueued = nextState;

            // While hidden, only the choice is recorded, with no enter or exit actions.
            if (!revealed)
            {
                currentState = nextStateQueued;
                nextStateQueued = null;
                return;
            }

            UpdateState();
        }

        /// <summary>
        /// The old state's exit actions run before the new state's enter actions.
        /// </summary>
        private void UpdateState()
        {
            if (currentState != null)
            {
                currentState.Exit();
            }

            currentState = nextStateQueued;
            nextStateQueued = null;

            if (currentState != null)
            {
                currentState.Enter();
            }
        }
    }
}
