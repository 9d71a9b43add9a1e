/*
 * Shows a one-button restart notice whose text is a localized reason followed by a common message.
 * Awake hides it and wires the block panel click to SelectDone; Start fills the text, fades in,
 * plays the opening animation and focuses the button. SelectDone fades out, restores the earlier
 * selection when allowed, starts the game for slotIdx unless a UISlotsScreen is present, and
 * destroys the dialog.
 */
using System.Collections;
using DG.Tweening;
using Elrizo.Localization;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UIRestartGameDialog : MonoBehaviour, ICancelHandler
{
    public string reasonKey;
    public int slotIdx;

    public GameObject blockPanel = default;
    public Transform content = default;

    public TextMeshProUGUI description = default;

    public Button button = default;

    private Animator animator = default;
    private CanvasGroup canvasGroup = default;
    private GameObject currentSelectedGameObject = default;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        // connect BlockPanelOnClick
        GetComponentInChildren<BlockPanelOnClick>(true).onClick = SelectDone;

        animator = GetComponent<Animator>();
    }

    void Start()
    {
        string reasonText = LocalizationManager.instance.LocalizeString(reasonKey);
        // The reason text and the common text are joined with a newline.
        reasonText += "\n" + LocalizationManager.instance.LocalizeString("RESTART_DIALOG_COMMON");
        LocalizationComponent.SetFinalText(description, reasonText, false);

        content.gameObject.SetActive(true);
        blockPanel.SetActive(true);

        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 0.4f).SetDelay(0.1f);

        animator.Play("Opening", -1, 0);

        // remember currently selected
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        EventSystem.current.SetSelectedGameObject(button.gameObject);
    }

    public void SelectDone()
    {
        StartCoroutine(CloseAndAction(() =>
        {
            var screen = FindObjectOfType<UISlotsScreen>();
            // On the slots screen, the dialog only closes; elsewhere the game for slotIdx starts.
            if (screen == null)
            {
                MetagameManager.StartGame(slotIdx);
            }
        }));
    }

    private IEnumerator CloseAndAction(System.Action action = null)
    {
        canvasGroup.DOFade(0f, 0.2f).SetDelay(0.1f);
        // The 0.4 s wait covers the 0.1 s delay plus the 0.2 s fade before hiding.
        yield return new WaitForSeconds(0.4f);

        // off, delete
        content.gameObject.SetActive(false);
        blockPanel.SetActive(false);

        // select previous selected button
        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
        }

        if (action != null)
        {
            action();
        }

        Destroy(gameObject);
    }

    public void OnCancel(BaseEventData eventData)
    {
        // Cancel does not close the dialog; it keeps focus on the button, so the player has to
        // confirm.
        EventSystem.current.SetSelectedGameObject(button.gameObject);
    }
}
