/*
 * Pulses a UI element while it is enabled, looping either its Image alpha toward amount every 0.6
 * seconds or its scale toward amount every 0.4 seconds. It restores the start value on disable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using RectTransform = UnityEngine.RectTransform;


public class HighlightAnimationPulse : MonoBehaviour
{
    public float amount = 1.1f;
    public bool pulseApha = false;
    private RectTransform rect;

    private Tweener tween;

    private void Awake()
    {
        rect = transform.GetComponent<RectTransform>();
    }

    private void Start()
    {
    }

    public void OnEnable()
    {
        // A tween is created only when none is live. OnDisable clears it, so each enable starts a
        // fresh pulse.
        if (tween == null)
        {
            if (pulseApha)
            {
                tween = GetComponent<Image>().DOFade(amount, 0.6f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                tween = rect.DOScale(new Vector3(amount, amount, amount), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            }
        }
    }

    public void OnDisable()
    {
        if (tween != null)
        {
            // Rewinding before the kill restores the start value, not a mid-pulse scale.
            tween.Rewind();
            tween.Kill();
            tween = null;
        }
    }
}
