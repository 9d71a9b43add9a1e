/*
 * Scene-level singleton that connects the running Stage to the HUD, input and fight events. Awake
 * preloads effects and ability definitions, and Start caches the UnitController that the end-turn
 * handler uses. Each frame, Update advances the Stage and toggles unit lifebars from the MoreInfo
 * button. MapSceneReset tears down the Stage, HUD singletons and the event hub.
 * ResetSingletonsState runs the same teardown after clearing the data singletons, and ReloadLevel
 * calls ResetSingletonsState before loading the scene again.
 */
using System.Collections.Generic;
using Elrizo.AssetBundles;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Elrizo.Legends.Controller.Game
{
    public class StageControllerComponent : MonoSingleton<StageControllerComponent>
    {
        private UnitController unitController;
        private bool unitsLifebarOn;

        public void Awake()
        {
            // PreloadFX runs as a coroutine so the effects preload is pushed one frame later,
            // while ability definitions load right away in Awake.
            StartCoroutine(PreloadFX());
            AbilitiesDefinitions.instance.Load();
        }

        public System.Collections.IEnumerator PreloadFX()
        {
            
            // Yielding null first makes FXManager.Preload run on the next frame rather than during
            // Awake.
            yield return null;
            FXManager.Instance.Preload();
            yield break;
        }

        public void Start()
        {
            // Cached here for FightEndTurnHandler; a fight end-turn event raised before Start has
            // run would find this field still null.
            unitController = FindObjectOfType<UnitController>();
        }

        public void OnEnable()
        {
            // The three listeners added here are the same ones OnDisable removes, so a disabled
            // component gets no events.
            Events.instance.AddListener<global::Elrizo.Legends.Model.Game.EntityRemovedEvent>(EntityRemovedEventHandler);
            Events.instance.AddListener<global::Elrizo.Legends.Model.Game.FightEndTurn>(FightEndTurnHandler);
            Events.instance.AddListener<global::Elrizo.Legends.Model.Game.FightStartedEvent>(FightStartedEventHandler);
        }

        public void OnDisable()
        {
            Events.instance.RemoveListener<global::Elrizo.Legends.Model.Game.EntityRemovedEvent>(EntityRemovedEventHandler);
            Events.instance.RemoveListener<global::Elrizo.Legends.Model.Game.FightEndTurn>(FightEndTurnHandler);
            Events.instance.RemoveListener<global::Elrizo.Legends.Model.Game.FightStartedEvent>(FightStartedEventHandler);
        }
        
        private void FightEndTurnHandler(global::Elrizo.Legends.Model.Game.FightEndTurn theEvent)
        {
            unitController.FightEndTurn();
        }

        private void FightStartedEventHandler(global::Elrizo.Legends.Model.Game.FightStartedEvent theEvent)
        {
            PowerBarsVisibility.Instance.FightStarted();


        }

        public void EntityRemovedEventHandler(global::Elrizo.Legends.Model.Game.EntityRemovedEvent theEvent)
        {
        }

        /// <summary>
        /// Undoes the player-only part of AddUnitView. The initiative portrait is not removed here.
        /// </summary>
        public void RemoveUnitFromHud(UnitViewComponent unitView)
        {
            ActionPointsBar.Inst.RemoveActionPointsBar(unitView);
            SkillsBar.InstSkill.RemoveSkillPortraits(unitView);
        }
        
        public float ellipseWidth = 1.0f;
        public float ellipseHeight = 1.0f;
        
        /// <summary>
        /// This holds Stage.instance and is refreshed in Update while a Stage exists, since
        /// MapSceneReset sets Stage.instance to null.
        /// </summary>
        Stage stage = Stage.instance;

        public void Update()
        {
            if (!Stage.IsInstanceValid)
                return;
            // stage is refreshed and updated only when Stage is valid, so a reset Stage is not
            // rebuilt here. Input is then handled.
            stage = Stage.instance;
            stage.Update();

            // The lifebar keys are read only while the stage's unit controller exists and accepts
            // input. ButtonUp is checked before ButtonDown, so a release is handled first.
            if (Stage.instance.unitController != null && Stage.instance.unitController.CanAcceptInput)
            {
                if (Input.GetButtonUp("MoreInfo"))
                {
                    ShowUnitsLifebar(false);
                } else if (Input.GetButtonDown("MoreInfo"))
                {
                    ShowUnitsLifebar(true);
                }
            }
        }

        public void StartFight()
        {
            stage.StartFight();
        }

        /// <summary>
        /// Each data singleton is reset and then nulled. The scene-level teardown in MapSceneReset
        /// runs last.
        /// </summary>
        public void ResetSingletonsState()
        {
            SimpleDataAccess.instance.Reset();
            SimpleDataAccess.instance = null;
            
            AbilitiesDefinitions.instance.Reset();
            StatsParser.instance.Reset();
            UnityDefinitionsParser.instance = null;

            MapSceneReset();
        }

        /// <summary>
        /// Refills the static Unit.codeNames list and tears down the Stage and the HUD singletons.
        /// Each one is reset only if it exists, then nulled. The camera adjust flag is turned off,
        /// and the event hub is destroyed at the end.
        /// </summary>
        public void MapSceneReset()
        {
			Unit.codeNames = new List<string> { "Cloud", "Tooth", "Vain", "Snake", "X", "Dusk", "Nightshade", "Shadow", "Haunt", "Edge" };
			
            if (Stage.IsInstanceValid)
            {
                Stage.instance.Reset();
                Stage.instance = null;
            }

            if (InitiativeBar.initiativeInst != null)
            {
                InitiativeBar.initiativeInst.Reset();
                InitiativeBar.initiativeInst = null;
            }

			ActionPointsBar.Inst = null;
			InterfaceDataRepository.instance = null;

			if (SkillsBar.InstSkill != null)
            {
                SkillsBar.InstSkill.Reset();
                SkillsBar.InstSkill = null;
            }

            if (CameraBase.IsInstanceValid)
            {
                CameraBase.Instance.gameplayCamera.CameraAdjust = false;
            }

            // Runs after all the other teardown. Later code that reads Events.instance meets
            // whatever the Events class provides once its instance is destroyed.
            Events.DestroyInstance();
        }

        protected override void DoOnDestroy()
        {
            MapSceneReset();
        }

        /// <summary>
        /// The singletons are cleared before the active scene is reloaded by name through the asset
        /// bundle loader, so the new scene builds fresh state.
        /// </summary>
        public void ReloadLevel()
        {
            ResetSingletonsState();
            AssetBundleManager.LoadScene("scenes", SceneManager.GetActiveScene().name, false);
        }

        public void EndTurn()
        {
            // Ignored until the current turn action reports finished, so a turn cannot end
            // mid-action.
            if (!Stage.instance.turnActionController.TurnActionFinished)
                return;


            
            stage.EndTurn();
        }

        /// <summary>
        /// Units with either NOT_IN_INITIATIVE_BAR state get no HUD at all. Every other unit gets
        /// an initiative portrait, and only non-AI units also get an action points bar and a skills
        /// bar.
        /// </summary>
        public void AddUnitView(UnitViewComponent unitView)
        {
            if (unitView.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR") || unitView.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR_VISUAL_ONLY"))
            {
                return;
            }

            InitiativeBar.initiativeInst.AddPortrait(unitView);

            if (!unitView.GetUnit().isAI)
            {
                ActionPointsBar.Inst.AddActionPointsBar(unitView);
                SkillsBar.InstSkill.AddSkillsBar(unitView);
            }
        }

        /// <summary>
        /// Sets the over-unit health bar on every unit that can show one. A unit is skipped when
        /// its confirm button socket is missing or already has two or more children. The flag
        /// recorded at the end drives ToggleUnitsLifebar.
        /// </summary>
        public void ShowUnitsLifebar(bool on)
        {
            foreach (Unit unit in stage.units)
            {
                if (unit.CanShowLifebar())
                {
                    if (unit.unitView.confirmButtonSocket != null && unit.unitView.confirmButtonSocket.childCount < 2)
                    {
                        unit.unitView.SetHealthBarOverUnit(on, false);
                    }
                }
            }

            // Hiding raises UnitTargettingChanged, and showing hides the debug panel if one
            // exists.
            if (!on)
            {
                Events.instance.Raise(new UnitTargettingChanged());
            }

            if (on)
            {
                DebugPanelController debugPanelController = DebugPanelController.GetDebugPanel();
                if (debugPanelController != null)
                    debugPanelController.Hide();
            }

            unitsLifebarOn = on;
        }

        public void ToggleUnitsLifebar()
        {
            ShowUnitsLifebar(!unitsLifebarOn);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            ShowUnitsLifebar(false);
        }

        /// <summary>
        /// Opens the options window only when it is not busy, and hides the in-game HUD with it.
        /// </summary>
        public void ShowOptions()
        {
            UIOptions uiOptions = FindObjectOfType<UIOptions>();
            if (!uiOptions.IsBusy())
            {
                uiOptions.OpenWindow(true);
                PowerBarsVisibility.Instance.HideHudInGame();
            }
        }

        /// <summary>
        /// Closes the options only when the HUD is not already mid-hide and the window is not busy;
        /// the HUD is then shown again.
        /// </summary>
        public void HideOptions()
        {
            UIOptions uiOptions = FindObjectOfType<UIOptions>();
            if ((PowerBarsVisibility.Instance.hidingHUD == false) && (uiOptions.IsBusy() == false))
            {
                uiOptions.OnCancel();
                PowerBarsVisibility.Instance.ShowHudInGame( "" );
            }
        }
    }
}
