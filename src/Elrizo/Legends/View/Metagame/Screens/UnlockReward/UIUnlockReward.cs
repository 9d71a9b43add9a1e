/*
 * Shows, one reward panel at a time, the adventures and then the heroes that are unlocked but not
 * yet seen. OpenWindow notifies the UI manager and calls OpenPanel, which loads both lists and
 * starts ShowCoroutine. The coroutine shows each entry and then waits for showNext, which a
 * panel's closed callback or input in Update sets. After the last entry, OnDone closes the window,
 * and ClosePanel marks the unlocks as seen and updates the arena button and the polaroids.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.UnlockReward
{
    public class UIUnlockReward : MonoBehaviour, IUIWindow
    {
        public GameObject content;
        bool _isInteractable;
        CanvasGroup rootCanvasGroup;
        private Animator animator;
        public bool IsShowing { get; private set; }
        private List<string> unlockedHeroes;
        private List<string> unlockedAdventures;
        /// <summary>
        /// Holds the running sequence so OnDone can stop it when the window is closed before the
        /// last entry.
        /// </summary>
        private Coroutine showCoroutine;
        [SerializeField]
        private UIUnlockRewardHero heroReward;
        [SerializeField]
        private UIUnlockRewardAdventure adventureReward;
        /// <summary>
        /// The panel now in use. Update closes it on input, and the adventure panel's callback
        /// checks it.
        /// </summary>
        private UIUnlockRewardItem currentItem;
        /// <summary>
        /// ShowCoroutine polls this flag every frame, and it is cleared before each entry is shown.
        /// </summary>
        private bool showNext;

        private void Awake()
        {
            // Activating both panels lets their Awake cache the animator and canvas group that
            // Show needs and start them at alpha 0.
            heroReward.gameObject.SetActive(true);
            adventureReward.gameObject.SetActive(true);

            rootCanvasGroup = GetComponent<CanvasGroup>();
            rootCanvasGroup.CanvasGroupActive(false, false);

            // On show, the select-party and main-menu windows are listed with false flags. On
            // hide, the main menu alone is listed with true flags.
            MonoSingleton<UIManager>.Instance.RegisterWindow("metagame_unlock_reward", this, false, true,
                new UIManager.WindowsVisibilityMatrix()
                {
                    onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
                    {
                        new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                            "metagame_select_party",
                            new UIManager.WindowsVisibilityMatrixDef(false, false)),
                        new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                            "metagame_main_menu",
                            new UIManager.WindowsVisibilityMatrixDef(false, false))
                    },
                    onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
                    {
                        new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                            "metagame_main_menu",
                            new UIManager.WindowsVisibilityMatrixDef(true, true)),
                    }
                });
        }

        void Start()
        {
            animator = GetComponent<Animator>();

            Invoke("Init", 0f);
            heroReward.closedAction = () =>
            {
                showNext = true;
            };
            // Once the heroes begin, currentItem is the hero panel, so a late close of the
            // adventure panel cannot skip a hero.
            adventureReward.closedAction = () =>
            {
                if (currentItem == adventureReward)
                {
                    showNext = true;
                }
            };
        }

        public void Init()
        {
        }

        public void LoadData()
        {
            // Both lists are read once per opening, and SaveSeenUnlocksReward later marks these
            // same lists as seen.
            unlockedAdventures = MetagameManager.instance.Player.AdventureManager.GetUnlockedUnseenAdventures();
            unlockedHeroes = MetagameManager.instance.Player.HeroRosterManager.GetUnlockedUnseenHeroes();

            showCoroutine = StartCoroutine(ShowCoroutine());
        }

        private IEnumerator ShowCoroutine()
        {
            yield return new WaitForSeconds(0.4f);

            currentItem = adventureReward;
            // Example: two adventures and one hero give three panels in that order. With both
            // lists empty, the window closes right after the 0.4 s wait.
            foreach (var adventure in unlockedAdventures)
            {
                // Cleared before Show so that a flag left true by the previous entry, or by input
                // during the wait, does not skip this entry.
                showNext = false;
                adventureReward.Load(adventure);
                adventureReward.Show();
                while (!showNext)
                {
                    yield return null;
                }
            }

            currentItem = heroReward;
            foreach (var hero in unlockedHeroes)
            {
                showNext = false;
                heroReward.Load(hero);
                heroReward.Show();
                while (!showNext)
                {
                    yield return null;
                }
            }

            // Cleared before OnDone so that OnDone does not call StopCoroutine on the coroutine
            // that is running it.
            showCoroutine = null;

            OnDone();

            yield break;
        }

        public void OnDone()
        {
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            CloseWindow();
        }

        private void OpenPanel()
        {
            IsShowing = true;

            MonoSingleton<AudioController>.Instance.SetDetailPanel(true);
            rootCanvasGroup.CanvasGroupActive(true, true);

            LoadData();

            CameraAtlasController cameraAtlas = FindObjectOfType<CameraAtlasController>();
            if (cameraAtlas != null)
            {
                cameraAtlas.DisableInteraction();
            }
            
            // The curtain is found by name, faded to transparent over 0.6 s and then deactivated.
            // If it is absent, this step is skipped.
            GameObject atlasCurtain = GameObject.Find("CurtainOverAtlas");

            if (atlasCurtain != null)
            {
                atlasCurtain.GetComponent<Image>().DOFade(0, 0.6f).OnComplete(() =>
                {
                    atlasCurtain.SetActive(false);
                });
            }
            
            // Normalized time 0 restarts Opening from its first frame, even if it was already
            // playing.
            animator.Play("Opening", -1, 0f);
        }

        private void ClosePanel()
        {
            // A zero alpha is read as already closed, so a second close does not repeat the audio,
            // camera or seen-state steps.
            if (rootCanvasGroup.alpha == 0)
            {
                return;
            }

            MonoSingleton<AudioController>.Instance.SetDetailPanel(false);
            rootCanvasGroup.CanvasGroupActive(false, true);

            CameraAtlasController cameraAtlas = FindObjectOfType<CameraAtlasController>();
            if (cameraAtlas != null)
            {
                cameraAtlas.EnableInteraction();
            }
            
            // This runs on every close, so entries that an early close skipped are still marked as
            // seen.
            SaveSeenUnlocksReward();

            IsShowing = false;
        }

        private void SaveSeenUnlocksReward()
        {
            foreach (var adventure in unlockedAdventures)
            {
                MetagameManager.instance.Player.AdventureManager.SetSeenAdventureUnlocked(adventure);

                // Only the arena adventure triggers the arena button's delayed particles.
                if (adventure == "arena")
                {
                    var mountain = FindObjectOfType<ArenaButton>();
                    
                    if (mountain != null)
                    {
                        mountain.ShowUnlockParticles();
                    }
                }
            }

            foreach (var hero in unlockedHeroes)
            {
                MetagameManager.instance.Player.HeroRosterManager.SetSeenHeroUnlocked(hero);
            }

            // Every polaroid whose adventureId is in this opening's list switches to its unlocking
            // state.
            var mountainPolaroids = FindObjectsOfType<AdventurePolaroid>();
            mountainPolaroids.ForEach((polaroid) =>
            {
                if (unlockedAdventures.Contains(polaroid.adventureId))
                {
                    polaroid.SetUnlockingState();
                }
            });
        }

        public void OpenWindow(bool justOpenThisWindow = false)
        {
            // Passing true skips the UI manager notification and only opens the panel.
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
        }

        public bool IsWindowOpen()
        {
            return rootCanvasGroup.alpha != 0;
        }

        public bool IsInteractable
        {
            get => _isInteractable;
            set
            {
                var root = GetComponent<CanvasGroup>();
                root.blocksRaycasts = value;
                root.interactable = value;

                _isInteractable = value;
            }
        }

        public GameObject firstSelected;
        public GameObject FirstSelected { get => firstSelected; set => firstSelected = value; }

        public void Update()
        {
            if (IsWindowOpen())
            {
                // Setting showNext here lets the coroutine move on next frame without waiting for
                // the panel's closed callback. During the first 0.4 s, currentItem is still null
                // on a first opening, and the flag is cleared at the first entry.
                if (Input.GetButtonDown("Submit") || Input.GetButtonDown("Cancel") || Input.GetMouseButtonUp(0))
                {
                    if (currentItem != null)
                    {
                        MasterAudio.PlaySound("krl_sfx_mapGeneric_metalButtonPress");
                        currentItem.Close();
                    }

                    showNext = true;
                }
            }
        }
    }
}
