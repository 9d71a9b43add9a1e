/*
 * Runs gamepad-style focus navigation for the map screen while
 * AppleTVFocusModeUtils.useFocusModeNavigation is on. Each frame UpdateState asks GetState for a
 * NavState, worked out from button presses, objects currently shown and which panels are open.
 * When the state changes, ChangeState sets the interactable flag of every registered panel from
 * the enableGroups table, then SelectForState gives the EventSystem a fitting object to select.
 * The last selection made in each state is remembered so DEFAULT and ITEM can restore it.
 * OnObjectShown and OnObjectHidden keep the visibleObjects list that tutorial and comic detection
 * reads, and the Pause button switches a pointer mode on and off.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.Rewards;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using Elrizo.Legends.View.Metagame;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using Elrizo.Legends.View.TV;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMapNavController : UINavController
{
    /// <summary>
    /// Each value is a key in enableGroups, which has an entry for all 18 values, so ChangeState
    /// can index it with any state GetState returns.
    /// </summary>
    public enum NavState
    {
        NONE,
        DISABLED,
        DEFAULT,
        BUFF_STORE,
        BUSY,
        COMIC,
        DIALOG,
        HERO_PROMOTE,
        HERO_ROOM,
        ITEM,
        ITEM_APPLY,
        ITEM_STORE,
        OPTIONS,
        POINTER,
        RECRUIT,
        REWARDS,
        TUTORIAL,
        DEMO_DIALOG
    }

    /// <summary>
    /// Every panel whose interactivity ChangeState manages. Filled in InitData, where each null
    /// entry is logged by its index.
    /// </summary>
    private List<MonoBehaviour> allGroups;
    
    /// <summary>
    /// For each state, the panels that stay interactable. ChangeState only walks allGroups, so a
    /// panel listed here is affected only if allGroups also holds it.
    /// </summary>
    private Dictionary<NavState, List<MonoBehaviour>> enableGroups;
    
    /// <summary>
    /// DISABLED while focus mode is off. It becomes NONE when focus mode turns on, so the next
    /// UpdateState sees a change and applies a real state.
    /// </summary>
    private NavState lastState;

    public NavState State { get => lastState; }

    /// <summary>
    /// Last non-null selection seen in each state. It is written for every state, but
    /// SelectForState only reads it for DEFAULT and ITEM.
    /// </summary>
    private Dictionary<NavState, GameObject> lastSelectedForState;

    /// <summary>
    /// Starts false, so Start first sets up the non-focus (DISABLED) layout. Update then follows
    /// the platform flag.
    /// </summary>
    private bool focusModeActive = false;
    
    private GameObject lastSelected;

    /// <summary>
    /// Objects reported as shown and not yet hidden. List.Add keeps duplicates, and each
    /// OnObjectHidden removes only one occurrence.
    /// </summary>
    private List<GameObject> visibleObjects;

    private UIHeroManage uiHeroRoom;

    private UIMapHeroRoomHeroData uiHeroDetail;

    private UIHeroManageSkillChooser uiHeroPromote;

    private UIStorePanel uiStore;

    private UIBuffStorePanel uiBuffStore;

    private DialogViewManagerMap uiDialog;

    private UITeamManage uiRecruit;

    private MapHeroBarComponent uiHeroBar;

    private UIInventoryPanel uiInventory;

    private UIRewardsPanel uiRewards;

    private UIMapNavProxy uiMap;

    private UseInfoContent uiItemTooltip;

    private UIOptions uiOptions;

    private Elrizo.Legends.View.Map.NewMapManagerComponent mapManager;
    
    private UIDemoDialog uiDemoDialog;

    private GameControllerBaseInput gameControllerInput;

    /// <summary>
    /// Taken from the hero bar's portrait in InitData. It is the fallback selection for DEFAULT and
    /// SelectDefaultObject.
    /// </summary>
    private GameObject defaultSelectedObject; //Selected initial controller object

    /// <summary>
    /// The collections are created in Awake, ahead of any Start, so OnObjectShown and UpdateState
    /// always have a list to write to.
    /// </summary>
    private void Awake()
    {
        lastSelectedForState = new Dictionary<NavState, GameObject>();
        visibleObjects = new List<GameObject>();
    }

    private void Start()
    {
        InitData();
        // Must follow InitData, because InitFocusMode(false) calls ChangeState, which reads
        // allGroups and enableGroups.
        InitFocusMode(focusModeActive); 
    }

    private void Update()
    {
        //Ativa o controle quando for usado
        if (focusModeActive != AppleTVFocusModeUtils.useFocusModeNavigation)
        {
            // Any flip of the platform flag, in either direction, re-runs the focus setup.
            focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;
            InitFocusMode(focusModeActive);
        }
        
        if (focusModeActive) UpdateState();
    }

    /// <summary>
    /// Off: the DISABLED layout leaves every panel but the map proxy interactable, and the map
    /// proxy's Selectable is switched off. On: only lastState is reset, and ChangeState waits for
    /// the next UpdateState.
    /// </summary>
    private void InitFocusMode(bool active)
    {
        if (!active)
        {
            lastState = NavState.DISABLED;
            ChangeState(lastState, lastState);
        }
        else
        {
            lastState = NavState.NONE;
        }
        
        // The map proxy is told about the mode change separately, since its own handling lives in
        // UIMapNavProxy.
        if (uiMap != null) uiMap.InitFocusMode(active);
    }

    /// <summary>
    /// Inicializar os dados e objetos necessários
    /// </summary>
    private void InitData()
    {
        // FindObjectOfType without true finds only active objects. The hero room must exist,
        // because its heroData and skillChooser are read at once.
        uiHeroRoom = FindObjectOfType<UIHeroManage>();
        uiHeroDetail = uiHeroRoom.heroData;
        uiHeroPromote = uiHeroRoom.skillChooser;
        uiStore = FindObjectOfType<UIStorePanel>();
        uiBuffStore = FindObjectOfType<UIBuffStorePanel>();
        uiDialog = FindObjectOfType<DialogViewManagerMap>();
        uiRecruit = FindObjectOfType<UITeamManage>();
        uiHeroBar = FindObjectOfType<MapHeroBarComponent>();
        uiInventory = FindObjectOfType<UIInventoryPanel>();
        uiRewards = FindObjectOfType<UIRewardsPanel>();
        uiMap = FindObjectOfType<UIMapNavProxy>();
        uiItemTooltip = FindObjectOfType<UseInfoContent>();
        uiOptions = FindObjectOfType<UIOptions>();
        // The demo dialog and the controller input are searched with inactive objects included.
        uiDemoDialog = FindObjectOfType<UIDemoDialog>(true);
        mapManager = Elrizo.Legends.Utils.MonoSingleton<Elrizo.Legends.View.Map.NewMapManagerComponent>.Instance;
        // The hero bar must be found here, since its portrait is dereferenced on this line.
        defaultSelectedObject = uiHeroBar.GetLegendMapHeroBarPortrait().gameObject;
        gameControllerInput = FindObjectOfType<GameControllerBaseInput>(true);

        if (gameControllerInput != null)
        {
            // The pointer starts off and is only switched on when the POINTER state is entered.
            gameControllerInput.PointerEnabled = false;
        }

        allGroups = new List<MonoBehaviour>
        {
            uiHeroBar,
            uiInventory,
            uiHeroRoom,
            uiHeroDetail,
            uiHeroPromote,
            uiStore,
            uiBuffStore,
            uiDialog,
            uiRecruit,
            uiRewards,
            uiMap,
            uiItemTooltip,
            uiOptions
        };

        enableGroups = new Dictionary<NavState, List<MonoBehaviour>>()
        {
            {
                NavState.DISABLED,
                allGroups.FindAll(o => o != uiMap)
            },

            {
                NavState.NONE,
                new List<MonoBehaviour>()
                {
                }
            },
            {
                NavState.DEFAULT,
                new List<MonoBehaviour>()
                {
                    uiHeroBar,
                    uiInventory,
                    uiMap,
                }
            },
            {
                NavState.HERO_ROOM,
                new List<MonoBehaviour>()
                {
                    uiHeroBar,
                    uiHeroRoom,
                    uiHeroDetail
                }
            },
            {
                NavState.HERO_PROMOTE,
                new List<MonoBehaviour>()
                {
                    uiHeroRoom,
                    uiHeroPromote,
                }
            },
            {
                NavState.ITEM,
                new List<MonoBehaviour>()
                {
                    uiItemTooltip,
                }
            },
            {
                NavState.ITEM_APPLY,
                new List<MonoBehaviour>()
                {
                    uiHeroBar,
                }
            },
            {
                NavState.ITEM_STORE,
                new List<MonoBehaviour>()
                {
                    uiStore,
                }
            },
            {
                NavState.BUFF_STORE,
                new List<MonoBehaviour>()
                {
                    uiBuffStore,
                }
            },
            {
                NavState.DIALOG,
                new List<MonoBehaviour>()
                {
                    uiDialog,
                }
            },
            {
                NavState.RECRUIT,
                new List<MonoBehaviour>()
                {
                    uiRecruit,
                }
            },
            {
                NavState.REWARDS,
                new List<MonoBehaviour>()
                {
                    uiRewards,
                }
            },
            {
                NavState.TUTORIAL,
                new List<MonoBehaviour>()
                {
                }
            },
            {
                NavState.OPTIONS,
                new List<MonoBehaviour>()
                {
                    uiOptions,
                }
            },
            {
                NavState.COMIC,
                new List<MonoBehaviour>()
                {
                }
            },
            {
                NavState.BUSY,
                new List<MonoBehaviour>()
                {
                }
            },
            {
                NavState.POINTER,
                allGroups
            },
            {
                NavState.DEMO_DIALOG,
                new List<MonoBehaviour>()
                {
                    uiDemoDialog,
                }
            }
        };

        // Reports missing panels by index. For example, allGroups[3] is uiHeroDetail, following
        // the list order above.
        for (int i = 0; i < allGroups.Count; ++i)
        {
            if (allGroups[i] == null)
            {
                Debug.LogError($"UIMapNavController.Init: object reference not found for allGroups[{i}]. Must fix it!");
            }
        }
    }

    /// <summary>
    /// Busca no estado atual
    /// </summary>
    private NavState GetState()
    {
        // Checks run in a fixed priority and the first match wins. POINTER holds until Pause is
        // pressed again, which gives NONE. After that come Pause, tutorial or comic, busy overlay,
        // item apply, tooltip, then the open windows in the order below, then Cancel, and DEFAULT
        // otherwise.
        if (lastState == NavState.POINTER)
        {
            if (Input.GetButtonDown("Pause"))
            {
                return NavState.NONE;
            }

            return NavState.POINTER;
        }
        
        // Pause enters pointer mode from any state except OPTIONS.
        if (Input.GetButtonDown("Pause") && lastState != NavState.OPTIONS)
        {
            return NavState.POINTER;
        }
        
        var current = EventSystem.current.currentSelectedGameObject;

        // Each visible object is checked for a tutorial before a comic. So an object holding both
        // gives TUTORIAL, and an earlier visible object wins over a later one.
        foreach (var visible in visibleObjects)
        {
            if (visible.GetComponentInChildren<TutorialNotificationController>() != null) return NavState.TUTORIAL;
            if (visible.GetComponentInChildren<ComicController>() != null) return NavState.COMIC;
        }

        if (mapManager != null && mapManager.blockAllInputCanvas.activeSelf)
        {
            return NavState.BUSY;
        }

        if (uiHeroBar != null)
        {
            var allPortraits = uiHeroBar.contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();
            // Only the first portrait is checked. A non-null onSelectPortraitExecuteThisItem is
            // read as an item waiting for a hero to be picked.
            if (allPortraits.Length > 0 && allPortraits[0].onSelectPortraitExecuteThisItem != null)
            {
                return NavState.ITEM_APPLY;
            }
        }

        // Any alpha above zero, even partway through a fade, counts as the tooltip being shown.
        if (uiItemTooltip.rootContent.GetComponent<CanvasGroup>().alpha > 0)
        {
            return NavState.ITEM;
        }

        // Promote is tested before the hero room. While both report open, HERO_PROMOTE wins.
        if (uiHeroPromote.IsWindowOpen())
        {
            return NavState.HERO_PROMOTE;
        }

        if (uiHeroRoom.IsWindowOpen())
        {
            return NavState.HERO_ROOM;
        }

        if (uiStore.IsWindowOpen())
        {
            return NavState.ITEM_STORE;
        }

        if (uiBuffStore.IsWindowOpen())
        {
            return NavState.BUFF_STORE;
        }

        if (uiDialog.IsWindowOpen())
        {
            return NavState.DIALOG;
        }

        if (uiRecruit.IsWindowOpen())
        {
            return NavState.RECRUIT;
        }

        if (uiRewards.IsWindowOpen())
        {
            return NavState.REWARDS;
        }

        if (uiOptions.IsWindowOpen())
        {
            return NavState.OPTIONS;
        }

        if (uiDemoDialog.IsWindowOpen()) 
        {
            return NavState.DEMO_DIALOG;
        }
        
        // Cancel opens options only from DEFAULT or NONE. SelectForState then opens the window,
        // and on later frames uiOptions.IsWindowOpen keeps the state at OPTIONS.
        if (lastState == NavState.DEFAULT || lastState == NavState.NONE)
        {
            if (Input.GetButtonDown("Cancel"))
            {
                return NavState.OPTIONS;
            }
        }
        
        return NavState.DEFAULT;
    }

    /// <summary>
    /// Realiza a transição de estados, ativando e desativando as partes do menu
    /// </summary>
    private void ChangeState(NavState prev, NavState current)
    {
       
        // prev is only read to turn the pointer off. Each managed panel is made interactable or
        // not by whether the new state's list contains it.
        foreach (var item in allGroups)
        {
            var shouldEnable = enableGroups[current].Contains(item);
            CanvasGroup group = null;

            if (item == uiMap)
            {
                // The map proxy is toggled through its Selectable rather than a CanvasGroup.
                uiMap.gameObject.GetComponent<Selectable>().interactable = shouldEnable;
            }
            else if (item == uiItemTooltip)
            {
                // The tooltip's CanvasGroup sits on rootContent, not on the component's own
                // object.
                group = uiItemTooltip.rootContent.GetComponent<CanvasGroup>();
            }
            else
            {
                group = item.gameObject.GetComponent<CanvasGroup>();
            }

            // A panel without a CanvasGroup is left unchanged.
            if (group != null)
            {
                group.interactable = shouldEnable;
            }

        }

        // TUTORIAL lists no panels, so all of them were just made non-interactable. Only the first
        // active tutorial's CanvasGroup is turned back on.
        if (current == NavState.TUTORIAL)
        {
            var tuto = FindObjectOfType<TutorialNotificationController>()?.GetComponent<CanvasGroup>();
            if (tuto != null)
            {
                tuto.interactable = true;
            }
        }
        else
        {
            if (current == NavState.POINTER)
            {
                // Clearing the selection leaves no highlighted element while the pointer drives
                // input.
                EventSystem.current.SetSelectedGameObject(null);
                if (gameControllerInput != null) gameControllerInput.PointerEnabled = true;

                Debug.Log("UIMapNavController.Update: Pointer input enabled");
            }
            else if (current == NavState.NONE && prev == NavState.POINTER)
            {
                if (gameControllerInput != null) gameControllerInput.PointerEnabled = false;

                Debug.Log("UIMapNavController.Update: Pointer input disabled");
            }
        }
    }

    /// <summary>
    /// Seleciona o objeto correspondente ao estado atual
    /// </summary>
    private void SelectForState(NavState state)
    {
        // A candidate is rejected if it is null, inactive in the hierarchy, lacks a Selectable, or
        // has a non-interactable Selectable.
        System.Func<GameObject, bool> invalidGameObject = (go) =>
        {
            return go == null || !go.activeInHierarchy || go.GetComponent<Selectable>() == null ||
                   !go.GetComponent<Selectable>().interactable;
        };

        // This local shadows the field of the same name, which is read through this.
        GameObject lastSelectedForState = null;
        if (this.lastSelectedForState.ContainsKey(state))
        {
            lastSelectedForState = this.lastSelectedForState[state];
        }

        GameObject selectedObject = null;
        switch (state)
        {
            case NavState.DEFAULT:
                // When the store closes back to DEFAULT, the object last selected in DEFAULT is
                // restored if it is still valid. Otherwise the hero bar portrait is used.
                selectedObject = (invalidGameObject(lastSelectedForState) ? defaultSelectedObject : lastSelectedForState);
                break;
            case NavState.ITEM:
                selectedObject =
                    (invalidGameObject(lastSelectedForState) ? uiItemTooltip.trashButton : lastSelectedForState);
                break;
            case NavState.ITEM_APPLY:
                // Picks the first portrait, the same one GetState checked for a pending item.
                var allPortraits = uiHeroBar.contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();
                if (allPortraits.Length > 0)
                {
                    selectedObject = allPortraits[0].gameObject;
                }

                break;
            case NavState.TUTORIAL:
                // The first visible tutorial supplies its FirstSelected.
                foreach (var visible in visibleObjects)
                {
                    var tutoController = visible.GetComponentInChildren<TutorialNotificationController>();
                    if (tutoController != null)
                    {
                        selectedObject = tutoController.FirstSelected;
                        break;
                    }
                }
                break;
            case NavState.HERO_ROOM:
                selectedObject = (uiHeroRoom.FirstSelected);
                break;
            case NavState.ITEM_STORE:
                selectedObject = (uiStore.FirstSelected);
                break;
            case NavState.BUFF_STORE:
                selectedObject = (uiBuffStore.FirstSelected);
                break;
            case NavState.RECRUIT:
                selectedObject = (uiRecruit.FirstSelected);
                break;
            case NavState.DIALOG:
                selectedObject = (uiDialog.FirstSelected);
                break;
            case NavState.HERO_PROMOTE:
                selectedObject = (uiHeroPromote.FirstSelected);
                break;
            case NavState.REWARDS:
                selectedObject = (uiRewards.FirstSelected);
                break;
            case NavState.OPTIONS:
                // This is reached when Cancel produced OPTIONS while the window was still closed,
                // so the window is opened before its FirstSelected is taken.
                if (!uiOptions.IsWindowOpen())
                {
                    uiOptions.OpenWindow(true);
                }
                selectedObject = (uiOptions.FirstSelected);
                break;
            // These states select nothing. DISABLED and DEMO_DIALOG reach default and also select
            // nothing.
            case NavState.NONE:
                break;
            case NavState.BUSY:
                break;
            case NavState.COMIC:
                break;
            case NavState.POINTER:
                break;
            default:
                break;
        }

        // An invalid or missing pick leaves the current EventSystem selection as it is.
        if(!invalidGameObject(selectedObject)){
            Debug.Log($"UIMapNavController: selecting object {selectedObject}");
            EventSystem.current.SetSelectedGameObject(selectedObject);
        }
    }

    /// <summary>
    /// Atualiza o estado, validando se precisa mudar
    /// </summary>
    private void UpdateState()
    {
        // lastState is assigned only after ChangeState and SelectForState, so ChangeState still
        // receives the old state as prev.
        var nextState = GetState();
        if (nextState != lastState)
        {
            Debug.Log($"UIMapNavController: changing state from {lastState} to {nextState}");
            ChangeState(lastState, nextState);
            SelectForState(nextState);
            lastState = nextState;
        }

        // Whatever is selected is recorded under the current state. A null selection is ignored,
        // so clearing the selection, as POINTER does, keeps the stored choices.
        var selectedObject = EventSystem.current.currentSelectedGameObject;
        if (lastSelected != selectedObject)
        {
            if (selectedObject != null)
            {
                lastSelected = selectedObject;
                lastSelectedForState[nextState] = selectedObject;
            }
        }
    }

    /// <summary>
    /// Define o objeto padrão do menu quando nada estiver selecionado no início do menu
    /// </summary>
    public override void SelectDefaultObject()
    {
        // Uses the portrait captured in InitData, whether or not focus mode is on.
        EventSystem.current.SetSelectedGameObject(defaultSelectedObject);
    }

    public override void OnSelectEvent(GameObject obj, BaseEventData eventData)
    {
        base.OnSelectEvent(obj, eventData);
    }

    public override void OnMoveEvent(GameObject obj, AxisEventData eventData)
    {
        // Only logs. Unlike OnSelectEvent, it does not call the base implementation.
        Debug.Log($"!!!!! UIMapNavController.OnMoveEvent obj:{obj} event:{eventData}");
    }

    public override void OnObjectShown(GameObject obj)
    {
        // GetState and the TUTORIAL case of SelectForState read this list.
        visibleObjects.Add(obj);
    }

    public override void OnObjectHidden(GameObject obj)
    {
        visibleObjects.Remove(obj);
    }

}
