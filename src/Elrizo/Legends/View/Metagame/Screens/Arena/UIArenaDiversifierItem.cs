/*
 * Shows one arena diversifier as a clickable icon with a tooltip. SetDiversifier loads the icon
 * and grays it out when inactive. It stores the diversifier and callback that Clicked later uses,
 * and builds the tooltip text from the diversifier's main skill, attached to a placeholder unit.
 * It can also play a staggered scale-in. The tooltip is created on first use and reused by later
 * calls.
 */
using System;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;
using UNIT = Elrizo.Legends.Model.Game.Units;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaDiversifierItem : MonoBehaviour
    {
        public Image icon;
        public Image frame;
        public TooltipContentAndVisibilityController tooltip;

        public Material grayscaleMaterial;


        private Action<ArenaDiversifier> clickAction;
        private ArenaDiversifier diversifier;





        /// <summary>
        /// Creates a tooltip only when none is assigned, so repeated SetDiversifier calls reuse the
        /// same one. The parent layout is rebuilt right away so it takes the added tooltip into
        /// account this frame. This needs the item to have a parent with a RectTransform.
        /// </summary>
        public void CreateAndSetupTooltip()
        {
            if (tooltip != null) return;
            var tooltipController = TooltipManager.Instance.CreateAndSetupTooltip(transform, "right");
            tooltip = tooltipController;
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }

        public void SetDiversifier(ArenaDiversifier diversifier, bool isActive, Action<ArenaDiversifier> clickAction,
            int position = 0, bool withAnim = false)
        {
            icon.sprite = DataHelper.LoadDiversifierIcon(diversifier.id);

            // A null material falls back to the default UI material, so only inactive diversifiers
            // get the grayscale look.
            icon.material = isActive ? null : grayscaleMaterial;

            this.clickAction = clickAction;
            this.diversifier = diversifier;

            // setup tooltip
            var dummyUnitDefinition = UNIT.UnityDefinitionsParser.instance.GetDefinition("DummyUnit");
            // The ability instance needs an owning unit. A throwaway unit at the origin built from
            // the "DummyUnit" definition fills that role, so the skill can be described without a
            // real hero.
            var dummyUnit = new UNIT.Unit(Vector3.zero, false, "", UNIT.UnitClass.Generic, UNIT.UnitGroup.GoodSide,
                dummyUnitDefinition);
            Ability skillAbility = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(diversifier.mainSkill);

            var abilityInstance = new AbilityInstance(skillAbility, dummyUnit);
            var skillActivityPointer =
                new UNIT.SkillActivityPointer(skillAbility.abilityId, null, abilityInstance);

            var tooltipData = LocalizationHelper.ArenaDiversifierTooltip(diversifier, skillActivityPointer);

            string title = tooltipData.name;
            string description = tooltipData.description;


            // The tooltip must exist before its content is set. The call does nothing if a tooltip
            // is already present.
            CreateAndSetupTooltip();
            tooltip.SetupTooltipContent(title, description);

            if (withAnim)
            {
                // The item starts at 85% of its scale and tweens back over 0.15 s. The delay grows
                // with position, so item 3 starts after 0.21 s and a row of items pops in one
                // after another.
                var newScale = transform.localScale;
                transform.localScale = transform.localScale * 0.85f;
                transform.DOScale(newScale, 0.15f).SetDelay(0.07f * position).SetEase(Ease.OutBack);
            }
        }

        public void Clicked()
        {
            // Does nothing if no callback was given, including before SetDiversifier has run.
            clickAction?.Invoke(diversifier);
        }
    }
}
