/*
 * Shows a timeline of one run, built from the MorgueManager's recorded times, as a window managed
 * by UIManager. Awake registers the window under "map_item_store" together with the visibility
 * settings for the inventory and heroes bar. SetupDefeatPanel stores a completion callback, pulls
 * out the "Time" entry as the total, and creates one row per remaining entry in order of start
 * time. OpenWindow and CloseWindow tell UIManager about the change unless told not to, then play
 * the show animation or hide the content. TryAgainAction invokes the stored callback, so it needs
 * SetupDefeatPanel to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Morgue;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
public class UIDefeatPanel : MonoBehaviour, IUIWindow
{
    public Transform content;
    private System.Action onCompleteAction;
    public TextMeshProUGUI timeTexts;
    public TextMeshProUGUI totalDuration;
    public RectTransform itemContentTransform;
    public MorgueQuestItem questItemPrefab;
    public MorgueFightItem fightItemPrefab;
    public MorgueUseItemItem useItemItemPrefab;
    public MorgueBuyItemItem buyItemItemPrefab;
    public SpriteListAsset flagIcons;
    public SpriteListAsset itemIcons;
    public MorgueSharerManager morgueShareManager;
    public GameObject shareRoot;
    public RectTransform storePanel;
    public RectTransform title;

    # region Unity Methods
    /// <summary>
    /// All data references should be established here.
    /// </summary>
    private void Awake()
    {
        // When this window shows, map_inventory and map_heroes_bar get both flags false. When it
        // hides, they get both flags true.
        UIManager manager = MonoSingleton<UIManager>.Instance;
        manager.RegisterWindow("map_item_store",
            this, false, true, new UIManager.WindowsVisibilityMatrix()
            {
                onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "map_inventory",
                        new UIManager.WindowsVisibilityMatrixDef(false, false)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "map_heroes_bar",
                        new UIManager.WindowsVisibilityMatrixDef(false, false))
                },
                onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "map_inventory",
                        new UIManager.WindowsVisibilityMatrixDef(true, true)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "map_heroes_bar",
                        new UIManager.WindowsVisibilityMatrixDef(true, true))
                }
            }
            , 0);
    }

    /// <summary>
    /// Initializations should be done here.
    /// </summary>
    private void Start()
    {
    }
    #endregion

    public void Initialize()
    {

    }

    public void SetData(string data)
    {

    }

    public void SetupDefeatPanel(string content, Action onCompleteAction)
    {
        this.onCompleteAction = onCompleteAction;
        SetData(content);
        // The entries are sorted by start time so the rows appear in the order they happened.
        var sortedTimes = MetagameManager.instance.MorgueManager.Times.OrderBy(time => time.startTime).ToList();
        // The entry keyed "Time" holds the total duration. It is taken out of the list so it shows
        // only in totalDuration and never as a row.
        MorgueManager.MorgueTime battleTime = sortedTimes.FirstOrDefault(time => time.key == "Time");
        sortedTimes.Remove(battleTime);

        // Only active children are destroyed. Rows from an earlier call are active and get
        // cleared, while inactive children of the container stay.
        itemContentTransform.GetChildren().Where(rectTransform => rectTransform.gameObject.activeSelf).ForEach(rectTransform =>
        {
            Destroy(rectTransform.gameObject);
        });
        totalDuration.text = "Total Time: "+FormatTime(battleTime.time);
        foreach (var mt in sortedTimes)
        {
            // A key has the form "<kind>-<id>". For example, "ItemUsed-<itemId>" splits into the
            // kind "ItemUsed" and the item id, and kinds that match no case produce no row.
            string[] keys = mt.key.Split('-');
            switch (keys[0])
            {
                case "Quest":
                {
                    MorgueQuestItem item = Instantiate(questItemPrefab, itemContentTransform);
                    string chapterID = keys[1];
                    string flagKind = MetagameManager.instance.MapManager.GetMapQuestDefinition(chapterID).kindFlag;
                    // The flag sprite name is "Asst_Flag" followed by the quest's kindFlag. If no
                    // sprite has that name, the icon keeps whatever the prefab has.
                    var sprite = flagIcons.GetSpriteByName("Asst_Flag" + flagKind);
                    if (sprite != null)
                    {
                        item.icon.sprite = sprite;
                    }
                    item.startTime.text = FormatTime(mt.startTime);
                    item.duration.text = FormatTime(mt.time);
                    // The quest row shows the chapter id from the key as its main text.
                    item.mainText.text = keys[1];
                    item.gameObject.SetActive(true);
                    break;
                }
                case "Fight":
                {
                    MorgueFightItem item = Instantiate(fightItemPrefab, itemContentTransform);
                    item.startTime.text = FormatTime(mt.startTime);
                    item.duration.text = FormatTime(mt.time);
                    item.mainText.text = "Combat";
                    item.gameObject.SetActive(true);
                    break;
                }
                case "ItemUsed":
                {
                    MorgueUseItemItem item = Instantiate(useItemItemPrefab, itemContentTransform);
                    item.startTime.text = FormatTime(mt.startTime);
                    // Item rows set only a start time, with no duration. The icon and text come
                    // from the item definition looked up by the id in the key.
                    ItemDefinition itemDefinition = MetagameManager.instance.InventoryManager.GetItemDefinition(keys[1]);
                    item.icon.sprite = itemIcons.GetSpriteByName(itemDefinition.icon);
                    item.mainText.text = itemDefinition.id;
                    item.gameObject.SetActive(true);
                    break;
                }
                case "ItemBought":
                {
                    MorgueBuyItemItem item = Instantiate(buyItemItemPrefab, itemContentTransform);
                    item.startTime.text = FormatTime(mt.startTime);
                    // Bought items are shown the same way as used items, but with their own
                    // prefab.
                    ItemDefinition itemDefinition = MetagameManager.instance.InventoryManager.GetItemDefinition(keys[1]);
                    item.icon.sprite = itemIcons.GetSpriteByName(itemDefinition.icon);
                    item.mainText.text = itemDefinition.id;
                    item.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    public void Share()
    {
        morgueShareManager.Share(shareRoot);
    }

    public string FormatTime(float seconds)
    {
        // The time is rounded to whole seconds and then formatted as a constant TimeSpan. For
        // example, 3725.6 rounds to 3726 and is shown as "01:02:06".
        return TimeSpan.FromSeconds(Mathf.RoundToInt(seconds)).ToString("c");
    }

    public void TryAgainAction()
    {
        onCompleteAction();
    }

    /// <summary>
    /// Show and hide animations
    /// </summary>
    private void ShowDefeatPanel() {
        // The content starts at 0.8 scale and pops to full size after a 0.3 s delay. Hiding the
        // panel is immediate and has no tween.
        content.localScale = new Vector3(0.8f, 0.8f, 1);
        content.gameObject.SetActive(true);
        content.DOScale(Vector3.one, 0.37f).SetDelay(0.3f).SetEase(Ease.OutBack);
    }

    private void HideDefeatPanel() {
        content.gameObject.SetActive(false);
    }

    private bool _isInteractable = false;

    /// <summary>
    /// enables or disables interaction with all the panel options
    /// </summary>
    public bool IsInteractable {
        get
        {
            return _isInteractable;
        }
        set
        {
            // The setter needs a CanvasGroup on this GameObject. It sets raycast blocking and
            // interactability together so input and visuals stay consistent.
            CanvasGroup component = GetComponent<CanvasGroup>();
            component.blocksRaycasts = value;
            component.interactable = value;
            _isInteractable = value;
        }
    }

    public void OpenWindow(bool justOpenThisWindow = false) {
        // Passing true skips the UIManager.OnShowWindow call and only plays the show animation.
        // CloseWindow treats its flag the same way.
        if (!justOpenThisWindow) {
            MonoSingleton<UIManager>.Instance.OnShowWindow(this);
        }
        ShowDefeatPanel();
    }

    public void CloseWindow(bool justCloseThisWindow = false) {
        if (!justCloseThisWindow) {
            MonoSingleton<UIManager>.Instance.OnHideWindow(this);
        }
        HideDefeatPanel();
    }

    /// <summary>
    /// returns if the window is open or not
    /// </summary>
    public bool IsWindowOpen() {
        // Whether the window is open is read from the content object's active flag, which
        // ShowDefeatPanel and HideDefeatPanel set.
        return content.gameObject.activeSelf;
    }

    public GameObject firstSelected;
    public GameObject FirstSelected { get => firstSelected; set => firstSelected = value; }
}

}
