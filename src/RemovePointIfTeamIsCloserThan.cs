/*
 * Removes this map object once any transform in the party token's unit list comes within the given
 * distance. While the party is moving it first shrinks to zero with an ease-in tween and is
 * destroyed when the tween completes; otherwise it is destroyed immediately.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.View.Map;
using UnityEngine;
using UnityEngine.UI;

public class RemovePointIfTeamIsCloserThan : MonoBehaviour

{
    public float distance;
    List<Transform> unitsOnMap;
    PartyTokenComponent partyTokenComponent;
    void Start()
    {
        unitsOnMap = FindObjectOfType<PartyTokenComponent>().unitsOnMap;
        partyTokenComponent = FindObjectOfType<PartyTokenComponent>();

    }
    /// <summary>
    /// Cleared on the first unit found in range, so later frames skip the distance check entirely.
    /// </summary>
    bool processIt = true;

    // Update is called once per frame
    void Update()
    {
        if (!processIt)
            return;
        unitsOnMap.ForEach(movement =>
        {

            // Comparing as Vector2 drops z, so only the x-y distance counts.
            if (Vector2.Distance(transform.position,movement.transform.position) <= distance)
            {
                
                processIt = false;
                if(partyTokenComponent.partyIsMoving)
                    transform.DOScale(0, .35f).SetEase(Ease.InExpo).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                else Destroy(gameObject);
            }
        });
    }


}
