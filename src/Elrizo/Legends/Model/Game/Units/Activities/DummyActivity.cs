/*
 * An activity that does nothing: Execute and Update are empty, and it supplies neither an
 * interface nor a controller, returning null for both.
 */
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Activities
{
    public class DummyActivity : Activity
    {

        public override void Update()
        {
        }

        public override void Execute(ActivityOptions options)
        {
        }

        public override ActivityInterface GetInterfaceInstance()
        {
            return null;
        }

        public override ActivityController GetControllerInstance()
        {
            return null;
        }
    }
}
