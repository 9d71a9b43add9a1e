/*
 * Turns UI navigation events into hex selection on the battle board. Update watches the
 * repository's selected unit or point; when it changes, Update re-enables focus mode and makes
 * this object the EventSystem selection. While the target interaction view renders, Update also
 * keeps a highlight sprite over lastHex. OnMove builds a candidate list from repository data and
 * scores each hex by how well it lines up with the move direction, minus its hex distance. It
 * passes the winner to SelectHex, which previews the matching unit or point through
 * UnitController, and OnSubmit confirms it only if it still matches lastHex.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Hud;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFightNavProxy : MonoBehaviour, ISubmitHandler, IEventSystemHandler, IMoveHandler, ISelectHandler,
    IDeselectHandler
{
    /// <summary>
    /// Cleared and refilled on every OnMove, so it only ever holds the candidates of the latest
    /// move.
    /// </summary>
    private List<HexGridItem<GameHexGridItemData>> hexes = new List<HexGridItem<GameHexGridItemData>>();
    /// <summary>
    /// Highlight instance created by InitFocusMode(true) and destroyed by InitFocusMode(false); it
    /// is null whenever focus mode is off, and every handler that touches it checks for that.
    /// </summary>
    private GameObject selectedHex;
    private Tweener selectedTweener;
    /// <summary>
    /// Doubles as the "already initialised" marker: InitFocusMode(true) only loads and instantiates
    /// the highlight prefab while this is null.
    /// </summary>
    private TargetInteractionViewHex interactionView;
    /// <summary>
    /// The hex that navigation last pointed at; OnSubmit confirms only when the repository's
    /// current selection still sits on this hex.
    /// </summary>
    private HexGridItem<GameHexGridItemData> lastHex;
    /// <summary>
    /// Set when SelectHex asked for one hex but the controller ended up on another; GetCurrentHex
    /// gives it top priority, so the next move is measured from the requested hex.
    /// </summary>
    private HexGridItem<GameHexGridItemData> forcedHex;
    private bool focusModeActive;
    private bool inOnMove;

    private void Start()
    {
        focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;
        InitFocusMode(focusModeActive);
    }

    private void Update()
    {
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        HexGridItem<GameHexGridItemData> selHex = null;
        if (data.selectedUnit != null)
            selHex = data.selectedUnit.HexGridItem;
        else if (data.hasPointSelected)
            selHex = Stage.instance.board.PointToHexItem(data.PointSelected);
        
        // Reacts only to a change of hex, so the setup below runs once per new selection rather
        // than every frame.
        if (selHex != null && selHex != lastHex)
        {
            lastHex = selHex;
            InitFocusMode(true);
            // Moves EventSystem focus here so that the move, submit and select handlers of this
            // object receive the input.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // update selected hex position
        if (selectedHex != null && interactionView != null)
        {
            // While the view is not rendering, the highlight is hidden but kept, so it reappears
            // at lastHex as soon as rendering resumes.
            if (interactionView.rendering)
            {
                if (selectedHex != null && lastHex != null)
                {
                    if (!selectedHex.activeSelf)
                        selectedHex.SetActive(true);
                    selectedHex.transform.position =
                        NewLayerManager
                            .GetLayeredPosition(
                                Layer.LayerName.GRID, lastHex.data.position);
                }
            }
            else if (selectedHex.activeSelf)
                selectedHex.SetActive(false);
        }
    }

    public void InitFocusMode(bool active)
    {
        if (!active)
        {
            // Without interactable the Selectable can no longer take EventSystem focus, so the
            // handlers below stop firing.
            GetComponent<Selectable>().interactable = false;
            if (interactionView != null)
                interactionView = null;
            if (selectedHex != null)
            {
                Object.Destroy(selectedHex);
                selectedHex = null;
            }

            if (selectedTweener != null)
            {
                selectedTweener.Kill();
                selectedTweener = null;
            }
        }
        else
        {
            GetComponent<Selectable>().interactable = true;
            if (interactionView == null)
            {
                // The prefab is loaded once per activation, because the branch is skipped while
                // interactionView is already set.
                GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "SelectedHexagon");
                selectedHex = Instantiate(prefab);
                selectedHex.SetActive(false);
                // Passing true lets the search also find the view while it is inactive.
                interactionView = FindObjectOfType<TargetInteractionViewHex>(true);
            }
        }
    }

    /// <summary>
    /// Re-targets in priority order: the active unit's position, then the selected point, else
    /// nothing. When a hex is found it goes through SelectHex so the controller and highlight
    /// follow.
    /// </summary>
    public void ResetLastHex()
    {
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        Stage stage = Stage.instance;
        if (stage.initiative.ActiveUnit != null)
            lastHex = stage.board.PointToHexItem(stage.initiative.ActiveUnit.position);
        else if (data.hasPointSelected)
            lastHex = stage.board.PointToHexItem(data.PointSelected);
        else
            lastHex = null;
        if (lastHex != null)
            SelectHex(lastHex);
    }

    private void SelectHex(HexGridItem<GameHexGridItemData> hex)
    {
        TargetInteractionView interactionView = FindObjectOfType<TargetInteractionView>();
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        UnitController unitController = FindObjectOfType<UnitController>();
        Stage stage = Stage.instance;

        // force selected unit/point, to make sure the selected point is right
        bool unitSelected = false;
        // A unit candidate standing on the hex wins over the bare point. OnSubmit repeats these
        // same controller calls with true.
        if (data.validUnitToTarget && data.unitCandidates.Count > 0)
        {
            foreach (Unit unit in data.unitCandidates)
            {
                if (unit.HexGridItem.Equals(hex))
                {
                    unitController.SelectUnit(unit.unitView, false);
                    unitSelected = true;
                    break;
                }
            }
        }

        if (!unitSelected) // is a point
            unitController.SelectPoint(hex.data.position, false);

        // set the selHex sprite position
        if (selectedHex != null)
            selectedHex.transform.position =
                NewLayerManager
                    .GetLayeredPosition(
                        Layer.LayerName.GRID, hex.data.position);

        // remember and clear the forcedHex variable again
        lastHex = hex;
        // Cleared before GetCurrentHex so the check below reads the repository's real selection,
        // not a stale forced hex.
        forcedHex = null;
        
        // check if hex has changed
        HexGridItem<GameHexGridItemData> currHex = GetCurrentHex();
        // If selecting made the controller land elsewhere, the requested hex is kept as forcedHex
        // and handed to RemoveStuff, and later navigation continues from it.
        if (currHex != hex)
        {
            Debug.Log($"UIFightNavProxy.SelectHex({hex.data.position}) auto-jumps to {currHex.data.position}. Ignored.");
            forcedHex = hex;
            interactionView.RemoveStuff(true, forcedHex);
        }
        else
            forcedHex = null;
    }

    /// <summary>
    /// Priority: forcedHex, selected unit, selected point, lastHex, then the active unit's hex. The
    /// last branch reads initiative.ActiveUnit without a null check.
    /// </summary>
    private HexGridItem<GameHexGridItemData> GetCurrentHex()
    {
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        Stage stage = Stage.instance;
        HexGridItem<GameHexGridItemData> selHex;
        if (forcedHex != null)
            selHex = forcedHex;
        else if (data.selectedUnit != null)
            selHex = stage.board.PointToHexItem(data.selectedUnit.position);
        else if (data.hasPointSelected)
            selHex = stage.board.PointToHexItem(data.PointSelected);
        else if (lastHex != null)
            selHex = lastHex;
        else
            selHex = stage.board.PointToHexItem(stage.initiative.ActiveUnit.position);
        return selHex;
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Debug.Log($"!!!!! UIFightNavProxy.OnSubmit event:{eventData}");
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        Stage stage = Stage.instance;
        UnitController unitController = FindObjectOfType<UnitController>();
        if (data.selectedUnit != null)
        {
            HexGridItem<GameHexGridItemData> unitHex =
                stage.board.PointToHexItem(data.selectedUnit.position);
            // Confirms only if the unit is still on the hex navigation last pointed to; otherwise
            // submit does nothing.
            if (unitHex == lastHex)
                unitController.SelectUnit(data.selectedUnit.unitView, true);
        }
        else if (data.hasPointSelected)
        {
            HexGridItem<GameHexGridItemData> selHex = stage.board.PointToHexItem(data.PointSelected);
            if (selHex == lastHex)
                unitController.SelectPoint(data.PointSelected, true);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Clearing lastHex makes the next Update see the current selection as new, which re-runs
        // InitFocusMode(true) and repositions the highlight.
        lastHex = null;
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        Debug.Log($"!!!!! UIFightNavProxy.OnSelect event:{eventData} sel:{selected?.name}");
        if (selectedHex == null)
            return; // no hex to animate

        if (selectedTweener != null)
            selectedTweener.Kill();
        // Any previous heartbeat tween is killed first, so only one animation drives the sprite;
        // Update reactivates the object.
        selectedTweener = AppleTVFocusModeUtils.HeartbeatSpriteRenderer(selectedHex.GetComponent<SpriteRenderer>());
        // ensure tile deactivated to avoid precedence issues with multiple animations
        selectedHex.SetActive(false);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (selectedHex == null)
            return; // no hex to animate

        if (selectedTweener != null)
        {
            selectedTweener.Kill();
            selectedTweener = null;
        }
        // make sprite transparent, so it won't look "ghosted" if reactivated by OnMove()
        SpriteRenderer sprite = selectedHex.GetComponent<SpriteRenderer>();
        // Only alpha is zeroed, so the RGB tint stays as it was.
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
        // ensure tile deactivated to avoid precedence issues with multiple animations
        selectedHex.SetActive(false);
    }

    public void OnMove(AxisEventData eventData)
    {
        if (!interactionView.rendering)
            return; // when menus are open - let Unity choose the next target.
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        Vector2 dir = eventData.moveVector.normalized;
        InterfaceDataRepository data = InterfaceDataRepository.instance;
        Debug.Log($"!!!!! UIFightNavProxy.OnMove event:{eventData} sel:{selected?.name} dir:{dir}");

        hexes.Clear();
        // When the repository targets units, candidates are the walkable hexes, plus unit hexes
        // when a skill applies. Otherwise only the hex candidates are used, and only when a skill
        // applies. An empty list leaves the selection unchanged.
        if (data.targetsUnits)
        {
            hexes.AddRange(data.reachableHexes.walkables);
            if (data.canApplySkillOnSelectedUnit)
            {
                for (int i = 0; i < data.unitCandidates.Count; i++)
                {
                    Unit unit = data.unitCandidates[i];
                    hexes.Add(unit.HexGridItem);
                }
            }
        }
        else if (data.canApplySkillOnSelectedUnit)
            hexes.AddRange(data.hexCandidates);

        if (hexes.Count > 0)
        {
            HexGridItem<GameHexGridItemData> selHex = GetCurrentHex();
            // tracking *if* and *how* we want to move is our's to decide.
            float bestScore = float.NegativeInfinity;
            HexGridItem<GameHexGridItemData> bestHex = null;

            for (int i = 0; i < hexes.Count; i++)
            {
                HexGridItem<GameHexGridItemData> hex = hexes[i];
                // A zero-length offset, meaning the current hex itself, is skipped by the check
                // below.
                Vector2 hexDir = hex.data.position - selHex.data.position;

                float hexDirLen = hexDir.magnitude;
                if (hexDirLen > 0)
                {
                    // cosine is a measure of "alignment" of the two directions
                    float cosine = Vector2.Dot(hexDir / hexDirLen, dir);
                    // Keeps only hexes in the half-plane ahead of the input direction.
                    if (cosine > 0) // min 90* aperture angle
                    {
                        // alignment minus distance in hex steps
                        int distance = HexCoord.Distance(hex.coord, selHex.coord);
                        // Cosine lies in (0,1] and distance is an integer, so a nearer hex always
                        // wins and alignment only breaks ties. For example, moving right, a hex
                        // one step away at 60° scores 0.5-1=-0.5, which beats a perfectly aligned
                        // hex two steps away at 1-2=-1.
                        float score = cosine - distance;
                        if (score > bestScore)
                        {
                            bestScore = score;
                            bestHex = hex;
                        }
                    }
                }
            }

            // When no hex lies ahead, nothing is selected but the event is still consumed below.
            if (bestHex != null)
                SelectHex(bestHex);
        }

        inOnMove = true;
        // Marks the event as handled.
        eventData.Use();
        // tricking Unity to not move currentSelectedGameObject back to nav item matching orig dir.
        // (our move was not nav-based)
        eventData.selectedObject = gameObject;
        inOnMove = false;
    }
}
