/*
 * Plays a DOTween punch-scale of scaleFactor times the current scale. alreadyClicked blocks a new
 * punch until the running one completes, and OnClick only triggers it when executeOnClick is set.
 */
using DG.Tweening;
using UnityEngine;

public class PunchOnClick : MonoBehaviour
{
    public bool executeOnClick = false;
    public float scaleFactor = 0.3f;
    public float scaleDuration = 0.3f;
    bool alreadyClicked = false;

    public void OnClick()
    {
        if (executeOnClick)
        {
            Execute();
        }
    }

    public void Execute()
    {
        if (!alreadyClicked)
        {
            alreadyClicked = true;
            transform.DOPunchScale(transform.localScale * scaleFactor, scaleDuration).OnComplete(() =>
            {
                alreadyClicked = false;
            });
        }
    }
}
