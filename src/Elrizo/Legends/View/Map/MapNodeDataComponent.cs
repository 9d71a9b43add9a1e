/*
 * Serves as the hub for a map node. On Awake it finds the node's runtime, definition and neighbour
 * components and registers itself on the neighbour component, so that graph code can get back to
 * the node data. Visual state changes are first written to the quest status context and only then
 * shown. This means the state is kept even when no visual is attached. Revealing does the same
 * with a flag and also reveals the slot when the quest has a kind flag.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.View.Map.Visuals;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Map
{
    public class MapNodeDataComponent : MonoBehaviour
    {
        [NonSerialized]
        public MapNodeRuntimeComponent runtime;

        [NonSerialized]
        public MapNodeDefinitionComponent definition;

        [NonSerialized]
        public MapNodeNeighbourComponent neighbourdata;

        [NonSerialized]
        public MapNodeVisual visual;

        [NonSerialized]
        public NodeSlotComponent slot;

        [NonSerialized]
        public List<string> tags;

        public string nodeId;

        public bool isIntermediate;

        public void Awake()
        {
            runtime = GetComponent<MapNodeRuntimeComponent>();
            definition = GetComponent<MapNodeDefinitionComponent>();
            neighbourdata = GetComponent<MapNodeNeighbourComponent>();
            // Needs a MapNodeNeighbourComponent on the same object; without one this line throws a
            // NullReferenceException.
            neighbourdata.node = this;
        }

        void OnValidate()
        {
            if(string.IsNullOrEmpty(nodeId)) return;
            // In the editor, the object's name follows nodeId; an empty id leaves the name as it
            // is.
            gameObject.name = nodeId;
        }

        public void SetVisualState(string state)
        {
            runtime.questStatus.context.SetObject("visualState", state);
            if (visual != null)
            {
                visual.SetState(state);
            }
        }

        /// <summary>
        /// The fallback to defaultState happens only when a visual exists and lacks the requested
        /// state. With no visual, the requested state is stored unchanged.
        /// </summary>
        public void SetVisualState(string state, string defaultState)
        {
            if (visual != null)
            {
                if (visual.HasState(state))
                {
                    SetVisualState(state);
                }
                else
                {
                    SetVisualState(defaultState);
                }
            }else
            {
                SetVisualState(state);
            }
        }

        public void RevealNode()
        {
            runtime.questStatus.context.SetInt("visualRevealed", 1);
            if (visual != null)
            {
                visual.Reveal();
            }
            // The slot is used only on this branch, so it must already be assigned for nodes whose
            // quest has a kind flag.
            if (runtime.questDefinition.kindFlag != null)
            {
                slot.Reveal(runtime.questDefinition.kindFlag);
            }
        }
    }
}
