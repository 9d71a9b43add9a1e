/*
 * Base for selection ring views, holding the ring sprite, the unit it targets and whether it can
 * be selected; subclasses override visibility and reset.
 */
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

public abstract class SelectedRingView : MonoBehaviour
{
    public GameObject sprite;
    public UnitViewComponent targetToAttack;
    public UnitTargetType targetType = UnitTargetType.Target;

    [HideInInspector]
    public bool isSelectable = true;

    public virtual void SetVisibility(bool b)
    {
        sprite.SetActive(b);
    }

    public virtual void Reset()
    {
    }

    public virtual void SetAttackable(UnitViewComponent target)
    {
        targetToAttack = target;
    }
}
