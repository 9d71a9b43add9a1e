/*
 * Shows floating combat text and icons over units. It subscribes to damage, heal, miss and evade
 * events and also exposes Raise methods for other callers. Each popup is created from a prefab
 * loaded from the "scenario" asset bundle, placed at the unit, and passed to SetLabelPopUpQueue.
 * That method staggers popups per unit view through a running delay kept in popUpDelays.
 * RemovePopUp reduces that delay, and the popup is given this manager and its unit view so it can
 * reach back. Prefab fields are filled in Start, so popups raised before Start find them unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.Model.Common;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using DarkTonic.MasterAudio;

public class PopupManager : MonoSingleton<PopupManager>
{
    private GameObject labelPopupPrefab;
    private GameObject labelPopupHealthDamagePrefab;
    private GameObject labelPopupArmorDamagePrefab;
    private GameObject iconPopupPrefab;

    /// <summary>
    /// Text and outline colour pairs for each popup kind. The neutral pair is applied to Missed and
    /// Dodged labels.
    /// </summary>
    private Color damageColor = new Color(1f, 0f, 0f);
    private Color damageColorOutline = new Color(0.4f, 0f, 0f);

    private Color armorDamageColor = Util.Color(227, 227, 227);
    private Color armorDamageColorOutline = new Color(0.2f, 0.2f, 0.2f);

    private Color healColor = Util.Color(63, 255, 254);
    private Color healColorOutline = Util.Color(12, 126, 126);

    private Color neutralColor = new Color(1f, 1f, 1f);
    private Color neutralColorOutline = new Color(0.3f, 0.3f, 0.3f);

    // Clearly dirty but effective
    private Dictionary<UnitViewComponent,float> popUpDelays = new Dictionary<UnitViewComponent, float>();
    
    /// <summary>
    /// Added to a unit's running delay for every queued popup. It is also the amount that
    /// RemovePopUp takes off.
    /// </summary>
    public float delayTime;

    void Start()
    {
        // Prefab
        labelPopupPrefab = GetLabelPopupPrefab("LabelPopUp");
        iconPopupPrefab = GetLabelPopupPrefab("IconPopUp");
        labelPopupArmorDamagePrefab = GetLabelPopupPrefab("LabelPopUpArmorDamage");
        labelPopupHealthDamagePrefab = GetLabelPopupPrefab("LabelPopUpHealthDamage");

        // Precache Shader
        LabelPopUp popup = CreatePopup(new Vector3(1000, 1000, 1000), UnityEngine.Color.red, UnityEngine.Color.red, "CACHE");
        // The popup is spawned far off screen and removed shortly after it has been rendered once.
        // Its LabelPopUp component is destroyed at once, so it never runs its own behaviour.
        Destroy(popup.gameObject, 0.3f);
        Destroy(popup);
    }

    private static GameObject GetLabelPopupPrefab(string prefabName)
    {
        // Loads from the bundle on every call, including the per-call loads in RaiseGenericPopup
        // with a custom id and in RaiseEpicPopup.
        return AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
    }

    public void RemovePopUp(UnitViewComponent unitView)
    {
        // Views with no entry are ignored. When the running delay falls to zero or below, the
        // entry is dropped, so the unit's next popup starts with no delay.
        if (popUpDelays.ContainsKey(unitView))
        {
            popUpDelays[unitView] -= delayTime;

            if (popUpDelays[unitView] <= 0f)
            {
                popUpDelays.Remove(unitView);
            }
        }
    }

    /// <summary>
    /// When enabled, it will start listening to UnitAttackEvents, and
    /// spawn damge numbers when they occur.
    /// </summary>
    void OnEnable()
    {
        Events.instance.AddListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
        Events.instance.AddListener<UnitHealedEvent>(UnitHealedEventHandler);
        Events.instance.AddListener<UnitMissedAttack>(UnitMissedAttackHandler);
        Events.instance.AddListener<UnitEvadedAttack>(UnitEvadedAttackHandler);
    }

    /// <summary>
    /// When Disabled, it will unsubscribe from the events it suscribes
    /// to.
    /// </summary>
    void OnDisable()
    {
        Events.instance.RemoveListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
        Events.instance.RemoveListener<UnitHealedEvent>(UnitHealedEventHandler);
        Events.instance.RemoveListener<UnitMissedAttack>(UnitMissedAttackHandler);
        Events.instance.RemoveListener<UnitEvadedAttack>(UnitEvadedAttackHandler);
    }

    /// <summary>
    /// Example with delayTime 0.2: the first popup on a unit plays at 0 and stores 0.2, the second
    /// plays at 0.2 and stores 0.4, and the third plays at 0.4. Delays are tracked per unit view,
    /// so popups on different units do not wait for each other.
    /// </summary>
    private void SetLabelPopUpQueue(UnitViewComponent targetUnitView, LabelPopUp labelPopup)
    {
        float delay = 0.0f;

        if (popUpDelays.ContainsKey(targetUnitView))
        {
            delay = popUpDelays[targetUnitView];
            popUpDelays[targetUnitView] += delayTime;
        }
        else
        {
            popUpDelays.Add(targetUnitView, delayTime);
        }
        labelPopup.SetPopUpManager(this,targetUnitView);
        labelPopup.PlayAnimation(delay);
    }

    private void UnitAttackPostDamageHandler(UnitAttackPostDamage theEvent)
    {
        // Targets in the HIDE_DAMAGE state show no damage number at all.
        if (theEvent.target.states.IsOn("HIDE_DAMAGE"))
        {
            return;
        }
        UnitViewComponent targetUnitView = theEvent.target.unitView;

        if (targetUnitView != null && targetUnitView.confirmButtonSocket!=null)
        {
            // A damageType of 0 selects the health-damage prefab, and any other value selects the
            // armor-damage prefab. Either prefab keeps its own colours.
            GameObject proto = Instantiate(theEvent.damageType == 0 ? labelPopupHealthDamagePrefab : labelPopupArmorDamagePrefab) as GameObject;
            var attachPoints = new List<Vector2>();
            targetUnitView.AttachPointContainer.GetAttachPoints("Head", attachPoints);
            // The cast to Vector2 drops the socket's z, so the popup sits at z 0.
            proto.transform.position = (Vector2)targetUnitView.confirmButtonSocket.position;
            var labelPopup = proto.GetComponent<LabelPopUp>();
            labelPopup.TextValue = theEvent.damageDone.ToString();
            SetLabelPopUpQueue(targetUnitView, labelPopup);
        }
        else
        {
            // Reached when the target has no view or its view has no confirm button socket. No
            // popup is created and nothing is queued.
            Debug.LogError($"UnitAttackPostDamageHandler for unit {theEvent.unit} cannot be ejecuted because targetUnitView.confirmButtonSocket is null");
        }
    }

    private void UnitHealedEventHandler(UnitHealedEvent theEvent)
    {
        var unit = theEvent.target;
        // The custom-prefab path keeps the healing prefab's own colours, so the black passed here
        // is not applied.
        RaiseGenericPopup(unit, UnityEngine.Color.black,theEvent.healedAmount.ToString(),"LabelPopUpHealing");
    }

    private void UnitMissedAttackHandler(UnitMissedAttack theEvent)
    {
        // Here the popup goes over the event's unit, and the view is used without a null check.
        UnitViewComponent targetUnitView = theEvent.unit.unitView;

        GameObject proto = Instantiate(labelPopupPrefab) as GameObject;
        var attachPosints = new List<Vector2>();
        targetUnitView.AttachPointContainer.GetAttachPoints("Head", attachPosints);
        // Vector3.up / 1.5 lifts the label by about 0.67 world units above the reference
        // transform. The same offset is used by every Raise method.
        proto.transform.position = targetUnitView.AttachPointContainer.ReferenceTransform.position + Vector3.up/1.5f; ;
        LabelPopUp labelPopup = proto.GetComponent<LabelPopUp>();
        labelPopup.textMeshProUGUI.color = neutralColor;
        labelPopup.textMeshProUGUI.outlineColor = neutralColorOutline;
        labelPopup.TextValue = "Missed";
        SetLabelPopUpQueue(targetUnitView, labelPopup);
    }

    private void UnitEvadedAttackHandler(UnitEvadedAttack theEvent)
    {
        UnitViewComponent targetUnitView = theEvent.unit.unitView;

        GameObject proto = Instantiate(labelPopupPrefab) as GameObject;
        var attachPosints = new List<Vector2>();
        targetUnitView.AttachPointContainer.GetAttachPoints("Head", attachPosints);
        proto.transform.position = targetUnitView.AttachPointContainer.ReferenceTransform.position + Vector3.up/1.5f; ;
        LabelPopUp labelPopup = proto.GetComponent<LabelPopUp>();
        labelPopup.textMeshProUGUI.color = neutralColor;
        labelPopup.textMeshProUGUI.outlineColor = neutralColorOutline;
        labelPopup.TextValue = "Dodged";
        SetLabelPopUpQueue(targetUnitView, labelPopup);
    }

    /// <summary>
    /// A null customPrefabId builds the default label with the given text colour and a black
    /// outline. Otherwise the named prefab is loaded and only its text is set.
    /// </summary>
    public void RaiseGenericPopup(Unit unit, UnityEngine.Color color, String text, String customPrefabId=null)
    {
        UnitViewComponent unitView = unit.unitView;
        var attachPoints = new List<Vector2>();
        unitView.AttachPointContainer.GetAttachPoints("Head", attachPoints);
        var position = unitView.AttachPointContainer.ReferenceTransform.position + Vector3.up/1.5f;
        LabelPopUp popup = null;
        if (customPrefabId == null)
        {
            popup = CreatePopup(position, color, UnityEngine.Color.black, text);

        }
        else
        {
            var prefab = GetLabelPopupPrefab(customPrefabId);
            popup = CreatePopup(position, prefab, text);
        }
        SetLabelPopUpQueue(unitView, popup);
    }

    public void RaiseEpicPopup(Unit unit)
    {
        var prefab = GetLabelPopupPrefab("LabelPopUpEpic");
        UnitViewComponent unitView = unit.unitView;
        var attachPoints = new List<Vector2>();
        unitView.AttachPointContainer.GetAttachPoints("Head", attachPoints);
        var position = unitView.AttachPointContainer.ReferenceTransform.position + Vector3.up/1.5f;
        LabelPopUp popup = CreatePopup(position, prefab, "EPIC!!");
        SetLabelPopUpQueue(unitView, popup);
        // Plays the sound at the same time as the popup is queued, not when the popup's delayed
        // animation plays.
        MasterAudio.PlaySound("krl_sfx_genericCombat_epicPopup");
    }

    public void RaiseIconPopup(Unit unit, Sprite icon)
    {
        UnitViewComponent unitView = unit.unitView;
        var attachPoints = new List<Vector2>();
        unitView.AttachPointContainer.GetAttachPoints("Head", attachPoints);
        var position = unitView.AttachPointContainer.ReferenceTransform.position + Vector3.up/1.5f;
        // The icon prefab must carry a LabelPopUp and a descendant named IconImage with an Image,
        // because both are read without checks.
        var bj = Instantiate(iconPopupPrefab);
        bj.transform.position = position;
        var popup= bj.GetComponent<LabelPopUp>();
        popup.transform.FindDeepChild("IconImage").GetComponent<UnityEngine.UI.Image>().sprite = icon;
        SetLabelPopUpQueue(unitView, popup);
    }

    /// <summary>
    /// Builds from the default label prefab and overrides both the text colour and the outline
    /// colour.
    /// </summary>
    private LabelPopUp CreatePopup(Vector3 position, UnityEngine.Color color, UnityEngine.Color outlineColor, String text)
    {
        GameObject proto = Instantiate(labelPopupPrefab) as GameObject;
        proto.transform.position = position;
        LabelPopUp labelPopup = proto.GetComponent<LabelPopUp>();
        labelPopup.textMeshProUGUI.color = color;
        labelPopup.textMeshProUGUI.outlineColor = outlineColor;
        labelPopup.TextValue = text;
        return labelPopup;
    }

    /// <summary>
    /// Sets only the position and the text, so the given prefab's own styling is kept.
    /// </summary>
    private LabelPopUp CreatePopup(Vector3 position, GameObject prefab, String text)
    {
        GameObject proto = Instantiate(prefab) as GameObject;
        proto.transform.position = position;
        LabelPopUp labelPopup = proto.GetComponent<LabelPopUp>();
        labelPopup.TextValue = text;
        return labelPopup;
    }
}
