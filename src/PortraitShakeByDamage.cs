/*
 * Shakes the Icon child of a PortraitInitiative and flashes it red when that portrait's unit is
 * the target of a UnitAttackPostDamage event. It listens only between OnEnable and OnDisable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.Model.Game.Units;

using Events = Elrizo.Legends.Events;

public class PortraitShakeByDamage : MonoBehaviour
{
  PortraitInitiative portrait = null;
  // Use this for initialization
  void Start()
  {
    // Start throws when the same object has no PortraitInitiative, because the handler reads its
    // unit.
    this.portrait = transform.GetComponent<PortraitInitiative>();
    if (this.portrait == null)
    {
      throw new System.Exception("Error: Portrait component required!.");
    }
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void OnEnable()
  {
    Events.instance.AddListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
  }

  public void OnDisable()
  {
    Events.instance.RemoveListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
  }

  public void UnitAttackPostDamageHandler(UnitAttackPostDamage theEvent)
  {
    // Events for other targets are ignored; a missing Icon child or RectTransform also skips the
    // effect.
    if (this.portrait.unit.GetUnit() == theEvent.target)
    {
      var icon = transform.Find("Icon");
      if (icon != null)
      {
        var iconRectTransform = icon.GetComponent<RectTransform>();
        if (iconRectTransform != null)
        {
          // While the 0.5 s shake still runs on the RectTransform, further hits are ignored so
          // shakes don't stack. The Image blends to red over 0.5 s, then back to white over
          // another 0.5 s.
          if (!DOTween.IsTweening(iconRectTransform))
          {
            iconRectTransform.DOShakePosition(0.5f, 6f, 20);
            iconRectTransform.transform.GetComponent<Image>().DOBlendableColor(Color.red, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
            {
              iconRectTransform.transform.GetComponent<Image>().DOBlendableColor(Color.white, 0.5f).SetEase(Ease.OutSine);
            });
          }
        }
      }
    }
  }
}
