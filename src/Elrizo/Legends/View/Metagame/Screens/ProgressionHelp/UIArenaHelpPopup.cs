/*
 * Runs a paged help popup. Show stores the close callback, remembers the current selection, moves
 * focus to the close button and optionally jumps to a page. Next and Back step through the pages,
 * and Next past the last page finishes. Finishing calls the callback at once, then fades out,
 * plays Closing, restores the earlier focus when allowed and destroys the popup. A Cancel button
 * press finishes it too, but only once the popup has fully faded in.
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
    public class UIArenaHelpPopup : MonoBehaviour
    {
        public GameObject content;
        /// <summary>
        /// Parallel to pages: ShowPage reads titles[index], so this list needs at least as many
        /// entries as pages.
        /// </summary>
        [UnityEngine.SerializeField] List<string> titles;
        [UnityEngine.SerializeField] TextMeshProUGUI title;
        [UnityEngine.SerializeField] private List<GameObject> pages;
        public Action closeAction;

        Animator animator;
        CanvasGroup canvasGroup;
        int pageIndex;
        [UnityEngine.SerializeField] Button backButton;
        [UnityEngine.SerializeField] Button nextButton;
        [UnityEngine.SerializeField] Button closeButton;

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
        }

        public void Show(
            Action closeAction,
            int? page = null
        )
        {
            this.closeAction = closeAction;
            currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(closeButton.gameObject);

            // Without a page, nothing is shown or hidden here and pageIndex stays 0, so the pages
            // keep the state they had in the scene.
            if (page.HasValue)
            {
                pageIndex = page.Value;
                ShowPage(page.Value);
            }
        }

        IEnumerator CloseAndAction(Action action = null)
        {
            canvasGroup.DOFade(0f, 0.2f);
            animator?.Play("Closing", -1, 0);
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
            // Reaching pages.Count means stepping past the last page; with 3 pages, the third Next
            // from page 0 finishes.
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
            // Back is disabled on the first page, which matches the guard in Back at index 0.
            backButton.interactable = index > 0;
        }

        public void LateUpdate()
        {
            if (Input.GetButtonDown("Cancel"))
            {
                // Alpha is below 1 during the opening fade and after the closing fade starts, so
                // Cancel is ignored at those times.
                if (canvasGroup.alpha >= 1f)
                {
                    Finished();
                }
            }
        }
    }
}
