/*
 * Base for reward panels that start hidden at alpha 0 and are driven by an Animator. Show makes
 * the panel visible and plays "Unlocking", and Close only sets a trigger. Closed hides the panel
 * and then runs closedAction, which tells the owning window to advance.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.UnlockReward
{
  public abstract class UIUnlockRewardItem: MonoBehaviour
  {
    public Action closedAction;
    private Animator animator;
    private CanvasGroup canvasGroup;
    public GameObject particleFX;

    public abstract void Load(string id);
    public abstract void PlayUnlockSound();

    void Awake()
    {
      animator = GetComponent<Animator>();
      canvasGroup = GetComponent<CanvasGroup>();
      canvasGroup.alpha = 0;
    }

    public void Show()
    {
      canvasGroup.alpha = 1;
      // Clearing a leftover Close trigger keeps it from ending the newly shown entry at once.
      animator.ResetTrigger("Close");
      animator.Play("Unlocking");
      if (particleFX != null)
      {
        // The particles start off for each entry, and PlayUnlockVFX turns them on.
        particleFX.SetActive(false);
      }
    }

    public void Close()
    {
      animator.SetTrigger("Close");
    }

    /// <summary>
    /// The callback runs after hiding, so the owner may load and show the next entry in that same
    /// call.
    /// </summary>
    public void Closed()
    {
      animator.ResetTrigger("Close");
      canvasGroup.alpha = 0;
      closedAction?.Invoke();
    }

    public void PlayUnlockVFX()
    {
      if (particleFX != null)
      {
        particleFX.SetActive(true);
      }
    }
  }
}
