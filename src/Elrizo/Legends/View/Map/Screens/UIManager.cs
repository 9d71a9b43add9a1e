/*
 * Keeps a registry of UI windows, keyed by the window object, and coordinates their visibility,
 * interactability, world-input blocking and focus. Windows join through RegisterWindow with an id
 * string and settings, and Start opens or closes each one in executionOrder. When a window shows
 * or hides, OnShowWindow or OnHideWindow applies its visibility matrix to other windows by id
 * through SetOtherWindowsStatus. It then recomputes whether the shared canvasWorldInputBlock
 * object stays active. Windows that were never registered are ignored by both handlers.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Elrizo.Legends.View.Map.Screens
{
    public class UIManager : MonoSingleton<UIManager>
    {
        /// <summary>
        /// These ids are what windows pass to RegisterWindow and what matrix entries use to name
        /// other windows, matched by string equality.
        /// </summary>
        public const string DIALOG_VIEW_MANAGER_MAP = "dialog_view_manager_map";
        public const string MAP_DARKNESS_LEVEL = "map_darkness_level";
        public const string MAP_HEROES_BAR = "map_heroes_bar";
        public const string MAP_INVENTORY = "map_inventory";
        public const string MAP_HEROES_ADMIN = "map_heroes_admin";
        public const string MAP_TEAM_MANAGE = "map_team_manage";
        public const string MAP_GUILD_HUD = "map_guild_hud";
        public const string MAP_BUFF_STORE = "map_buff_store";
        public const string MAP_ITEM_STORE = "map_item_store";
        public const string MAP_TRAIT_STORE = "map_trait_store";
        public const string MAP_REWARD_SCREEN = "map_reward_screen";
        public const string MAP_TEAM_STATS = "map_team_stats";

        public const string METAGAME_MAIN_MENU = "metagame_main_menu";
        public const string METAGAME_HERO_DETAIL = "metagame_hero_detail";
        public const string METAGAME_HERO_ROSTER = "metagame_hero_roster";
        public const string METAGAME_HERO_ROOM = "metagame_hero_room";
        public const string METAGAME_ARENA = "metagame_arena";
        public const string METAGAME_OPTIONS = "metagame_options";
        public const string METAGAME_UPGRADE_TREE = "metagame_upgrade_tree";
        /// <summary>
        /// This holds the same string as METAGAME_SELECT_PARTY, so matrix entries using either
        /// constant reach the same registered window.
        /// </summary>
        public const string METAGAME_ADVENTURE_BRIEF = "metagame_select_party";
        public const string METAGAME_ADVENTURE_BRIEF_TUTORIAL = "metagame_select_adventure_tutorial";
        public const string METAGAME_SELECT_PARTY = "metagame_select_party";
        public const string METAGAME_ACHIEVEMENTS = "metagame_achievements";
        public const string METAGAME_UNLOCK_REWARD = "metagame_unlock_reward";
        public const string METAGAME_SAVE_SLOTS = "metagame_save_slots";
        public const string METAGAME_RECONCILIATE_SLOTS = "metagame_reconciliate_slots";
        public const string METAGAME_CREDITS = "metagame_credits";
        public const string CAMP_CHOOSE_A_PERK = "camp_choose_a_perk";
        
        public struct UIWindowRef
        {
            public string id;
            public IUIWindow window;
            public bool isVisibleOnStart;
            public WindowsVisibilityMatrix visibilityMatrix;
            /// <summary>
            /// While a window with this flag is open, canvasWorldInputBlock stays active, even
            /// after another window hides.
            /// </summary>
            public bool mustBlockWorldInput;
            /// <summary>
            /// Start sorts windows by this value, lowest first.
            /// </summary>
            public int executionOrder;

            public UIWindowRef(
                string id, 
                IUIWindow win, 
                bool isVisibleOnStart, 
                bool mustBlockWorldInput, 
                WindowsVisibilityMatrix visibilityMatrix,
                int executionOrder)
            {
                this.id = id;
                window = win;
                this.isVisibleOnStart = isVisibleOnStart;
                this.mustBlockWorldInput = mustBlockWorldInput;
                this.visibilityMatrix = visibilityMatrix;
                this.executionOrder = executionOrder;
            }
        }

        /// <summary>
        /// The dictionary is keyed by window instance, so each window is registered at most once,
        /// and ids live only in the values.
        /// </summary>
        public Dictionary<IUIWindow, UIWindowRef> windows = new Dictionary<IUIWindow, UIWindowRef>();
        public Camera uiCamera;
        public Camera uiTooltipsCamera;
        public GameObject canvasWorldInputBlock;

        /// <summary>
        /// This is the target state for one named window: isVisible opens or closes it, and
        /// isInteractable is assigned as given, defaulting to false.
        /// </summary>
        public struct WindowsVisibilityMatrixDef
        {
            public bool isVisible;
            public bool isInteractable;

            public WindowsVisibilityMatrixDef(bool isVisible, bool isInteractable = false)
            {
                this.isVisible = isVisible;
                this.isInteractable = isInteractable;
            }
        }

        /// <summary>
        /// A default matrix has null lists, so showing or hiding its window changes no other
        /// window.
        /// </summary>
        public struct WindowsVisibilityMatrix
        {
            public List<KeyValuePair<string, WindowsVisibilityMatrixDef>> onShowWindow;
            public List<KeyValuePair<string, WindowsVisibilityMatrixDef>> onHideWindow;
        }

        /// <summary>
        /// Windows already in their start state are left untouched. OrderBy is stable, so windows
        /// with equal executionOrder keep dictionary enumeration order.
        /// </summary>
        public void Start()
        {
            this.windows.OrderBy(( pair => pair.Value.executionOrder)).ForEach( pair =>
            {
                if (pair.Value.isVisibleOnStart && !pair.Key.IsWindowOpen())
                {
                    pair.Key.OpenWindow(false);
                }
                else if (!pair.Value.isVisibleOnStart && pair.Key.IsWindowOpen())
                {
                    pair.Key.CloseWindow(false);
                }
            });
           
        }

        /// <summary>
        /// A repeat registration of the same window object is ignored, so the first call's settings
        /// stay. A null matrix becomes the default struct.
        /// </summary>
        public void RegisterWindow(string id, IUIWindow window, bool isVisibleOnStart = false, bool mustBlockWorldInput = true, WindowsVisibilityMatrix? visibilityMatrix = null, int executionOrder = 0)
        {
            if (!this.windows.ContainsKey(window))
            {
                var winRef = new UIWindowRef(id, window, isVisibleOnStart, mustBlockWorldInput, visibilityMatrix.GetValueOrDefault(), executionOrder);
                this.windows.Add(window, winRef);
            }
        }

        public void UnRegisterWindow(string id)
        {

        }
        
        /// <summary>
        /// The matrix entries run before the window is made interactable, so an entry naming this
        /// window cannot leave it non-interactable.
        /// </summary>
        public void OnShowWindow(IUIWindow window)
        {
            if (this.windows.ContainsKey(window))
            {
                var windowRef = this.windows[window];
                if (windowRef.visibilityMatrix.onShowWindow != null)
                {
                    windowRef.visibilityMatrix.onShowWindow.ForEach(SetOtherWindowsStatus);
                }

                windowRef.window.IsInteractable = true;
                var mustBlock = windowRef.mustBlockWorldInput;
                // Blocking stays on if this window asks for it or any other open window does; for
                // example, showing a non-blocking window while a blocking one is open keeps the
                // block active.
                if (AnotherWindowMustBlockWorldInput(window))
                {
                    mustBlock = true;
                }
                canvasWorldInputBlock.SetActive(mustBlock);
                
                if (windowRef.window.FirstSelected != null)
                {
                    EventSystem.current.SetSelectedGameObject(windowRef.window.FirstSelected);
                }
            }
        }

        /// <summary>
        /// The given window is excluded, and the others' IsWindowOpen is read at call time, after
        /// the matrix has already opened or closed them.
        /// </summary>
        private bool AnotherWindowMustBlockWorldInput(IUIWindow window)
        {
            foreach (var entry in this.windows)
            {
                if (entry.Key != window && entry.Value.mustBlockWorldInput && entry.Key.IsWindowOpen())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The block is recomputed from the other open windows only. This window's interactability
        /// is left as it is.
        /// </summary>
        public void OnHideWindow(IUIWindow window)
        {
            if (this.windows.ContainsKey(window))
            {
                var winRef = this.windows[window];
                if (winRef.visibilityMatrix.onHideWindow != null)
                {
                    winRef.visibilityMatrix.onHideWindow.ForEach(SetOtherWindowsStatus);
                }

                var mustBlock = AnotherWindowMustBlockWorldInput(window);
                canvasWorldInputBlock.SetActive(mustBlock);
                
                
            }
        }

        /// <summary>
        /// The entry's id resolves to the first registered window carrying it, and First throws if
        /// none matches, so every id in a matrix must be registered. For example, (MAP_HEROES_BAR,
        /// new WindowsVisibilityMatrixDef(false)) closes the heroes bar if it is open and makes it
        /// non-interactable.
        /// </summary>
        private void SetOtherWindowsStatus(KeyValuePair<string, WindowsVisibilityMatrixDef> pair)
        {
            IUIWindow window = this.windows.First(valuePair => valuePair.Value.id == pair.Key).Key;
            if (pair.Value.isVisible && !window.IsWindowOpen())
            {
                window.OpenWindow(true);
            }
            else if (!pair.Value.isVisible && window.IsWindowOpen())
            {
                window.CloseWindow(true);
            }

            window.IsInteractable = pair.Value.isInteractable;
        }
    }
}
