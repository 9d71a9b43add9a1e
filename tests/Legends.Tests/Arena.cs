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
        // The blocks rule in a second variant of the diversifiers: the shipped ones block nothing. Impact 0
        // is never drawn; at most one pick per impact; haste and slow rule each other out (a pick excludes
        // only the ids it lists, so both list the other).
        private static readonly Dictionary<string, string> blockingDiversifiers = new Dictionary<string, string>
        {
            {"Balance/Arena/ArenaDiversifiers.json", @"{
    ""diversifiers"": [
        { ""id"": ""haste"", ""impact"": 1,  ""blocks"": [""slow""], ""mainSkill"": ""strike"" },
        { ""id"": ""vigor"", ""impact"": 1,  ""blocks"": [], ""mainSkill"": ""strike"" },
        { ""id"": ""slow"",  ""impact"": -1, ""blocks"": [""haste""], ""mainSkill"": ""strike"" },
        { ""id"": ""frail"", ""impact"": -1, ""blocks"": [], ""mainSkill"": ""strike"" },
        { ""id"": ""fog"",   ""impact"": 2,  ""blocks"": [], ""mainSkill"": ""strike"" },
        { ""id"": ""calm"",  ""impact"": 0,  ""blocks"": [], ""mainSkill"": ""strike"" }
    ] }"},
        };

        // As the quick-play screen loads an arena for a seed (UIArenaQuickPlay.LoadData).
        private static string LoadQuickPlay(IArenaManager arena, int seed)
        {
            arena.SetSeed(seed);
            arena.SetupArena(false);
            var party = arena.GetParty().Select(hero => hero.archetype + "(" + string.Join(",", hero.skillVariants) + ")");
            return arena.Combat + " " + string.Join(" ", party) + " " + string.Join(",", arena.ActiveDiversifiers);
        }

        [Fact]
        public void QuickPlayArenaFollowsItsSeed()
        {
            Metagame.Run(metagame =>
            {
                var arena = metagame.ArenaManager;
                var first = LoadQuickPlay(arena, 20261214);

                Assert.Equal("goblin_camp", arena.Combat);
                var party = arena.GetParty();
                Assert.Equal("Gerald", party[0].archetype);
                Assert.Equal(new[] {"ArcaneMage", "Ranger"}, party.Skip(1).Select(hero => hero.archetype).OrderBy(id => id));
                // Levels 2, 2 and 1: a skill choice for each level above the first, from the level-2 choices.
                Assert.Equal(new[] {1, 1, 0}, party.Select(hero => hero.skillVariants.Count));
                Assert.Contains(party[0].skillVariants[0], new[] {"lunge", "arrow", "spark"});

                // The heroes are built and levelled with the chosen skills.
                var heroes = arena.GetHeroes();
                Assert.Equal(new[] {"gerald2", party[1].archetype.ToLower() + "2", party[2].archetype.ToLower() + "1"},
                    heroes.Select(hero => hero.heroDefinition.archetype));
                Assert.Equal(new[] {"bash"}.Concat(party[0].skillVariants), heroes[0].heroDefinition.skills);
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
            Metagame.Run(blockingDiversifiers, metagame =>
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
    }
}
