/*
 * Sets every listed GameObject active or inactive according to setTo; Execute and ExecuteInstant
 * do the same thing.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class ActiveControllerActionable : Actionable
    {
        public List<GameObject> gos;
        public bool setTo;

        // IActionable

        public override void Execute()
        {
            this.ExecuteInstant();
        }

        public override void ExecuteInstant()
        {
            foreach (var go in this.gos)
            {
                go.SetActive(this.setTo);
            }
        }
    }
}
