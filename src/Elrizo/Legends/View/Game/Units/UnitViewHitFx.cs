/*
 * Spawns a copy of the hitFX prefab on the target of every post-damage event. Each copy is
 * parented under the target's graphic and placed at fxOffset, whichever unit this component is on.
 */
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class UnitViewHitFx : MonoBehaviour
    {
        public Transform hitFX;
        public Vector3 fxOffset;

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
            var targetUnitView = theEvent.target.unitView;

            Transform newFx = Transform.Instantiate(hitFX);
            // Parenting to GraphicUnit makes the effect follow the target's flip and movement.
            newFx.parent = targetUnitView.GraphicUnit;
            newFx.localPosition = fxOffset;
        }
    }
}
