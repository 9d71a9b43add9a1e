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
    }
}
