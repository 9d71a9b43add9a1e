using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using TMPro;
using Xunit;

namespace Legends.Tests
{
    // The texts and the default sprite asset are process-wide.
    [Collection("Engine resources")]
    public class Localization
    {
        // The arcane mage's spark as the hero room's tooltip builds it: the icon placeholder of its
        // description becomes the sprite of that name in the texts' default sprite asset, beside the
        // skill's own value.
        [Fact]
        public void AbilityTextWithAnEmbeddedIconShowsTheSprite()
        {
            var sprites = TMP_Settings.defaultSpriteAsset.spriteCharacterTable;
            var magic = new TMP_SpriteCharacter { name = "magic" };
            sprites.Add(magic);
            try
            {
                Metagame.Run(metagame =>
                {
                    var hero = metagame.HeroManager.CreateHero("arcanemage1");
                    var spark = AbilitiesDefinitions.instance.abilities["spark"];
                    var pointer = new SkillActivityPointer(spark.abilityId, null, new AbilityInstance(spark, hero.dummyUnit));

                    Assert.Equal("Deals 4 <sprite name=magic> magical damage.", LocalizationHelper.SkillTooltipInfo(pointer).description);
                });
            }
            finally
            {
                sprites.Remove(magic);
            }
        }

        // A label shown in Arabic is aligned to the right; back in a left-to-right language it has the
        // alignment it was made with again, whether that was left or right.
        [Theory]
        [InlineData(HorizontalAlignmentOptions.Left)]
        [InlineData(HorizontalAlignmentOptions.Right)]
        public void LabelGetsItsOwnAlignmentBackAfterArabic(HorizontalAlignmentOptions authored)
        {
            var label = new UnityEngine.GameObject("Label").AddComponent<TextMeshProUGUI>();
            try
            {
                label.horizontalAlignment = authored;
                var localization = label.gameObject.AddComponent<LocalizationComponent>();
                localization.forcedLanguage = LocalizationManager.LanguageCode.AR;
                localization.SetFinalText("Gerald");
                Assert.Equal(HorizontalAlignmentOptions.Right, label.horizontalAlignment);

                localization.forcedLanguage = LocalizationManager.LanguageCode.EN;
                localization.SetFinalText("Gerald");
                Assert.Equal(authored, label.horizontalAlignment);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(label.gameObject);
            }
        }
    }
}
