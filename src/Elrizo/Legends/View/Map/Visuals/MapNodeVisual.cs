/*
 * Base for how a map node looks. Subclasses reveal the node and switch named visual states. The
 * two-argument SetState falls back to defaultState when the requested state does not exist.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals
{
    public abstract class MapNodeVisual : MonoBehaviour
    {
        /// <summary>
        /// NonSerialized keeps Unity from saving or showing this field, so it has to be set in
        /// code.
        /// </summary>
        [NonSerialized]
        public MapNodeDataComponent node;

        public abstract void Reveal();

        public abstract void SetState(string state);
        public abstract bool HasState(string state);

        public virtual void Init()
        {
            // no-op
        }

        public void SetState(string state, string defaultState)
        {
            if (HasState(state))
            {
                SetState(state);
            }
            else
            {
                SetState(defaultState);
            }
        }
    }
}
