/*
 * A selection ring pulses while enabled and can be tinted black or red to show attack range. Awake
 * stores the sprite colour and Start stores its scale. OnEnable restores the colour and starts an
 * endless punch-scale loop, and OnDisable kills that tween and restores the scale. ShowRangeRing
 * tints the ring while keeping its alpha, and springs the ring's own transform from 0.7 back to 1.
 */
using DG.Tweening;
using UnityEngine;

public class UnitSelectedRingView : SelectedRingView
{
    private Color oriColor;
    private Vector3 oriScale = Vector2.one;

    private void Awake()
    {
        oriColor = sprite.GetComponent<SpriteRenderer>().color;
    }

    private void Start()
    {
        oriScale = sprite.transform.localScale;
    }

    public override void SetVisibility(bool vis)
    {
        sprite.SetActive(vis);
    }

    public override void Reset()
    {
        sprite.GetComponent<SpriteRenderer>().color = oriColor;
    }

    private void OnEnable()
    {
        isSelectable = true;
        sprite.GetComponent<SpriteRenderer>().color = oriColor;
        DOTween.Kill(sprite.transform.parent, true);
        // SetLoops(-1) repeats the pulse without end until OnDisable kills it.
        sprite.transform.DOPunchScale(new Vector3(0.025f, 0.025f, 0.025f), 0.5f, 1, 1f).SetLoops(-1);
    }

    private void OnDisable()
    {
        DOTween.Kill(sprite.transform, true);
        sprite.transform.localScale = oriScale;
    }

    public void SetNotInAttackRange()
    {
        // Out-of-range rings are marked unselectable and tinted black; in-range ones are
        // selectable and red.
        isSelectable = false;
        ShowRangeRing(Color.black);
    }

    public void SetInAttackRange()
    {
        isSelectable = true;
        ShowRangeRing(Color.red);
    }

    private void ShowRangeRing(Color tint)
    {
        sprite.gameObject.SetActive(true);
        var spriteRenderer = sprite.GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(tint.r, tint.g, tint.b, spriteRenderer.color.a);
        // Completing any running tween first keeps a repeated call from stacking scale animations.
        DOTween.Kill(transform, true);
        transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
    }
}
