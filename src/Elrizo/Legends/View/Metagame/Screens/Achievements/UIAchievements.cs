/*
 * Runs the achievements window, which lists every configured achievement and shows progress and
 * seen or unseen completion. The window registers with the UIManager on Awake. Init builds one
 * item per achievement, with separate prefabs for completed and incomplete ones, and reports
 * completed ones to the platform achievements service. LoadData then fills in progress and marks
 * newly completed achievements as seen. "Open" is tracked by the root CanvasGroup's interactable
 * flag, so IsWindowOpen, the Cancel handling and progress-driven rebuilds all depend on OpenPanel
 * and ClosePanel toggling it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Achievements
{
    public class UIAchievements : MonoBehaviour, IUIWindow
    {
        /// <summary>
        /// These are the live instantiated items, destroyed and rebuilt on every Init.
        /// </summary>
        private List<UIAchievementItem> items = new List<UIAchievementItem>();

        [SerializeField]
        private UIAchievementItem achievementItemPrefab;

        [SerializeField]
        private UIAchievementItem achievementItemCompletedPrefab;

        [SerializeField]
        private RectTransform achievementsParent;

        [SerializeField]
        private GameObject content;

        private CanvasGroup rootCanvasGroup;

        /// <summary>
        /// Set when progress changes; RegenerateWindow only rebuilds while it is true and then
        /// clears it.
        /// </summary>
        bool debugAchievementsChanged;
        /// <summary>
        /// This is the selection from before the window opened, restored when it closes.
        /// </summary>
        private GameObject currentSelectedGameObject;
        public GameObject firstSelected;
        public ScrollRectEnsureVisible scrollRectEnsureVisible;

        public Button backButton;

        /// <summary>
        /// The window starts invisible, and the prefabs are deactivated so they serve only as
        /// templates for Instantiate.
        /// </summary>
        private void Awake()
        {
            rootCanvasGroup = GetComponent<CanvasGroup>();
            rootCanvasGroup.alpha = 0;
            achievementItemPrefab.gameObject.SetActive(false);
            achievementItemCompletedPrefab.gameObject.SetActive(false);

            UIManager.WindowsVisibilityMatrix matrix = default(UIManager.WindowsVisibilityMatrix);

            // Showing this window hides the party selection and main menu windows, and hiding it
            // shows the main menu again.
            matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "metagame_select_party",
                        new UIManager.WindowsVisibilityMatrixDef(
                            false,
                            false
                        )
                 ),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "metagame_main_menu",
                        new UIManager.WindowsVisibilityMatrixDef(
                            false,
                            false
                        )
                 )
            };

            matrix.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                        "metagame_main_menu",
                        new UIManager.WindowsVisibilityMatrixDef(
                            true,
                            true
                            )
                 )
            };


            MonoSingleton<UIManager>.Instance.RegisterWindow("metagame_achievements", this, false, true, matrix);

        }

        private void Start()
        {
            MonoSingleton<AchievementListener>.Instance.IncrementProgressEvent += AchievementChanged;
            // Init is deferred through Unity's Invoke instead of running inside Start.
            Invoke("Init", 0);
        }

        private void OnDestroy()
        {
            // The listener may already be gone when its scene unloads first.
            if (MonoSingleton<AchievementListener>.IsInstanceValid)
                MonoSingleton<AchievementListener>.Instance.IncrementProgressEvent -= AchievementChanged;
        }

        /// <summary>
        /// Progress changes only rebuild the list while the window is open. If it is closed, the
        /// flag stays set and OpenPanel rebuilds anyway.
        /// </summary>
        private void AchievementChanged(string id, int index, int progress, bool changed, AchievementInstance instance)
        {
            debugAchievementsChanged = true;
            if (IsWindowOpen())
            {
                // No need of else here, as RegenerateWindow already calls LoadData
                RegenerateWindow();
            }
        }

        private void RegenerateWindow()
        {
            if (debugAchievementsChanged == true)
            {
                Init();
                LoadData();
                debugAchievementsChanged = false;
            }
        }

        public void Init()
        {
            // Old items are destroyed first, so repeated calls don't stack duplicate entries under
            // achievementsParent.
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    Destroy(item.gameObject);
                }

                items.Clear();
            }

            foreach (var achievementDefinition in MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements)
            {
                var instance = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(achievementDefinition.id);
                var isCompleted = instance.IsCompleted();

                // The completion state at build time picks the prefab, so an achievement completed
                // later only changes prefab after Init runs again.
                var note = Instantiate(isCompleted ? achievementItemCompletedPrefab : achievementItemPrefab, achievementsParent);
                note.gameObject.name = "ach-" + achievementDefinition.id + "-" + (isCompleted ? "complete" : "incomplete");
                note.gameObject.SetActive(true);
                note.instance = instance;
                note.SetData(achievementDefinition);
                if (achievementDefinition.notificationLocation != AchievementNotificationLocation.Hidden)
                {
                    note.SetIconDataById(achievementDefinition.id);
                }

                items.Add(note);

                // Also notify our platform service
                if (PlatformManager.IsInstanceValid && isCompleted)
                {
                    ((IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS))
                        ?.UnlockAchievement(achievementDefinition.id);
                }
            }


            // Hidden achievements are deactivated after creation, so SetupAchievementsNavigation
            // skips them until ShowHidden reactivates them.
            foreach (var note in items)
            {
                if (note.instance.achievementDefinition.notificationLocation == AchievementNotificationLocation.Hidden)
                {
                    note.gameObject.SetActive(false);
                }
            }

            // Needed as move this window to front kills interactability
            SetupAchievementsNavigation();
            // These two lines toggle the flag twice, which leaves interactable at its previous
            // value.
            rootCanvasGroup.interactable = !rootCanvasGroup.interactable;
            rootCanvasGroup.interactable = !rootCanvasGroup.interactable;
        }


        /// <summary>
        /// A completed, unseen achievement is shown as unseen once and marked seen in the same
        /// pass. The save then runs once, and only if at least one was marked.
        /// </summary>
        public void LoadData()
        {
            var changed = false;
            foreach (var achievement in items)
            {
                achievement.SetProgress(achievement.instance.Current, achievement.instance.Total);

                if (achievement.instance.IsCompleted())
                {
                    if (achievement.instance.IsUnseen())
                    {
                        achievement.SetStatusCompletedUnseen();
                        achievement.instance.MarkSeen();

                        changed = true;
                    }
                    else
                    {
                        achievement.SetStatusCompletedSeen();
                    }
                }
            }

            if (changed)
            {
                MetagameManager.instance.SaveGameManager.Save();
            }

            // Selection is delayed to the end of the frame, and it uses items[0], so at least one
            // item must exist.
            StartCoroutine(DelaySelect(items[0].gameObject));
        }

        /// <summary>
        /// ShowHidden only acts while the window is open, and LoadData re-selects the first item.
        /// </summary>
        public void ShowHidden()
        {
            if (IsWindowOpen())
            {
                foreach (var item in items)
                {
                    item.gameObject.SetActive(true);
                }
                LoadData();
            }
        }

        public void OnDone()
        {
            CloseWindow();
        }

        private void OpenPanel()
        {
            MonoSingleton<AudioController>.Instance.SetDetailPanel(true);
            Util.CanvasGroupActive(rootCanvasGroup, true);
            Init();
            LoadData();

            var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
            if (cameraAtlasController != null)
            {
                cameraAtlasController.DisableInteraction();
            }
        }

        /// <summary>
        /// The alpha check makes closing a never-opened or already-closed window a no-op, so camera
        /// interaction isn't re-enabled twice.
        /// </summary>
        void ClosePanel()
        {
            if (rootCanvasGroup.alpha == 0)
            {
                return;
            }

            Util.CanvasGroupActive(rootCanvasGroup, false);

            var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
            if (cameraAtlasController != null)
            {
                cameraAtlasController.EnableInteraction();
            }
        }

        /// <summary>
        /// With justOpenThisWindow true, the UIManager visibility matrix is skipped and only this
        /// panel opens.
        /// </summary>
        public void OpenWindow(bool justOpenThisWindow = false)
        {
            currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            if (!justOpenThisWindow)
            {
                MonoSingleton<UIManager>.Instance.OnShowWindow(this);
            }
            OpenPanel();
        }

        public void CloseWindow(bool justCloseThisWindow = false)
        {
            if (!justCloseThisWindow)
            {
                MonoSingleton<UIManager>.Instance.OnHideWindow(this);
            }
            ClosePanel();

            // The selection captured in OpenWindow is restored one frame later, when
            // AppleTVFocusModeUtils allows it.
            if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
            {
                StartCoroutine(DelaySelect(currentSelectedGameObject));
            }
        }

        private IEnumerator DelaySelect(GameObject select)
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(select);
        }

        public bool IsWindowOpen()
        {
            return rootCanvasGroup.interactable;
        }

        public bool IsInteractable
        {
            get
            {
                return rootCanvasGroup.interactable;
            }

            set
            {
                rootCanvasGroup.blocksRaycasts = value;
                rootCanvasGroup.interactable = value;
            }
        }

        public GameObject FirstSelected
        {
            get
            {
                return firstSelected;
            }

            set
            {
                firstSelected = value;
            }
        }

        public void LateUpdate()
        {
            // This runs in LateUpdate, and only while open, so Cancel closes this window without
            // affecting it when closed.
            if (Input.GetButtonDown("Cancel") && IsWindowOpen())
            {
                OnDone();
            }
        }

        public void SetupAchievementsNavigation()
        {
            // Only active items get handlers; each assignment replaces any earlier onSelect, so
            // rebuilding doesn't chain callbacks.
            List<UIAchievementItem> achievementItems = items.Where(item => item.gameObject.activeSelf).ToList();
            for (int i = 0; i < achievementItems.Count; i++)
            {
                Button achievement = achievementItems[i].GetComponent<Button>();
                achievement.GetComponent<UIElementEventsHandler>().onSelect = () =>
                {
                    // In focus-mode navigation, selecting an item scrolls it to the centre of the
                    // scroll view.
                    if (AppleTVFocusModeUtils.useFocusModeNavigation)
                    {
                        scrollRectEnsureVisible?.CenterOnItem(achievement.GetComponent<RectTransform>());
                    }
                };
            }
        }
    }
}
