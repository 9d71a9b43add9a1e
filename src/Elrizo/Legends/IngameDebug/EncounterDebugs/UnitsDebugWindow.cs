/*
 * Debug window that lists every unit on the current Stage in a scroll view, one box per unit with
 * its name. The name is tinted by the unit's status, and a UnitDebugInfo entry is kept per unit in
 * a dictionary keyed by the unit.
 */
using System.Linq;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.IngameDebug.EncounterDebugs
{
    /// <summary>
    /// Opened from the controller window in IngameDebugMainWindow, which gives it its id and back
    /// panel.
    /// </summary>
    public class UnitsDebugWindow : IngameDebugMainWindow.DebugWindow
    {
        public UnitsDebugWindow()
        {
            name = "Units Debug";
            windowRect = new Rect(0, 0, 400, 500);
        }

        class UnitDebugInfo
        {
            public bool showSkills;
        }
        
        Vector2 mainScroll;

        System.Collections.Generic.Dictionary<Unit, UnitDebugInfo> unitsDebugInfo =
            new System.Collections.Generic.Dictionary<Unit, UnitDebugInfo>();

        public override void WindowOnGUI(int windowId)
        {
            Color normalUnitColor = Color.white;
            Color deadUnitColor = Color.red;
            Color cinematicUnitColor = Util.Color(237, 129, 66);
            
            mainScroll = GUILayout.BeginScrollView(mainScroll);
            
            GUILayout.BeginVertical();
            // OrderBy gives dead units key 1 and the rest key 0, so dead units are listed last.
            // The sort is stable, so units keep their stage order within each group.
            foreach (var unit in Stage.instance.units.OrderBy((unit) => unit.states.IsOn("DEAD") ? 1: 0))
            {
                // GetOrNew is called for every listed unit, so entries accumulate per unit across
                // frames.
                var unitDebugInfo = unitsDebugInfo.GetOrNew(unit);
                
                bool dead = unit.states.IsOn("DEAD");
                bool cinematic = unit.isCinematic;
                GUILayout.BeginVertical(GUI.skin.box);

                Color unitNormalColor = normalUnitColor;
                if (cinematic)
                {
                    unitNormalColor = cinematicUnitColor;
                }
                // Checked after the cinematic test, so a dead cinematic unit is shown red.
                if (dead)
                {
                    unitNormalColor = deadUnitColor;
                }

                GUI.contentColor = unitNormalColor;
                GUILayout.Label($"Name: {unit.Name}");
                GUILayout.BeginVertical();
            
                GUILayout.EndVertical();
            
                GUILayout.EndVertical();
            }

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            
            GUI.DragWindow();
        }
    }
}
