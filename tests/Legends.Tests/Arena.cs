using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Arena;
using Xunit;

namespace Legends.Tests
{
    [Collection("Engine resources")]
    public class Arena
    {
        private static string Skill(string id)
        {
            return $@"""{id}"" {{ ""AbilityBehavior"" ""UNIT_TARGET"" ""AbilityTeamFilter"" ""TEAM_ENEMY"" ""AbilityCastRange"" ""1"" ""AbilityCooldown"" ""0"" ""AbilityAPCost"" ""1"" ""AnimationID"" ""NOANIMATION"" }}";
        }

        // A hero line of three levels; every level up offers two skills.
        private static string Hero(string uniqueId)
        {
            return $@"
    ""{uniqueId}1"" {{ ""InheritsFrom"" ""hero"" ""UniqueId"" ""{uniqueId}"" ""nextLevelArchetype"" ""{uniqueId}2"" ""stats"" {{ ""level"" ""1"" }}
        ""skillProgression"" {{ ""2"" {{ ""1"" ""smite"" ""2"" ""guard"" }} ""3"" {{ ""1"" ""charge"" ""2"" ""rally"" }} }} }}
    ""{uniqueId}2"" {{ ""InheritsFrom"" ""{uniqueId}1"" ""nextLevelArchetype"" ""{uniqueId}3"" ""stats"" {{ ""level"" ""2"" }} }}
    ""{uniqueId}3"" {{ ""InheritsFrom"" ""{uniqueId}2"" ""stats"" {{ ""level"" ""3"" }} }}";
        }

        private static readonly string[] legends = {"paladin", "ranger", "witch"};
        private static readonly string[] companions = {"squire", "archer", "monk", "thief"};

        private static readonly Dictionary<string, string> files = new Dictionary<string, string>
        {
            {"Balance/AbilitiesScript/abilities.txt", "\"Abilities\" { " + string.Join(" ", new[] {"strike", "jab", "smite", "guard", "charge", "rally"}.Select(Skill)) + " }"},
            {"Balance/UnitsDefinitions/heroes.txt", @"""Units"" {
    ""hero"" { ""defaultSkill"" ""strike"" ""skills"" { ""1"" ""jab"" } ""stats"" { ""health_max"" ""10"" } }"
                + string.Concat(legends.Concat(companions).Select(Hero)) + " }"},
            {"Balance/HeroRoster/HeroRoster.txt", "{ \"legends\": [" + string.Join(",", legends.Select(id => $"{{ \"id\": \"{id}\" }}"))
                + "], \"companions\": [" + string.Join(",", companions.Select(id => $"{{ \"id\": \"{id}\" }}")) + "] }"},
            // Each combat asks for one level 3 legend and two companions of levels 2 and 1.
            {"ArenaDefinitions.txt", "{ \"infos\": [" + string.Join(",", new[] {"Combats:bridge", "Combats:swamp", "Combats:keep", "Dev:sandbox"}.Select(entry =>
            {
                var parts = entry.Split(':');
                return $@"{{ ""combatId"": ""{parts[1]}"", ""category"": ""{parts[0]}"", ""partyVariants"": [ {{ ""variantId"": ""1"", ""party"": [
                    {{ ""level"": 3, ""legend"": true }}, {{ ""level"": 2, ""legend"": false }}, {{ ""level"": 1, ""legend"": false }} ] }} ] }}";
            })) + "] }"},
            // Impact 0 is never drawn; at most one pick per impact; haste and slow rule each other out (a pick
            // excludes only the ids it lists, so both list the other).
            {"Balance/Arena/ArenaDiversifiers.txt", @"{
    // the arena's rule changers
    ""diversifiers"": [
        { ""id"": ""haste"", ""impact"": 1,  ""blocks"": [""slow""] },
        { ""id"": ""vigor"", ""impact"": 1,  ""blocks"": [] },
        { ""id"": ""slow"",  ""impact"": -1, ""blocks"": [""haste""] },
        { ""id"": ""frail"", ""impact"": -1, ""blocks"": [] },
        { ""id"": ""fog"",   ""impact"": 2,  ""blocks"": [] },
        { ""id"": ""calm"",  ""impact"": 0,  ""blocks"": [] }
    ] }"},
        };

        // As the quick-play screen loads an arena for a seed (UIArenaQuickPlay.LoadData).
        private static string LoadQuickPlay(IArenaManager arena, int seed)
        {
            arena.SetSeed(seed);
            arena.SetupArena(false);
            Assert.Equal(seed, arena.GetSeed());
            var party = arena.GetParty().Select(hero => hero.archetype + "(" + string.Join(",", hero.skillVariants) + ")");
            return arena.Combat + " " + string.Join(" ", party) + " " + string.Join(",", arena.ActiveDiversifiers);
        }

        [Fact]
        public void QuickPlayArenaFollowsItsSeed()
        {
            Metagame.Run(files, metagame =>
            {
                var arena = metagame.ArenaManager;
                var first = LoadQuickPlay(arena, 20261214);

                Assert.Contains(arena.Combat, new[] {"bridge", "swamp", "keep"});
                var party = arena.GetParty();
                Assert.Contains(party[0].archetype, legends);
                Assert.All(party.Skip(1), hero => Assert.Contains(hero.archetype, companions));
                Assert.NotEqual(party[1].archetype, party[2].archetype);
                // Levels 3, 2 and 1: a skill choice for each level above the first.
                Assert.Equal(new[] {2, 1, 0}, party.Select(hero => hero.skillVariants.Count));
                Assert.Contains(party[0].skillVariants[0], new[] {"smite", "guard"});
                Assert.Contains(party[0].skillVariants[1], new[] {"charge", "rally"});

                // The heroes are built and levelled with the chosen skills.
                var heroes = arena.GetHeroes();
                Assert.Equal(new[] {party[0].archetype + "3", party[1].archetype + "2", party[2].archetype + "1"},
                    heroes.Select(hero => hero.heroDefinition.archetype));
                Assert.Equal(new[] {"jab"}.Concat(party[0].skillVariants), heroes[0].heroDefinition.skills);
                Assert.True(arena.IsInArena);
                Assert.True(metagame.Player.AdventureManager.IsPlayingArena);

                arena.ClearArena();
                Assert.False(arena.IsInArena);
                Assert.Equal(first, LoadQuickPlay(arena, 20261214));
                Assert.NotEqual(first, LoadQuickPlay(arena, 7));
            });
        }

        [Fact]
        public void DiversifiersAreDrawnByTheirImpactAndBlocks()
        {
            Metagame.Run(files, metagame =>
            {
                var arena = metagame.ArenaManager;
                for (var i = 1; i <= 30; i++)
                {
                    LoadQuickPlay(arena, i * 7919);
                    var drawn = arena.ActiveDiversifiersConfigs;
                    Assert.Equal(arena.ActiveDiversifiers.Count, drawn.Count);
                    Assert.InRange(drawn.Count, 1, 3);
                    Assert.DoesNotContain(drawn, diversifier => diversifier.impact == 0);
                    Assert.Equal(drawn.Count, drawn.Select(diversifier => diversifier.impact).Distinct().Count());
                    Assert.False(arena.IsDiversifierActive("haste") && arena.IsDiversifierActive("slow"));
                    arena.ClearArena();
                }
            });
        }
        // Job D on the same hero lines: the hero screen's promote (UIHeroManage.OnPromoteSkillSelected)
        // levels a hero of the run up with the chosen skill, and the save keeps it.
        [Fact]
        public void PromotedHeroSpendsStarsTakesTheChosenSkillAndIsSaved()
        {
            Metagame.Run(files, metagame =>
            {
                var hero = metagame.HeroManager.AddHero("paladin1");
                hero.DoDamage(4);
                Assert.Equal(6f, hero.stats.GetStatValue("health"));
                var guild = metagame.GuildManager;
                guild.Stars = 2;
                Assert.Equal(1, guild.StarsNeededToLevelUpHero(hero));

                guild.LevelUpHero(hero, "guard");
                metagame.SaveGameManager.Save();
                Assert.Equal(1, guild.Stars);
                Assert.Equal("paladin2", hero.heroDefinition.archetype);
                Assert.Equal(new[] {"jab", "guard"}, hero.heroDefinition.skills);
                Assert.Equal(10f, hero.stats.GetStatValue("health"));
                Assert.Equal(2, guild.StarsNeededToLevelUpHero(hero));

                // The next start of the game loads the promoted hero from the slot.
                MetagameManager.instance = null;
                var saved = MetagameManager.instance.HeroManager.GetAllHeroes().Single();
                Assert.Equal("paladin2", saved.heroDefinition.archetype);
                Assert.Equal(new[] {"jab", "guard"}, saved.heroDefinition.skills);
                Assert.Equal(1, MetagameManager.instance.GuildManager.Stars);
            });
        }
    }
}
