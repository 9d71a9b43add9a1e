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
    }

    private void Start()
    {
        tween.Complete();
        // The rest position is read in Start, which runs after the first OnEnable; that first
        // enable snaps the element to the default zero vector.
        oriPos = rect.anchoredPosition;
    }

    public void OnEnable()
    {
        rect.anchoredPosition = oriPos;
        // Loops forever between rest and rest plus the offset; every enable restarts from rest.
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
