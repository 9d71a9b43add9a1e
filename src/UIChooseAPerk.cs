/*
 * Registers the camp perk-choice window with the UI manager and opens or closes it by toggling its
 * content object. When the manager shows this window, the visibility matrix marks the darkness
 * level, heroes bar and inventory entries as not visible and not interactable. Only when an
 * adventure metagame manager exists does a hide rule mark the darkness level visible and
 * interactable again. Interactability is applied through the CanvasGroup on the same object.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using UnityEngine;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens;

public class UIChooseAPerk : MonoBehaviour, IUIWindow
{
    public GameObject content;
    private bool _isInteractable;

    public GameObject firstSelected;

    void Awake()
    {
        var uiManager = UIManager.Instance;
        var visiblitiyOnOpen = new UIManager.WindowsVisibilityMatrix();
        visiblitiyOnOpen.onShowWindow = new();
        visiblitiyOnOpen.onShowWindow.Add(new("map_darkness_level",new(false, isInteractable:false) ));
        visiblitiyOnOpen.onShowWindow.Add(new("map_heroes_bar",new(false, isInteractable:false) ));
        visiblitiyOnOpen.onShowWindow.Add(new("map_inventory",new(false, isInteractable:false) ));

        if(FindObjectOfType<AdventureMetagameManager>() != null)
        {
            visiblitiyOnOpen.onHideWindow = new();
            visiblitiyOnOpen.onHideWindow.Add(new("map_darkness_level",new(true, isInteractable:true) ));
        }
        // Done in Awake, so the window is registered before any Start method runs, set hidden at
        // start and blocking world input.
        uiManager.RegisterWindow("camp_choose_a_perk", this, isVisibleOnStart: false, mustBlockWorldInput: true,
            visiblitiyOnOpen, 1000);

    }
    void Start()
    {
    }

    public bool IsOpen() => content.activeSelf;

    private void OpenPanel()
    {
        content.SetActive(true);
    }

    private void ClosePanel()
    {
        // Content that is already inactive returns early, so closing again leaves the map camera's
        // dragging flag untouched.
        if (!content.activeInHierarchy)
        {
            return;
        }
        // Dragging is re-enabled only while a valid map manager instance exists; without one, just
        // the content is hidden.
        if (NewMapManagerComponent.IsInstanceValid)
        {
            NewMapManagerComponent.Instance.activeCamera.draggingAllowed = true;
        }
        content.SetActive(false);
    }

    /// <summary>
    /// Passing true skips the UI manager notification and only activates the content.
    /// </summary>
    public void OpenWindow(bool justOpenThisWindow = false)
    {
        if (!justOpenThisWindow)
            UIManager.Instance.OnShowWindow(this);
        OpenPanel();
    }

    public void CloseWindow(bool justCloseThisWindow = false)
    {
        if (!justCloseThisWindow)
            UIManager.Instance.OnHideWindow(this);
        ClosePanel();
    }

    /// <summary>
    /// Checks the same content flag as IsOpen.
    /// </summary>
    public bool IsWindowOpen()
    {
        return content.gameObject.activeSelf;
    }

    public bool IsInteractable
    {
        get
        {
            return _isInteractable;
        }
        set
        {
            // Expects a CanvasGroup on this object; raycast blocking and interactability always
            // follow the same flag.
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = value;
            canvasGroup.interactable = value;
            _isInteractable = value;
        }
    }

    public GameObject FirstSelected
    {
        get => firstSelected;
        set
        {
            firstSelected = value;
        }
    }
}
