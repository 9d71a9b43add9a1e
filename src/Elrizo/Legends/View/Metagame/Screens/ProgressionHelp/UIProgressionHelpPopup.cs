/*
 * Runs a paged help popup that starts at its first page. Show stores the close callback, remembers
 * the current selection and moves focus to the next button; Start plays the opening fade and shows
 * page 0. Next past the last page finishes the popup. Finishing calls the callback at once, then
 * fades out, plays Closing, restores the earlier focus when allowed and destroys the popup. A
 * Cancel button press finishes it once the popup has fully faded in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.ProgressionHelp
{
    public class UIProgressionHelpPopup : UnityEngine.MonoBehaviour
    {
        public GameObject content;
        /// <summary>
        /// Indexed by page in ShowPage, so this list needs an entry for each page.
        /// </summary>
        [SerializeField] private List<string> titles;
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private List<GameObject> pages;
        public Action closeAction;

        Animator animator;
        CanvasGroup canvasGroup;
        int pageIndex;
        [SerializeField] Button backButton;
        [SerializeField] Button nextButton;

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        void Start()
        {
            animator = GetComponent<Animator>();
            animator?.Play("Opening", -1, 0);
            // do fade
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, 0.3f)
                .SetDelay(0.1f);
            
            // Called from Start rather than Show, so the first page is set up even when Show is
            // never called.
            ShowPage(0);
        }

        public void Show(
            Action closeAction
        )
        {
            this.closeAction = closeAction;
            currentSelectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(nextButton.gameObject);
        }

        private IEnumerator CloseAndAction(Action action = null)
        {
            canvasGroup.DOFade(0f, 0.2f);
            animator?.Play("Closing", -1, 0);
            // Waits 0.6 s, past the 0.2 s fade, before restoring focus and destroying the object.
            yield return new WaitForSeconds(0.6f);

            if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
            {
                EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
            }

            action?.Invoke();
            Destroy(gameObject);
        }

        public void Finished()
        {
            closeAction?.Invoke();
            StartCoroutine(CloseAndAction());
        }

        public void Next()
        {
            pageIndex++;
            if (pageIndex == pages.Count)
            {
                Finished();
                return;
            }
            ShowPage(pageIndex);
        }

        private GameObject currentSelectedGameObject;

        public void Back()
        {
            if (pageIndex > 0)
            {
                pageIndex--;
                ShowPage(pageIndex);
            }
        }

        void ShowPage(int index)
        {
            for (var i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(index == i);
            }
            title.SetLocalizableText(titles[index]);
            backButton.interactable = index > 0;
            // On the first page Back cannot be used, so focus moves to Next instead of staying on
            // a disabled button.
            if (!backButton.interactable)
            {
                EventSystem.current.SetSelectedGameObject(nextButton.gameObject);
            }
        }

        private void LateUpdate()
        {
            if (Input.GetButtonDown("Cancel"))
            {
                // Cancel is ignored until the fade-in has brought alpha to 1.
                if (canvasGroup.alpha >= 1f)
                {
                    Finished();
                }
            }
        }
    }
}
