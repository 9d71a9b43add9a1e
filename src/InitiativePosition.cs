/*
 * One slot in a ring of initiative slots; it owns a portrait and moves it into place. To animate,
 * it finds the ring slot nearest the portrait's current position and builds a waypoint path that
 * walks back through the ring to this slot. It plays that path as one DOTween sequence. The
 * left-shift pair moves the slot 10 units and tells the portrait, and a flag keeps the shift from
 * being applied more than once.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RectTransform = UnityEngine.RectTransform;

public class InitiativePosition
{
    public int indexPosition = 0; 
    public PortraitInitiative portrait;
    public Vector2 position;
    public Vector2 extraPosition1;
    public Vector2 extraPosition2;
    public bool isTweening = false;
    /// <summary>
    /// Ring of all slots, this one included, in the order the path walk follows.
    /// </summary>
    public List<InitiativePosition> completePath = null;
    public bool isCornerPosition = false;
    public bool movedToLeft = false;
    private Sequence    seq = DOTween.Sequence();

    private int GetNearestPosition()
    {
        float minDistance = float.MaxValue;
        int shorterIndex = 0;

        
        for (int i = 0; i < completePath.Count; i++)
        {
            // This slot is skipped. Ties keep the lower index, and a ring holding only this slot
            // returns 0.
            if (i != indexPosition)
            { 
                var distance = Vector2.Distance(portrait.transform.GetComponent<RectTransform>().anchoredPosition, completePath[i].position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    shorterIndex = i;
                }
            }
        }
        return shorterIndex;
    }

    private Vector2[] BuildPathToTarget(int nearestIndex)
    {
        List<Vector2> path = new List<Vector2>();

        path.Add(portrait.transform.GetComponent<RectTransform>().anchoredPosition);

        int i    = nearestIndex;
        bool end = false;

        while (!end)
        {
            // Empty non-corner slots add no waypoint. The walk ends only on reaching this slot,
            // whose portrait is non-null when called from SetPortraitPosition; e.g. with 5 slots,
            // this one at 1 and the nearest at 3, it visits 3, 2, 1.
            if (completePath[i].portrait != null || completePath[i].isCornerPosition == true)
            {
                path.Add(completePath[i].position);
                if (completePath[i] == this)
                {
                    end = true;
                }
            }
            i = i - 1;
            if (i < 0)
            {
                i = completePath.Count - 1;
            }
        }
        return path.ToArray();
    }

    public void ClearTween()
    {
        if (portrait != null && seq != null)
            seq.Kill(false); 
    }

    public Sequence SetPortraitPosition(bool withTween, bool usePath=true)
    {
        if (portrait == null)
            return null;

        // Stops any tween on the portrait and the old sequence without completing them, so a new
        // move starts from where the portrait is now.
        DOTween.Kill(portrait.transform, false);
        DOTween.Kill(seq, false);
        seq?.Kill(false);

        seq = DOTween.Sequence();

        if (withTween)
        {
            isTweening = true;

            if (usePath)
            {
                var nearestIndex = GetNearestPosition();
                var pathArray    = BuildPathToTarget(nearestIndex);
                for (var i = 0; i < pathArray.Length; i++)
                {
                    // Each waypoint takes 0.07 s, so a four-point path lasts 0.28 s.
                    seq.Append(portrait.GetComponent<RectTransform>().DOAnchorPos(pathArray[i], 0.07f)).SetEase(Ease.OutSine);
                }
            }
            else
            {
                seq.Append(portrait.GetComponent<RectTransform>().DOAnchorPos(position, 0.07f)).SetEase(Ease.OutSine);
            }

            seq.OnComplete(() =>
            {
                isTweening = false;
            });
            seq.Play();
        }
        else
        {
            portrait.GetComponent<RectTransform>().anchoredPosition = position;
        }

        portrait.transform.SetSiblingIndex(2);

        return seq;
    }

    public void MoveToLeftPortraitPosition()
    {
        if (movedToLeft == false)
        {

            position   = new Vector3(position.x - 10, position.y, 1);
            movedToLeft = true;
            
            portrait.MoveToLeftActiveUnitPortraitPosition();
        }
    }

    public void ResetPortraitPosition()
    {
        if (movedToLeft == true)
        {
            position    = new Vector3(position.x + 10, position.y, 1);
            movedToLeft = false; 

            
            portrait.ResetActiveUnitPortraitPosition();
        }
    }
}
