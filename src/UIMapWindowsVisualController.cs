/*
 * Fades the map windows' canvas group in or out on unscaled time and, when an animator is
 * assigned, plays its opening or closing state.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
#pragma warning disable 649

public class UIMapWindowsVisualController : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Animator animator;

    void Start()
    {

    }

    public void HideMapWindows()
    {
        // Finishing any running fade first stops it from fighting the new one.
        canvasGroup.DOComplete();
        canvasGroup.DOFade(0, 0.3f).SetUpdate(true);
        if (animator != null)
        {
            animator?.Play("Closing");
        }
    }

    public void ShowMapWindows()
    {
        canvasGroup.DOComplete();
        canvasGroup.DOFade(1, 0.13f).SetUpdate(true);
        if (animator != null)
        {
            animator?.Play("Opening");
        }
    }
}
