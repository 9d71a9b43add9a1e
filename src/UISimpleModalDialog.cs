/*
 * Shows a singleton modal dialog with a message and a row of buttons cloned from a hidden
 * template. It reports the pressed button's index through a callback and a result object.
 * ShowSimpleModalDialog remembers the focused UI object, disables camera interaction, rebuilds the
 * buttons, opens the dialog, and wires explicit gamepad navigation. A button click or
 * CancelAndCloseModalDialog fades the canvas group out, or scales the content down when there is
 * no canvas group, then hides the panel and content and re-enables the camera. Until the deferred
 * Init runs, animator and canvasGroup are null, so an early show takes the scale-based branches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISimpleModalDialog : MonoSingleton<UISimpleModalDialog>, ICancelHandler
{
    private Animator animator;

    private CanvasGroup canvasGroup;

    public Button buttonTemplate;

    public Transform buttonsNode;

    public GameObject blockPanel;

    public TMPro.TextMeshProUGUI description;

    public Transform content;

    public Button buttonCancel;

    private Action<int> onCallBack;

    /// <summary>
    /// A new object is made for each show, so a result handed out earlier is not changed by later
    /// dialogs.
    /// </summary>
    private SimpeModalDialogResult result;

    private GameObject currentSelectedGameObject;

    private void Start()
    {
        Invoke(nameof(Init), 0);
    }

    private void Init()
    {
        animator = GetComponent<Animator>();
        canvasGroup = GetComponent<CanvasGroup>();
        var blockPanelComponent = GetComponentInChildren<BlockPanelOnClick>(true);
        // The true argument finds the component even while the block panel is inactive, and
        // clicking the panel cancels the dialog.
        blockPanelComponent.onClick = CancelAndCloseModalDialog;
    }

    public SimpeModalDialogResult ShowSimpleModalDialog(string description, string[] buttonsText, Action<int> onCallBack, bool[] delayBeforeClose, int selectedButtonIndex = -1)
    {
        this.onCallBack = onCallBack;

        // Stored so focus can return to this object when the dialog closes.
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
        if (cameraAtlasController != null)
        {
            cameraAtlasController.DisableInteraction();
        }

        // Only active children are destroyed, which keeps the inactive button template.
        buttonsNode.GetChildren().Where(arg => arg.gameObject.activeSelf).ForEach(obj => Destroy(obj.gameObject));

        if (canvasGroup != null)
        {
            // Closing fades alpha to zero, so it is reset on every show.
            canvasGroup.alpha = 1;
        }
        
        blockPanel.SetActive(true);
        result = new SimpeModalDialogResult();

        this.description.SetFinalText(description);

        List<Button> buttonsCreated = new List<Button>();

        Button selectedButton = null;
        
        for (var index = 0; index < buttonsText.Length; index++)
        {
            // A for-loop variable is shared across iterations, so the closure captures this copy;
            // without it, every button would report the final index.
            var buttonIndex = index;
            var buttonText = buttonsText[buttonIndex];
            var button = Instantiate(buttonTemplate, buttonsNode);
            // With -1 each button overwrites the choice, so the last button ends up selected;
            // three buttons select index 2. An index outside the range selects nothing.
            if (selectedButtonIndex == buttonIndex || selectedButtonIndex == -1)
            {
                selectedButton = button;
            }
            buttonsCreated.Add(button);
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>().SetFinalText(buttonText);
            button.onClick.AddListener(() =>
            {
                EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);

                float delay = 0;
                // delayBeforeClose needs an entry for every button text, or the click throws.
                if (delayBeforeClose[buttonIndex])
                {
                    // Delay for the next behaviours
                    delay = 0.5f;
                }
                
                if (canvasGroup != null)
                {
                    // The result and callback are set before the fade starts, so IsVisible is
                    // still true inside the callback.
                    result.value = buttonIndex;
                    if (onCallBack != null)
                    {
                        onCallBack(buttonIndex);
                    }
                    
                    // SetUpdate(true) makes the tween ignore Time.timeScale, so the dialog still
                    // closes while the game is paused; SetDelay adds the 0.5 s delay before the
                    // fade.
                    canvasGroup.DOFade(0, 0.13f).SetUpdate(true).OnComplete(() =>
                    {
                        blockPanel.SetActive(false);
                        content.gameObject.SetActive(false);
                        
                        if (cameraAtlasController != null)
                        {
                            cameraAtlasController.EnableInteraction();
                        }
                    }).SetDelay(delay);

                    return;
                }

                result.value = buttonIndex;
                if (onCallBack != null)
                {
                    onCallBack(buttonIndex);
                }
                
                content.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
                {
                    blockPanel.SetActive(false);
                    content.gameObject.SetActive(false);
                    
                    if (cameraAtlasController != null)
                    {
                        cameraAtlasController.EnableInteraction();
                    }
                }).SetDelay(delay);
            });
            button.gameObject.SetActive(true);
        }

        if (animator != null)
        {
            content.gameObject.SetActive(true);
            animator.Play("Opening", -1, 0);
        }
        else
        {
            content.localScale = new Vector3(0.8f, 0.8f, 0.3f);
            content.gameObject.SetActive(true);
            content.DOScale(Vector3.one, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
        }

        if (selectedButton != null)
        {
            EventSystem.current.SetSelectedGameObject(selectedButton.gameObject);
        }

        for (var bIndex = 0; bIndex < buttonsCreated.Count; bIndex++)
        {
            var button = buttonsCreated[bIndex];
            // Up goes to the cancel button, and left and right step to the neighbouring buttons,
            // with nothing past either end.
            button.navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = buttonCancel,
                selectOnLeft = (bIndex == 0) ? null : buttonsCreated[bIndex - 1],
                selectOnRight = (bIndex < buttonsCreated.Count - 1) ? buttonsCreated[bIndex + 1] : null,
            };
        }
        
        if (buttonsCreated.Count > 0)
        {
            // Down from cancel goes to the last button; cancel is left unchanged when there are no
            // buttons.
            buttonCancel.navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = null,
                selectOnLeft = null,
                selectOnRight = null,
                selectOnDown = buttonsCreated[buttonsCreated.Count - 1],
            };
        }
        
        // value stays null until a button is pressed, and cancelling never sets it.
        return result;
    }

    public class SimpeModalDialogResult
    {
        public int? value = null;
    }

    /// <summary>
    /// The EventSystem sends cancel input to the selected object, and here it closes the dialog
    /// like a block-panel click.
    /// </summary>
    public void OnCancel(BaseEventData eventData)
    {
        CancelAndCloseModalDialog();
    }

    /// <summary>
    /// Stays true during the closing tween, because content is only deactivated when the tween
    /// completes.
    /// </summary>
    public bool IsVisible => content.gameObject.activeSelf;

    public void CancelAndCloseModalDialog()
    {
        var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
        if (canvasGroup != null)
        {
            canvasGroup.DOFade(0, 0.13f).SetUpdate(true).OnComplete(() =>
            {
                blockPanel.SetActive(false);
                content.gameObject.SetActive(false);
                
                if (cameraAtlasController != null)
                {
                    cameraAtlasController.EnableInteraction();
                }

                // Unlike a button click, which restores focus at once, cancelling restores it here
                // only when this check allows it, and does so a frame later.
                if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
                {
                    StartCoroutine(DelaySelect(currentSelectedGameObject));
                }
            });
            return;
        }
        
        content.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            blockPanel.SetActive(false);
            content.gameObject.SetActive(false);
            
            if (cameraAtlasController != null)
            {
                cameraAtlasController.EnableInteraction();
            }

            if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
            {
                StartCoroutine(DelaySelect(currentSelectedGameObject));
            }
        });
    }

    private IEnumerator DelaySelect(GameObject select)
    {
        if (select != null)
        {
            yield return new WaitForEndOfFrame();
            // Skips restoring focus to an object that became inactive while the dialog was
            // closing.
            if (select.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(select);
            }
        }
    }
}
