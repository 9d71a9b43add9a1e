/*
 * Runs a tutorial overlay that guides the player to one board action at a time and narrows what
 * the unit controller accepts. Most Show methods place one content panel, set hit filters on the
 * unit controller, fade the canvas in and take over the gameplay camera. Filters, activeContent
 * and the queued action are shared state, so each new Show replaces what an earlier one set. Bus
 * events undo it: a unit starting an activity or the fight turn ending calls Hide, which clears
 * the filters, fades out and then deactivates the panel.
 */
using System;
using DG.Tweening;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.Tutorial
{
  public class TutorialGuidedCover : MonoSingleton<TutorialGuidedCover>
  {
    [SerializeField]
    private Camera worldCamera;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private RectTransform endTurnContent;

    [SerializeField]
    private RectTransform movementSimpleContent;

    [SerializeField]
    private GameObject movementSimpleConfirmContent;

    [SerializeField]
    private GameObject movementSimpleConfirmUnitContent;

    [SerializeField]
    private RectTransform moveMeleeRangeContent;

    [SerializeField]
    private GameObject moveMeleeRangeConfirmContent;

    [SerializeField]
    private TextMeshProUGUI movementSimpleText;

    [SerializeField]
    private Image highlight;

    [SerializeField]
    private RectTransform endTurnButton;

    [SerializeField]
    private UnitController unitController;

    [SerializeField]
    private RectTransform root;

    /// <summary>
    /// The panel now shown; while null, Hide does nothing.
    /// </summary>
    private GameObject activeContent;
    /// <summary>
    /// One-shot action run by the next UnitTargettingChanged event; it clears itself after running.
    /// </summary>
    private Action queuedUnitTargettingChangedAction;

    private CanvasScaler canvasScaler;
    /// <summary>
    /// Canvas units one world unit should span when root's scale is 1.
    /// </summary>
    private float sizeReference = 125;

    protected override void OnAwake()
    {
      canvasScaler = canvas.GetComponent<CanvasScaler>();
    }

    /// <summary>
    /// Resets root to scale 1 before measuring, since the conversion is made into root's own space
    /// and a scale left from an earlier call would skew it.
    /// </summary>
    private void InitScale()
    {
      root.localScale = Vector3.one;
      LayoutRebuilder.ForceRebuildLayoutImmediate(root);
      Vector3 worldPos = worldCamera.transform.position;
      Vector2 canvasPos0 = Util.ConvertPositionFromWorldToCanvas(worldCamera, worldPos, root, canvas.worldCamera);
      Vector3 worldPos2 = worldPos + Vector3.right;
      Vector2 canvasPos1 = Util.ConvertPositionFromWorldToCanvas(worldCamera, worldPos2, root, canvas.worldCamera);
      Vector2 delta = canvasPos1 - canvasPos0;
      Debug.Log($"Tutorial: {delta.ToStringDetailed()}");
      // If one world unit along x spans 250 canvas units, scale is 250 / 125 = 2.
      float scale = delta.x / sizeReference;
      root.localScale = new Vector3(scale, scale, 1);
      LayoutRebuilder.ForceRebuildLayoutImmediate(root);
    }

    private void Show()
    {
      canvas.enabled = true;
      canvasGroup.DOFade(1, .2f);
      // Hide hands the camera back by clearing this flag.
      CameraBase.Instance.gameplayCamera.TakenOver = true;
    }

    public void ShowEndTurn()
    {
      // Uses the unscaled root, and both filters return false for every point and unit.
      root.localScale = Vector3.one;
      LayoutRebuilder.ForceRebuildLayoutImmediate(root);
      unitController.pointHitFilter = (vector2, b) => false;
      unitController.unitHitFilter = (component, b) => false;
      Show();
      endTurnContent.gameObject.SetActive(true);
      endTurnContent.position = endTurnButton.position;
      activeContent = endTurnContent.gameObject;
    }

    public void ShowMovementSingle(string cinematicId)
    {
      InitScale();
      Vector3 worldPos = new CinematicHelper().FindCinematicPos(cinematicId);
            // The hex under the cinematic position is the only one the point filter accepts.
            HexGridItem<GameHexGridItemData> hexItem = Stage.instance.board.PointToHexItem((Point)worldPos);
      unitController.pointHitFilter = (pos, confirm) =>
      {
        // When the second argument is true the hex is not checked.
        if (confirm) return true;
        bool b = Stage.instance.board.PointToHexItem(pos) == hexItem;
        // The confirm hint stays visible until Hidden turns it off.
        if (b) movementSimpleConfirmContent.SetActive(true);
        return b;
      };
      unitController.unitHitFilter = (component, b) =>
      {
        // Any unit is accepted, and the unit confirm hint is shown.
        movementSimpleConfirmUnitContent.SetActive(true);
        return true;
      };
      // Converted into the parent's space because anchoredPosition is measured relative to the
      // parent.
      Vector2 canvasPos = Util.ConvertPositionFromWorldToCanvas(worldCamera, worldPos, movementSimpleContent.parent.GetComponent<RectTransform>(), canvas.worldCamera);
      movementSimpleContent.anchoredPosition = canvasPos;
      Show();
      movementSimpleContent.gameObject.SetActive(true);
      activeContent = movementSimpleContent.gameObject;
    }

    public void ShowMovementMeleeRangeSimple(string cinematicId)
    {
      // Only sets the text; the panel appears when the next UnitTargettingChanged event runs the
      // queued action.
      movementSimpleText.SetFinalText("Move next to the enemy");
      queuedUnitTargettingChangedAction = () =>
      {
        ShowMovementSingle(cinematicId);
        queuedUnitTargettingChangedAction = null;
      };
    }
    
    public void ShowMeleeAttackSimple(string cinematicId)
    {
      movementSimpleText.SetFinalText("Attack the Enemy");
      ShowMovementSingle(cinematicId);
    }

    public void ShowMovementMeleeRange(string cinematicId)
    {
      InitScale();
      Vector2 worldPos = new CinematicHelper().FindCinematicUnit(cinematicId).GetUnit().position;
            HexGridItem<GameHexGridItemData> hexItem = Stage.instance.board.PointToHexItem(worldPos);
      unitController.pointHitFilter = (pos, confirm) =>
      {
        if (confirm) return true;
        // Accepts the unit's own hex and hexes one step away; a hex two steps away gives distance
        // 2 and is rejected. The unit filter is not touched, so whatever was set before stays.
        return HexCoord.Distance(Stage.instance.board.PointToHexItem(pos).coord, hexItem.coord) < 2;
      };
      // Converted into the parent's own units, as ShowMovementSingle does.
      Vector2 canvasPos = Util.ConvertPositionFromWorldToCanvas(worldCamera, worldPos, moveMeleeRangeContent.parent.GetComponent<RectTransform>(), canvas.worldCamera);
      moveMeleeRangeContent.anchoredPosition = canvasPos;
      Show();
      moveMeleeRangeContent.gameObject.SetActive(true);
      activeContent = moveMeleeRangeContent.gameObject;
    }

    private void Hide()
    {
      // Repeated Hide calls, or events with nothing shown, do nothing.
      if (activeContent != null)
      {
        unitController.unitHitFilter = null;
        unitController.pointHitFilter = null;
        // Stops any fade-in still running so it does not compete with the fade-out.
        canvasGroup.DOKill();
        canvasGroup.DOFade(0, .2f).OnComplete(Hidden);
        CameraBase.Instance.gameplayCamera.TakenOver = false;
      }
    }

    private void Hidden()
    {
      // Runs once the fade-out completes; both confirm hints are reset so the next Show starts
      // with them hidden.
      canvas.enabled = false;
      activeContent.gameObject.SetActive(false);
      movementSimpleConfirmContent.SetActive(false);
      movementSimpleConfirmUnitContent.SetActive(false);
      activeContent = null;
    }

    private void FightEndTurn(FightEndTurn e)
    {
      Hide();
    }
    
    private void UnitStartedActivity(UnitStartedActivity e)
    {
      Hide();
    }
    
    private void UnitTargettingChanged(UnitTargettingChanged e)
    {
      // Does nothing when no action is queued.
      queuedUnitTargettingChangedAction?.Invoke();
    }

    /// <summary>
    /// Listening follows the component's enabled state; OnDisable removes the same three handlers.
    /// </summary>
    public void OnEnable()
    {
      Events.instance.AddListener<UnitStartedActivity>(UnitStartedActivity);
      Events.instance.AddListener<FightEndTurn>(FightEndTurn);
      Events.instance.AddListener<UnitTargettingChanged>(UnitTargettingChanged);
    }

    public void OnDisable()
    {
      Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedActivity);
      Events.instance.RemoveListener<FightEndTurn>(FightEndTurn);
      Events.instance.RemoveListener<UnitTargettingChanged>(UnitTargettingChanged);
    }
  }
}
