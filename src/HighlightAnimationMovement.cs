/*
 * Bobs a UI element up and down from its rest position while it is enabled, and restarts from rest
 * on each enable.
 */
using DG.Tweening;
using UnityEngine;

using RectTransform = UnityEngine.RectTransform;


public class HighlightAnimationMovement : MonoBehaviour
{
    private Vector2 oriPos;

    public float localMoveYPos = -56;
    private RectTransform rect;

    private Tweener tween;


    private void Awake()
    {
        rect = transform.GetComponent<RectTransform>();
        // The rest position is read here, before the first OnEnable moves the element.
        oriPos = rect.anchoredPosition;
    }

    private void Start()
    {
        tween.Complete();
    }

    public void OnEnable()
    {
        rect.anchoredPosition = oriPos;
        // Loops forever, moving localMoveYPos units vertically in 0.3 seconds and back; the
        // default of -56 moves it down.
        tween = rect.DOAnchorPos(oriPos + new Vector2(0, localMoveYPos), 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
    }

    public void OnDisable()
    {
        if (tween != null)
        {
            tween.Kill(true);
            tween = null;
        }
    }
}
