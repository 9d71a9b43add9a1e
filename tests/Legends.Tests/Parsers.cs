using System;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using KVLib;
using Path = System.IO.Path;
using Xunit;

namespace Legends.Tests
{
    // The unit and localization singletons read their texts from Resources; they share the engine's resources root.
    [Collection("Engine resources")]
    public class Parsers
    {
        // As AbilitiesDefinitions.Load does: every child of the root block is an ability keyed by id.
        private static Ability ParseAbility(string body)
        {
            var root = KVParser.KV1.ParseAll("\"Abilities\" { \"strike\" { " + body + " } }")[0];
            return new AbilityParser().ParseAbility(root.Children.Single());
        }

        private const string strikeFields = @"
            ""AbilityBehavior""   ""UNIT_TARGET | MELEE""
            ""AbilityTeamFilter"" ""TEAM_ENEMY""
            ""AbilityCastRange""  ""2+1""
            ""AbilityCooldown""   ""2""
            ""AbilityAPCost""     ""1""
            ""AnimationID""       ""attack""
            ""AbilitySpecial"" { ""damage"" ""10"" }";

        private static string StrikeWithAction(string action)
        {
            return strikeFields + @"
            ""OnAbilityStart""
            {
                """ + action + @"""
                {
                    ""Context"" ""currentContext()""
                    ""Key""     ""#struck""
                    ""Value""   ""%damage * 2""
                }
            }";
        }

        [Fact]
        public void AbilityIsReadIntoItsExpressionsAndActions()
        {
            var ability = ParseAbility(StrikeWithAction("SetToContext"));

            Assert.Equal("strike", ability.abilityId);
            Assert.Equal(AbilityBehavior.UNIT_TARGET | AbilityBehavior.MELEE, ability.AbilityBehavior);
            Assert.Equal(TeamFilter.TEAM_ENEMY, ability.AbilityTeamFilter);
            var configuration = ability.GetConfigurationContext();
            Assert.Equal(3f, ability.AbilityCastRange.GetFloat(configuration));
            Assert.Equal(2f, ability.AbilityCooldown.GetFloat(configuration));
            Assert.Equal(1f, ability.AbilityAPCost.GetFloat(configuration));
            Assert.Equal(10f, configuration.GetFloat("damage"));
            Assert.Equal(1f, configuration.GetFloat("isMelee"));

            Assert.Equal(new[] { AbilityEvents.ON_ABILITY_START }, ability.eventExecutions.Keys);
            var execution = new AbilityContext(configuration);
            Assert.Equal(0, ability.OnEvent(AbilityEvents.ON_ABILITY_START, execution));
            Assert.Equal(20f, execution.GetFloat("struck"));
        }

        [Fact]
        public void MalformedAbilityIsLeftOut()
        {
            Assert.Null(ParseAbility(StrikeWithAction("SetToContxt")));
            Assert.Null(ParseAbility(strikeFields.Replace("\"2+1\"", "\"reach(2)\"")));
            Assert.Null(ParseAbility(strikeFields.Replace("\"TEAM_ENEMY\"", "\"TEAM_FOE\"")));
            Assert.Null(ParseAbility(strikeFields + " \"OnAbilityStrat\" { }"));
            Assert.Null(ParseAbility(strikeFields.Replace("\"AnimationID\"", "\"Animation\"")));
        }

        // Writes the text file under a fresh resources root, runs the loader and puts the root back.
        private static T WithResources<T>(string file, string text, Func<T> load)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousData = UnityEngine.Engine.PersistentDataPath;
            var root = Path.Combine(Path.GetTempPath(), "legends-parsers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
            File.WriteAllText(Path.Combine(root, file), text);
            UnityEngine.Engine.ResourcesRoot = root;
            // The settings that the localization manager reads stay in the temp folder too.
            UnityEngine.Engine.PersistentDataPath = Path.Combine(root, "data");
            try
            {
                return load();
            }
            finally
            {
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                UnityEngine.Engine.PersistentDataPath = previousData;
                Directory.Delete(root, true);
            }
        }

        private static UnityDefinitionsParser LoadUnits(string text)
        {
            return WithResources("Balance/UnitsDefinitions/units.txt", text, () =>
            {
                UnityDefinitionsParser.instance = null;
                try
                {
                    return UnityDefinitionsParser.instance;
                }
                finally
                {
                    UnityDefinitionsParser.instance = null;
                }
            });
        }

