/*
 * Base controller for the dialog UI; subclasses fill in ShowDialog, RefreshText and ClearBallons.
 * Awake builds hidden instances of the balloon, comment balloon, click-to-continue and response
 * prefabs. ShowDialog(Action) turns off camera auto-adjust, draws the text, fades the canvas in
 * and keeps the completion callback. The continue and response handlers advance the current Dialog
 * from MetagameManager, then either redraw or call DialogFinished. DialogFinished clears responses
 * and balloons, hides the UI and fires the callback. When a text console simulator is set, the
 * handlers act only if its ShowAlltext returns true.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Game.Dialogs {
    public class DialogViewManager: MonoSingleton<DialogViewManager> {
        public GameObject responsePrefab;
        public Sprite responseButtonSpritePair;
        public GameObject clickToContinuePrefab;
        public GameObject clickToEndPrefab;

        public Transform responseContainer;

        public DialogBalloonComponent balloonPrefab;
        public DialogBalloonComponent commentBalloonPrefab;
        protected DialogBalloonComponent balloon;
        protected DialogBalloonComponent commentBallon;
        protected DialogViewResponseButton clickToContinue;
        protected DialogViewResponseButton clickToEnd;
        protected DialogViewResponseButton responseButton;
        public List<DialogViewResponseButton> responses = new List<DialogViewResponseButton>();
        public CanvasGroup dialogCanvasGroup;
        public Transform commentContainer;
        [NonSerialized]
        public Action extraContinueCallback;
        protected Action onComplete;
        /// <summary>
        /// HandleContinue sets this on every advance, and HandleContinueMultiLines sets it when a
        /// page ends.
        /// </summary>
        protected bool mustClearBallonsStack;

        /// <summary>
        /// When this is null, the continue and response handlers advance at once without asking it.
        /// </summary>
        protected TweenTextConsoleSimulator kRLTextConsoleSimulator;


        /// <summary>
        /// Pages of lines filled by ParseTextWithMultiLines; pageIndex and lineIndex form the
        /// reading cursor into it.
        /// </summary>
        protected List<String[]> linesPerPages = new List<string[]>();
        protected int lineIndex;
        protected int pageIndex;

        /// <summary>
        /// Builds one reusable, hidden instance of each prefab. The balloons are built only when
        /// their prefab is set; the continue and response prefabs are instantiated without any
        /// check.
        /// </summary>
        public virtual void Awake() {
            if (commentBalloonPrefab != null) {
                commentBallon = Instantiate(commentBalloonPrefab, commentContainer).GetComponent<DialogBalloonComponent>();
                commentBallon.gameObject.SetActive(false);
            }
            if (balloonPrefab != null) {
                balloon = Instantiate(balloonPrefab, dialogCanvasGroup.transform).GetComponent<DialogBalloonComponent>();
                balloon.gameObject.SetActive(false);
            }
            clickToContinue = Instantiate(clickToContinuePrefab, responseContainer).GetComponent<DialogViewResponseButton>();
            clickToContinue.gameObject.SetActive(false);
            responseButton = Instantiate(responsePrefab, responseContainer).GetComponent<DialogViewResponseButton>();
            responseButton.gameObject.SetActive(false);
        }

        public virtual void Start() {
            Debug.Log("base Start");
        }

        public virtual void ShowDialog() {
            Debug.Log("base Show");
        }

        public virtual void ShowDialog(Action onComplete) {
            Debug.Log("base Show with action");
            if (CameraBase.IsInstanceValid && CameraBase.Instance.cinematicCamera != null) {
                // Camera auto-adjust stays off while the dialog is open, and HideDialog turns it
                // back on.
                CameraBase.Instance.cinematicCamera.CameraAdjust = false;
            }
            RefreshText();
            dialogCanvasGroup.DOFade(1f, 0.2f);
            // Input is enabled at once, so clicks land even while the 0.2 s fade-in runs.
            dialogCanvasGroup.interactable = true;
            dialogCanvasGroup.blocksRaycasts = true;
            // Stored here and invoked once by DialogFinished, which clears it before invoking.
            this.onComplete = onComplete;
        }

        /// <summary>
        /// When withTween is false, the canvas is hidden instantly by setting alpha to 0 instead of
        /// fading over 0.1 s.
        /// </summary>
        public virtual void HideDialog(bool withTween = true) {
            Debug.Log("base hide");
            if (CameraBase.IsInstanceValid && CameraBase.Instance.cinematicCamera != null) {
                CameraBase.Instance.cinematicCamera.CameraAdjust = true;
            }
            if (dialogCanvasGroup != null) {
                if (withTween) {
                    dialogCanvasGroup.DOFade(0, 0.1f);
                } else {
                    dialogCanvasGroup.alpha = 0;
                }
                dialogCanvasGroup.interactable = false;
                dialogCanvasGroup.blocksRaycasts = false;
            }
        }

        public virtual void RefreshText() {
            Debug.Log("base refreshtext");
        }

        /// <summary>
        /// The int argument is ignored. The dialog advances before the extra callback runs, and
        /// Exit is read after both.
        /// </summary>
        protected void HandleContinue(int obj) {
            mustClearBallonsStack = true;
            if (kRLTextConsoleSimulator == null || (kRLTextConsoleSimulator != null && kRLTextConsoleSimulator.ShowAlltext())) {

                Dialog dialog = MetagameManager.instance.DialogManager.CurrentDialog;
                dialog.HandleContinue();
                if (extraContinueCallback != null) {
                    extraContinueCallback();
                    extraContinueCallback = null;
                }
                if (!dialog.Exit) {
                    RefreshText();
                } else {
                    DialogFinished();
                }
            }
        }

        /// <summary>
        /// Splits the map's text (mapText, else mainText) into pages on "||" and each page into
        /// lines on "##". For example, "a##b||c" gives pages [a,b] and [c]. The return value is the
        /// page count.
        /// </summary>
        protected int ParseTextWithMultiLines(Dialog dialog) {
            // mapText takes priority over mainText, and an empty string stands in when both are
            // null.
            string text = dialog.info.mapText ?? dialog.info.mainText ?? "";
            string[] fullLines = text.Split(new string[] { "||" }, StringSplitOptions.None);
            linesPerPages.Clear();
            for (int i = 0; i < fullLines.Length; i++) {
                var ff = fullLines[i];
                linesPerPages.Add(ff.Split(new string[] { "##" }, StringSplitOptions.None));
            }
            if (linesPerPages.Count == 0) {
                linesPerPages.Add(text.Split(new string[] { "##" }, StringSplitOptions.None));
            }
            return fullLines.Count();
        }

        protected void HandleContinueMultiLines(int obj) {
            if (kRLTextConsoleSimulator == null || (kRLTextConsoleSimulator != null)) {
                if (kRLTextConsoleSimulator == null || kRLTextConsoleSimulator.ShowAlltext()) {
                    Dialog dialog = MetagameManager.instance.DialogManager.CurrentDialog;

                    var numberOfPages = linesPerPages.Count;
                    // The text is parsed lazily on the first call for each dialog node.
                    if (linesPerPages.Count == 0)
                    {
                        numberOfPages = ParseTextWithMultiLines(dialog);
                    }

                    // The post-increment compares the old index, so the page ends when the last
                    // line was already showing.
                    if (lineIndex++ >= linesPerPages[pageIndex].Length - 1)
                    {
                        lineIndex = 0;
                        pageIndex++;
                        mustClearBallonsStack = true;
                    }
                    if (pageIndex > numberOfPages - 1)
                    {
                        dialog.HandleContinue();
                        if (extraContinueCallback != null)
                        {
                            extraContinueCallback();
                            extraContinueCallback = null;
                        }
                        // Resets the cursor and empties the pages, so the next node's text is
                        // parsed afresh.
                        lineIndex = 0;
                        pageIndex = 0;
                        linesPerPages.Clear();
                    }

                    if (!dialog.Exit)
                    {
                        RefreshText();
                    }
                    else
                    {
                        DialogFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every spawned response button and forgets them.
        /// </summary>
        protected void ClearResponses() {
            foreach (var response in responses) {
                Destroy(response.gameObject);
            }
            responses.Clear();
        }

        /// <summary>
        /// Empty hook for subclasses; DialogFinished calls it.
        /// </summary>
        protected virtual void ClearBallons() {

        }

        /// <summary>
        /// Passes the chosen reply index to the current dialog, behind the same console-simulator
        /// gate as HandleContinue.
        /// </summary>
        public void HandleResponse(int responseIndex) {
            if (kRLTextConsoleSimulator == null || (kRLTextConsoleSimulator != null && kRLTextConsoleSimulator.ShowAlltext())) {
                Dialog dialog = MetagameManager.instance.DialogManager.CurrentDialog;
                dialog.HandleReply(responseIndex);
                if (!dialog.Exit) {
                    RefreshText();
                } else {
                    DialogFinished();
                }
            }
        }

        public void DialogFinished() {
            ClearResponses();
            ClearBallons();
            if (balloon != null) {
                balloon.Hide();
            }

            HideDialog(true);
            // The callback is cleared before it is invoked, so a callback that opens a new dialog
            // keeps the onComplete it sets.
            Action callback = onComplete;
            onComplete = null;
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Same as CommentViewManager.ShowComment but with no speaker unit, so the balloon keeps
        /// the template's style. Each comment destroys itself after time seconds.
        /// </summary>
        public void ShowComment(string cinematicId, string commentString, float time) {
            var viewConfig = CinematicIdsManagerComponent.Instance.Find(cinematicId).GetComponent<DialogViewConfig>();
            var comment = Instantiate(commentBallon, commentContainer).GetComponent<DialogBalloonComponent>();
            comment.gameObject.SetActive(true);
            comment.Show(viewConfig, commentString, true);
            Destroy(comment.gameObject, time);
        }

    }
}
