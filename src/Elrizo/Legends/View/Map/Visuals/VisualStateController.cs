/*
 * One named visual state of a map node. Entering runs its enter actions, either animated or
 * instant, and leaving runs its exit actions animated. The node visual matches it by GameObject
 * name.
 */
using System.Collections.Generic;
using Elrizo.Legends.View.Map.Visuals.Actionables;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals
{
    public class VisualStateController : MonoBehaviour
    {
        /// <summary>
        /// Each entry must implement IActionable; otherwise the 'as' cast gives null and calling
        /// Execute on it throws.
        /// </summary>
        public List<MonoBehaviour> enterActionables;
        public List<MonoBehaviour> exitActionables;

        [ContextMenu("Enter")]
        public void Enter()
        {
            foreach (var clipe in enterActionables)
            {
                (clipe as IActionable).Execute();
            }
        }

        [ContextMenu("EnterInstant")]
        public void EnterInstant()
        {
            foreach (var clipe in enterActionables)
            {
                (clipe as IActionable).ExecuteInstant();
            }
        }

        [ContextMenu("Exit")]
        public void Exit()
        {
            foreach (var clipe in exitActionables)
            {
                (clipe as IActionable).Execute();
            }
        }

        [ContextMenu("UserEnter")]
        public void UserEnter()
        {
            // Goes through the parent visual's SetState with this object's name, so the usual exit
            // of the old state and the hidden-state rule apply.
            GetComponentInParent<MapNodeVisual>().SetState(name);
        }
    }
}
