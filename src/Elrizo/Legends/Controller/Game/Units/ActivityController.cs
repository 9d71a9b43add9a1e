/*
 * Base class for the per-activity input handlers. UnitController gives each one its interface
 * through SetInterface, reads TargetsUnits and GetBaseActivityInterface to steer its raycasts, and
 * forwards selected units, points and mouse moves to it. CheckIfTouchedOnUI reports whether the
 * pointer is over any UI element.
 */
using System.Collections.Generic;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.EventSystems;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Controller.Game.Activities;

namespace Elrizo.Legends.Controller.Game.Units
{
    public abstract class ActivityController
    {
        /// <summary>
        /// UnitController fills this from the activity's activityId and exposes it as
        /// CurrentActivity.
        /// </summary>
        public string ActivityId;

        public abstract void SetInterface(ActivityInterface activityInterface);

        public abstract Model.Game.Units.ActivityInterfaces.BaseActivityInterface GetBaseActivityInterface();

        public abstract bool OnSelectUnit(UnitViewComponent selectedUnit, bool confirmButtonPressed = false);

        public abstract void OnSelectPoint(Vector2 point, bool confirmButtonPressed = false);

        public abstract void OnMouseMove(Vector3 worldPos);

        public abstract bool TargetsUnits { get; }

        private bool IsPointerOverUIObject() {
            // Places a pointer event at the current input module's mouse position and raycasts it
            // through the EventSystem. Any hit counts as UI, whatever element it lands on.
            var ped = new PointerEventData(EventSystem.current);
            ped.position = EventSystem.current.currentInputModule.input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(ped, results);

            return results.Count > 0;
        }

        public bool CheckIfTouchedOnUI()
        {
            return IsPointerOverUIObject();
        }
    }
}
