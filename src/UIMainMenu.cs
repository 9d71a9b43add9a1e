/*
 * Controls the main menu window and registers it with UIManager under "metagame_main_menu", with
 * visibility entries for four other windows. Start opens the panel: a CanvasGroup fade-in, the
 * arena button or its locked counterpart, and an "Opening" animation. Button handlers open other
 * windows found in the scene. OpenWindow and CloseWindow notify UIManager unless told to affect
 * only this window, and they toggle the interactability of the "CanvasTable" object. LateUpdate
 * opens the options window on Cancel while the menu is interactable and no modal dialog is
 * visible.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.Achievements;
using Elrizo.Legends.View.Metagame.Screens.Arena;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using Elrizo.Legends.View.Metagame.Screens.MainMenu;
using Elrizo.Legends.View.Metagame.Screens.UnlockReward;
using Elrizo.Legends.Builds;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour, IUIWindow
{
    private FullMetagameSessionData fullMetagameSessionData;

    public GameObject content;
    public Button partySelectButton;
    public Button encyclopediaButton;
    public Button achivementsButton;
    public Button arenaButton;
    public Button arenaLockedButton;

    private int cheatCounter;

    private UIOptions options;

    private float yOriPS;
    private float yOriEncy;
    private float yOriACHV;
    
    private CanvasGroup canvasGroup;
    private Animator animator;
        
    private bool _isInteractable;
        
    public GameObject firstSelected;

    private string projectFolderPath;
    private string logFilePath;
    
    private void Awake()
    {
        options = FindObjectOfType<UIOptions>();
        canvasGroup = GetComponent<CanvasGroup>();
        // Starts invisible; OpenPanel fades it in.
        canvasGroup.alpha = 0;
        yOriPS = partySelectButton.transform.localPosition.y;
        yOriEncy = encyclopediaButton.transform.localPosition.y;
        yOriACHV = achivementsButton.transform.localPosition.y;

        MonoSingleton<UIManager>.Instance.RegisterWindow("metagame_main_menu", this, true, false, new UIManager.WindowsVisibilityMatrix()
        {
            onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_select_party", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_hero_room", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_achievements", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_arena", new UIManager.WindowsVisibilityMatrixDef(false, false))
            }
        });
    }

    private void Start()
    {
        // Found in Start rather than Awake; OnContinueAdventure and OnViewHeroes depend on it.
        fullMetagameSessionData = FindObjectOfType<FullMetagameSessionData>();

        // Fetched before OpenPanel, which skips the animation while the animator is null.
        animator = GetComponent<Animator>();
            
        OpenPanel();
        // The setter writes both blocksRaycasts and interactable on the CanvasGroup.
        IsInteractable = true;

        ActivateEncyclopediaButton();
    }
    
    void OpenPanel()
    {
        // Alpha is reset so every opening fades from zero: a 0.3 s fade after a 0.1 s delay.
        canvasGroup.alpha = 0;
        content.SetActive(true);
        canvasGroup.DOFade(1, 0.3f).SetDelay(0.1f);

            var arenaUnlocked =
                MetagameManager.instance.Player.AdventureManager.IsUnlocked("arena");
            // The arena's lock state is read again on each opening.
            SetArenaAsLocked(!arenaUnlocked);
        
        if (animator != null)
            animator.Play("Opening", -1, 0);
    }

    public void SetArenaAsLocked(bool isLocked)
    {
        // Exactly one of the two buttons ends up active. In a demo build the locked button shows
        // even when the arena is unlocked. A non-demo build with the arena unlocked shows the real
        // button.
        bool isActive = !BuildFlavors.config.IsDemo();
        arenaButton.gameObject.SetActive(isActive && !isLocked);
        arenaLockedButton.gameObject.SetActive(!arenaButton.gameObject.activeSelf);
    }

    void ClosePanel()
    {
        // Returns early on an already closed panel, so a second close does no work.
        if (!content.activeInHierarchy)
        {
            return;
        }

        var arenaButton = FindObjectOfType<ArenaButton>();
        if (arenaButton != null)
        {
            arenaButton.unlockParticles.SetActive(false);
        }
        
        content.SetActive(false);
        // Content is deactivated at once while the group fades to zero over 0.2 s.
        canvasGroup.DOFade(0, 0.2f);
    }

    #region IUIWindow functions

    public void OpenWindow(bool justOpenThisWindow = false)
    {
        // Passing true skips the UIManager notification and only opens this panel.
        if (justOpenThisWindow == false)
            MonoSingleton<UIManager>.Instance.OnShowWindow(this);
        GameObject.Find("CanvasTable").GetComponent<CanvasGroup>().interactable = true;
        OpenPanel();
        // The party select button is chosen at the end of the frame, after the content has been
        // activated.
        StartCoroutine(DelaySelect(partySelectButton.gameObject));
    }

    IEnumerator DelaySelect(GameObject select)
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }
    
    public void CloseWindow(bool justCloseThisWindow = false)
    {
        if (justCloseThisWindow == false)
            MonoSingleton<UIManager>.Instance.OnHideWindow(this);
        ClosePanel();
        // The table canvas stops taking input only after the panel has closed.
        GameObject.Find("CanvasTable").GetComponent<CanvasGroup>().interactable = false;
    }

    /// <summary>
    /// Uses activeSelf, so a menu whose content is on but whose parent is inactive still counts as
    /// open.
    /// </summary>
    public bool IsWindowOpen()  { return content.gameObject.activeSelf; }

    public bool IsInteractable
    {
        get
        {
            return _isInteractable;
        }
        set
        {
            CanvasGroup cg = GetComponent<CanvasGroup>();
            cg.blocksRaycasts = value;
            cg.interactable = value;

            _isInteractable = value;
        }
    }

    public GameObject FirstSelected
    {
        get { return firstSelected; }
        set { firstSelected = value; }
    }
    
    #endregion IUIWindow functions
    
    public void OnNewAdventure()
    {
        UIAdventureBrief uiAdventureBrief = FindObjectOfType<UIAdventureBrief>();
        uiAdventureBrief.SetupParty(false, false, false, false);
        uiAdventureBrief.OpenWindow();
    }

    public void OnShowOptions()
    {
        options.OpenWindow();
    }

    public void OnContinueAdventure()
    {
        fullMetagameSessionData.AdventureContinue();
    }

    public void OnViewHeroes()
    {
        // The hero room is opened with no party slot being selected.
        fullMetagameSessionData.unitSelecting = FullMetagameSessionData.PartyUnitSelecting.None;
        UIHeroRoom uiRoom = FindObjectOfType<UIHeroRoom>();
        uiRoom.OpenWindow();
    }
    
    public void OnOpenArena()
    {
        var uiRoom = FindObjectOfType<UIArena>();
        uiRoom.OpenWindow();
    }

    public void OnShowUnlockRewardDummy()
    {
        var unlockWindow = FindObjectOfType<UIUnlockReward>();
        unlockWindow.OpenWindow();
    }

    private void LateUpdate()
    {
        // Cancel is ignored while the menu is not interactable. Otherwise it opens options only
        // when no modal dialog exists or the dialog is hidden, and options are not already open.
        if (IsInteractable)
        {
            if (Input.GetButtonDown("Cancel"))
            {
                if (!UISimpleModalDialog.IsInstanceValid ||
                    UISimpleModalDialog.Instance.IsVisible == false)
                {
                    if (!options.IsWindowOpen())
                        OnShowOptions();
                }
            }
        }
    }

    private void ActivateEncyclopediaButton()
    {
            // Both the component and its GameObject are switched on, so the button shows and
            // responds.
            encyclopediaButton.enabled = true;
            encyclopediaButton.gameObject.SetActive(true);
    }
}
