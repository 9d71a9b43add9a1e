/*
 * Runs a popup where the player picks an adventure difficulty. Awake clones the hidden button
 * prefab once per config, keyed by difficulty, and links the clones left to right for controller
 * navigation. Moving up from a linked button, or right from the last one, reaches the cancel
 * button. Awake then evens out the clones' font sizes. The caller then calls Show to register a
 * callback and to frame and focus the current difficulty. Picking a button reports the difficulty
 * at once, then fades out, plays Closing, restores the earlier selection when allowed and destroys
 * the popup; cancelling closes the same way without reporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.DifficultySelection
{
    public class UIDifficultySelectionPopup : MonoBehaviour, ICancelHandler
    {
        /// <summary>
        /// Template that is hidden in Awake and cloned under its own parent; the template itself
        /// stays inactive and is never added to buttons.
        /// </summary>
        [UnityEngine.SerializeField] private UIDifficultySelectionPopupButton buttonPrefab;

        public GameObject content;
        public List<UIDifficultySelectionPopupConfig> configs;
        Animator animator;
        CanvasGroup canvasGroup;
        private GameObject currentSelectedGameObject;
        /// <summary>
        /// Set by Show; receives the chosen difficulty and is not called when the popup is
        /// cancelled.
        /// </summary>
        public Action<AdventureDifficulty> closeAction;
        /// <summary>
        /// One button per configured difficulty; Show indexes it directly, so it must hold any
        /// difficulty passed in, and also Normal when none is.
        /// </summary>
        Dictionary<AdventureDifficulty, UIDifficultySelectionPopupButton> buttons
            = new Dictionary<AdventureDifficulty, UIDifficultySelectionPopupButton>();

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;

            // setup prefab
            buttonPrefab.gameObject.SetActive(false);
            
            // Captured before Show moves focus to a difficulty button, so CloseAndAction can hand
            // focus back to what was selected before the popup opened.
            currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            // spawn popup items
            foreach (var config in configs)
            {
                var button = Instantiate(buttonPrefab, buttonPrefab.transform.parent);
                button.gameObject.SetActive(true);
                // Clones start with the normal frame; only the difficulty passed to Show gets the
                // selected frame.
                button.SetActive(false);

                button.Init(
                    config,
                    difficulty => DifficultySelected(difficulty)
                );

                // A second config with the same difficulty makes Add throw, so each difficulty may
                // appear only once in configs.
                buttons.Add(config.difficulty, button);
            }

            // setup navigation
            var buttonsList = buttons
                .Select(buttonKV => buttonKV.Value.GetComponentInChildren<Button>())
                .ToList();
            // Each adjacent pair is linked both ways; for example, three buttons give links 0-1
            // and 1-2, and a lone button gets no links.
            for (var i = 0; i < buttonsList.Count - 1; i++)
            {
                LinkNavigation(buttonsList[i], buttonsList[i + 1]);
            }

            if (buttonsList.Count > 0)
            {
                var lastButton = buttonsList.Last();
                var nav = lastButton.navigation;
                // Only the right edge of the row leads to cancel; the navigation mode stays
                // whatever LinkNavigation set, or the prefab's own mode when there is a single
                // button.
                nav.selectOnRight = cancelButton;
                lastButton.navigation = nav;
            }
            
            // Runs after all buttons exist so the consolidation covers the full set.
            AdjustTextSizes();
            
            // set cancel button
            cancelButton.onClick.AddListener(Cancel);
        }

        private void Cancel()
        {
            StartCoroutine(CloseAndAction());
        }

        [UnityEngine.ContextMenu("AdjustTextSizes")]
        void AdjustTextSizes()
        {
            // Titles and descriptions go to ConsolidateFontSizes as two separate lists rather than
            // one combined list.
            LocalizationComponent.ConsolidateFontSizes(
                buttons.Values
                    .Select(button => button.titleTMP.GetComponentInChildren<LocalizationComponent>())
                    .ToList()
            );
            LocalizationComponent.ConsolidateFontSizes(
                buttons.Values
                    .Select(button => button.descTMP.GetComponentInChildren<LocalizationComponent>())
                    .ToList()
            );
        }

        public void RefreshLocalization()
        {
            // Runs AdjustTextSizes one frame after this call instead of immediately.
            StartCoroutine(fic());
        }

        private IEnumerator fic()
        {
            yield return null; // wait one frame
            
            AdjustTextSizes();
        }

        void LinkNavigation(Button a, Button b)
        {
            // setup navigation
            var na = a.navigation;
            var nb = b.navigation;
            na.selectOnRight = b;
            nb.selectOnLeft = a;
            na.mode = Navigation.Mode.Explicit;
            nb.mode = Navigation.Mode.Explicit;
            // Both buttons send Up to cancel, so Up leaves the row from any linked difficulty
            // button.
            na.selectOnUp = nb.selectOnUp = cancelButton;
            a.navigation = na;
            b.navigation = nb;
        }

        void Start()
        {
            animator = GetComponent<Animator>();
            animator?.Play("Opening", -1, 0);
            // do fade
            canvasGroup.alpha = 0f;
            // Alpha was already zeroed in Awake; zeroing it again makes the 0.3 s fade, delayed
            // 0.1 s, always start from transparent.
            canvasGroup.DOFade(1f, 0.3f)
                .SetDelay(0.1f);
        }

        public void Show(AdventureDifficulty? currentDifficulty, Action<AdventureDifficulty> closeAction)
        {
            this.closeAction = closeAction;
            // Normal is the focus target when no current difficulty is given; in that case it gets
            // focus but not the selected frame.
            AdventureDifficulty selectedDifficulty = AdventureDifficulty.Normal;
            if (currentDifficulty.HasValue)
            {
                var difficulty = currentDifficulty.Value;
                selectedDifficulty = difficulty;
                buttons[difficulty].SetActive(true);
            }
            EventSystem.current.SetSelectedGameObject(buttons[selectedDifficulty].gameObject);
        }

        IEnumerator CloseAndAction(Action action = null)
        {
            canvasGroup.DOFade(0f, 0.2f);
            animator?.Play("Closing", -1, 0);
            // Waits 0.6 s, longer than the 0.2 s fade, before restoring focus and destroying the
            // object.
            yield return new WaitForSeconds(0.6f);

            if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
            {
                EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
            }

            action?.Invoke();
            Destroy(gameObject);
        }

        public void DifficultySelected(AdventureDifficulty difficulty)
        {
            Debug.Log($"Difficulty: {difficulty}");
            // The callback runs before the closing coroutine starts, so the caller gets the
            // difficulty while the popup is still visible and fading.
            closeAction?.Invoke(difficulty);
            StartCoroutine(CloseAndAction());
        }

        /// <summary>
        /// Wired to Cancel in Awake and used as the navigation target from the difficulty row.
        /// </summary>
        [UnityEngine.SerializeField] private Button cancelButton;

        public void OnCancel(BaseEventData eventData)
        {
            // Marks the event as used, so components that check BaseEventData.used can ignore this
            // press.
            eventData.Use();
            Cancel();
        }
        
        [Serializable]
        public class UIDifficultySelectionPopupConfig
        {
            public AdventureDifficulty difficulty;
            public Sprite sprite;
        }
    }
}
