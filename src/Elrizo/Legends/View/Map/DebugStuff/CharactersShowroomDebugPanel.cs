/*
 * Adds debug controls for viewing the animated characters found in the scene. At Start it collects
 * every ExoSkeletonAnimator once and, if a debug panel exists, adds two things to the panel's
 * default tab. The first is a silhouette toggle that tints each renderer black or white. The
 * second is an "ANIMATIONS" view with a unit dropdown, an animation dropdown and an Apply button.
 * PopulateAnimationsDropdown fills the animation list, either from one named unit or from all
 * animators in the scene. All the handlers share the animator array and the silhoutee flag.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using UnityEngine;

namespace Elrizo.Legends.View.Map.DebugStuff {
    public class CharactersShowroomDebugPanel : MonoBehaviour
    {
        /// <summary>
        /// Silhouette state shared by the toggle button and the Apply handler; it starts false, so
        /// the first toggle turns units black.
        /// </summary>
        bool silhoutee;
        void Start()
        {
            // Captured once here and closed over by every handler below, so animators created
            // after Start are never toggled, listed or animated by this panel.
            var animators = FindObjectsOfType<ExoSkeletonAnimator>();
            DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
            if(debugPanel == null){
                return;
            }

            DebugPanelTab debugPanelTab = debugPanel.defaultTab;
            // The button label is rebuilt from the flag on every click, so the text always follows
            // the current silhouette state.
            debugPanelTab.genericPanel.AddButton(DebugPanelScriptSimple.GetOnOffText("SILHOUETTE", silhoutee), delegate(DebugPanelButton button)
            {
                silhoutee = !silhoutee;
                button.Text.text = DebugPanelScriptSimple.GetOnOffText("SILHOUETTE", silhoutee);
                foreach (var animator in animators) {
                    ExoSkeletonRenderer renderer =  animator.GetComponent<ExoSkeletonRenderer>();
                    if(renderer != null){
                        renderer.color =   silhoutee?Color.black:Color.white;
                    }
                }

            });



            // The view is built by this delegate; the UI and its listeners are created inside it
            // rather than in Start.
            debugPanelTab.AddToggableCustomView("ANIMATIONS", delegate()
            {
                DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
                debugPanelItemContainer.title.text = "Animations";

                DebugPanelDataItemDropdown dropdownUnits = DebugPanelHelper.Dropdown();
                debugPanelItemContainer.AddItem(dropdownUnits);

                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                debugPanelItemContainer.AddItem(dropdown);

                // The list opens with a fixed "All Units" entry, and an entry is added for each
                // animator that has a UnitViewComponent above it; animators without one are left
                // out of the list but are still affected by Apply.
                List<string> unitsName = new List<string>();
                unitsName.Add("All Units");
                animators.ForEach(delegate (ExoSkeletonAnimator animator) {
                    var unitViewComponent = animator.GetComponentInParent<UnitViewComponent>();
                    if(unitViewComponent != null){
                        unitsName.Add(unitViewComponent.gameObject.name);

                    }
                });

                // Sorting before Distinct gives one alphabetical entry per name, even when several
                // animators sit under the same unit object.
                dropdownUnits.dropdown.options = unitsName.OrderBy(s => s).Distinct().ToList();
                dropdownUnits.title.text = "Units";
                // Picking a unit rebuilds the animation list from that option's name, so the
                // animation dropdown's indices are only valid for the list produced by the latest
                // selection.
                dropdownUnits.dropdown.onSelectItem = i => dropdown.dropdown.options = PopulateAnimationsDropdown(dropdownUnits.dropdown.options[i]).OrderBy(s => s).Distinct().ToList();
                
                // Called with an empty name, so the initial list comes from the branch where
                // GameObject.Find returns null and gathers the animations of every animator.
                dropdown.dropdown.options = PopulateAnimationsDropdown("").OrderBy(s => s).Distinct().ToList();
                dropdown.title.text = "Animations";

         


                DebugPanelDataItemButton applyButton = DebugPanelHelper.Button();
                applyButton.title.text = "Apply";
                debugPanelItemContainer.AddItem(applyButton);

                applyButton.button.onClick.AddListener(delegate
                {
                    // Apply replaces the colours directly, so the flag is cleared here and the
                    // next silhouette toggle turns units black again.
                    silhoutee = false;

                    // A negative value means no animation is selected, and nothing is changed.
                    if(dropdown.dropdown.value < 0){
                        return;
                    }
                    var animationName = dropdown.dropdown.options[dropdown.dropdown.value];
                    var unitName = "";
                    // Index 0 of the unit dropdown is treated as no unit filter and leaves
                    // unitName empty; any other index filters by that option's name.
                    if(dropdownUnits.dropdown.value > 0){

                        unitName= dropdownUnits.dropdown.options[dropdownUnits.dropdown.value];
                    }
                    foreach(var animator in animators){
                        int animationIndex = animator.FindAnimationIndex(animationName);
                        ExoSkeletonRenderer renderer =  animator.GetComponent<ExoSkeletonRenderer>();
                        // Because && binds tighter than ||, this reads (no filter and index above
                        // 0) or (filter set, index above 0 and the parent unit's name equals the
                        // filter). For example, with filter "Orc" and index 3, only animators
                        // under an object named "Orc" match.
                        if(unitName =="" && animationIndex > 0|| unitName !="" && animationIndex > 0 && unitName == animator.GetComponentInParent<UnitViewComponent>().gameObject.name)
                        {
                            animator.animationToUse =animationIndex;
                            if(renderer != null){
                                renderer.color =   Color.white;
                            }
                            // A matching animator is set to white and plays the chosen animation
                            // with true passed to Play, so a silhouette tint is cleared here.
                            animator.Play(animator.data.asset.animations[animator.animationToUse].name, true);
                        }
                        else
                        {
                            // A non-matching animator is greyed and reset to animation 0. That
                            // animation is played and then stopped at once, which leaves the unit
                            // in that pose instead of continuing its previous animation.
                            animator.animationToUse = 0;
                            if(renderer != null){
                                renderer.color =   Color.gray;
                            }
                            animator.Play(animator.data.asset.animations[animator.animationToUse].name, true);
                            animator.Stop();
                            }
                        

                    }
                });
                return debugPanelItemContainer.gameObject;
            });
        }
        /// <summary>
        /// Returns every animation name of the object found under the given name, or of all
        /// animators when no object has that name; duplicates are kept here and removed by the
        /// callers' Distinct.
        /// </summary>
        private List<string> PopulateAnimationsDropdown(string name) {
            List<string> animationsName = new List<string>();
            var unit = GameObject.Find(name);

            if(unit!=null){
                // Only the first ExoSkeletonAnimator under the found object is read, so a unit
                // made of several animators lists only one of them.
                var animations = unit.GetComponentInChildren<ExoSkeletonAnimator>().data.asset.animations;
                  animationsName.AddRange(animations.Select(a => a.name).ToList());
            }else{
                var animators = FindObjectsOfType<ExoSkeletonAnimator>();

                animators.ForEach(delegate (ExoSkeletonAnimator animator) {
                    var animations = animator.data.asset.animations;
                    animationsName.AddRange(animations.Select(a => a.name).ToList());
                });
            }

            return animationsName;

        }
    }
}