        [Fact]
        public void UnitInheritsItsParentsDefinition()
        {
            var units = LoadUnits(@"
""Units""
{
    ""veteran""  { ""InheritsFrom"" ""captain""  ""stats"" { ""hp"" ""12"" } }
    ""soldier""
    {
        ""Name""          ""Soldier""
        ""stats""         { ""hp"" ""10""  ""atk"" ""3"" }
        ""skills""        { ""1"" ""slash"" }
        ""cinematicTags"" ""melee""
    }
    ""captain""
    {
        ""InheritsFrom""  ""soldier""
        ""Name""          ""Captain""
        ""stats""         { ""atk"" ""5"" }
        ""cinematicTags"" ""melee | leader""
    }
}");

            var captain = units.GetDefinition("captain");
            Assert.Null(captain.inheritsFrom);
            Assert.Equal("Captain", captain.name);
            Assert.Equal(10f, captain.stats["hp"]);
            Assert.Equal(5f, captain.stats["atk"]);
            Assert.Equal(new[] { "slash" }, captain.skills);
            Assert.Equal(new[] { "melee", "leader" }, captain.cinematicTags);

            var veteran = units.GetDefinition("veteran");
            Assert.Equal("veteran", veteran.id);
            Assert.Equal("Captain", veteran.name);
            Assert.Equal(12f, veteran.stats["hp"]);
            Assert.Equal(5f, veteran.stats["atk"]);

            Assert.Equal(3f, units.GetDefinition("soldier").stats["atk"]);
        }

        [Fact]
        public void MalformedUnitDefinitions()
        {
            var duplicate = Assert.Throws<Exception>(() => LoadUnits(@"""Units"" { ""a"" { } ""a"" { } }"));
            Assert.Contains("duplicate key: a", duplicate.Message);
            Assert.Throws<Exception>(() => LoadUnits(@"""Units"" { ""a"" { } } ""More"" { }"));

            // A missing parent is only logged: the unit stays unresolved.
            var units = LoadUnits(@"""Units"" { ""orphan"" { ""InheritsFrom"" ""ghost"" ""stats"" { ""hp"" ""4"" } } }");
            Assert.Equal("ghost", units.GetDefinition("orphan").inheritsFrom);
            Assert.Equal(4f, units.GetDefinition("orphan").stats["hp"]);
        }

        // The manager as the game starts it, reading Localization/en_US from the given text.
        private static void WithLocalization(string text, Action<LocalizationManager> use)
        {
            WithResources("Localization/en_US.txt", text, () =>
            {
                LocalizationManager.instance = null;
                try
                {
                    var manager = LocalizationManager.instance;
                    manager.Load(LocalizationManager.LanguageCode.EN);
                    use(manager);
                    return manager;
                }
                finally
                {
                    LocalizationManager.instance = null;
                }
            });
        }

        [Fact]
        public void LocalizationReadsTextsAndFormatsWithAnArgument()
        {
            var texts = LocalizationManager.ParseKVText(@"
""lang""
{
    ""Tokens""
    {
        ""GREETING"" ""Hello {0}!""
        ""TIP_1""    ""Rest""
    }
    ""GREETING"" ""Hi {0}!""
}");
            Assert.Equal(2, texts.Count);
            Assert.Equal("Hi {0}!", texts["GREETING"]);

            WithLocalization("\"lang\" { \"Tokens\" { \"GREETING\" \"Hello {0}!\" } }", manager =>
            {
                Assert.Equal("Hello Bob!", manager.LocalizeString("GREETING", "Bob"));
                Assert.Equal("MISSING", manager.LocalizeString("MISSING"));
            });
        }

        [Fact]
        public void MalformedLocalizationTextThrows()
        {
            Assert.Throws<KeyValueParsingException>(() => LocalizationManager.ParseKVText("\"lang\" { \"GREETING\" \"Hello\" "));
            Assert.Throws<KeyValueParsingException>(() => LocalizationManager.ParseKVText("\"lang\" } \"GREETING\" \"Hello\""));
            Assert.Throws<KeyValueParsingException>(() => WithLocalization("\"lang\" { \"GREETING\" \"Hello\" ", manager => { }));

            WithLocalization("\"lang\" { \"BROKEN\" \"Hello {0\" }", manager =>
                Assert.Throws<SmartFormat.Core.Parsing.ParsingErrors>(() => manager.LocalizeString("BROKEN", "Bob")));
        }
    }
}
