/*
 * Dims the HUD canvas group to 0.1 alpha and makes it ignore clicks while any activity runs. It
 * restores full opacity and input when the activity ends. Both happen only when the initiative's
 * active unit is player-controlled at the moment the event arrives.
 */
using UnityEngine;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game;

public class FadeHUDWhenUseSkill : MonoBehaviour
{
    CanvasGroup canvasGroup;

    void Start()
    {
        // The canvas group is fetched in Start, so it must be on this object and Start must run
        // before any activity event.
        canvasGroup = GetComponent<CanvasGroup>();
    }
    
    public void OnEnable()
    {
        Elrizo.Legends.Events.instance.AddListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Elrizo.Legends.Events.instance.AddListener<UnitEndedActivity>(UnitEndedSkillHandler);
    }
        
    public void OnDisable()
    {
        Elrizo.Legends.Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Elrizo.Legends.Events.instance.RemoveListener<UnitEndedActivity>(UnitEndedSkillHandler);
    }

    public void UnitStartedSkillHandler(UnitStartedActivity theEvent) {
        if (Stage.instance.initiative.ActiveUnit.isAI == false)
        {
            canvasGroup.DOFade(0.1f, 0.3f);
            // Turning off raycasts keeps the faded HUD from taking clicks meant for the
            // battlefield.
            canvasGroup.blocksRaycasts = false;
        }
    }

    void UnitEndedSkillHandler(UnitEndedActivity theEvent)
    {
        if (Stage.instance.initiative.ActiveUnit.isAI == false)
        {
            canvasGroup.DOFade(1f, 0.3f);
            canvasGroup.blocksRaycasts = true;
        }
    }
}
