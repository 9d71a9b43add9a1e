/*
 * Tests for the key-value text readers of abilities, unit definitions and localization.
 * ParseAbility wraps a body in the Abilities root block, and StrikeWithAction adds a single
 * OnAbilityStart action to a shared set of fields. WithResources writes one text file into a
 * temporary resources root and swaps the engine's paths to it, restoring them afterwards.
 * LoadUnits and WithLocalization clear their singleton before reading it, so it is rebuilt from
 * that temporary file, and clear it again so later tests rebuild it from the shipped data.
 */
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
            // ParseAll returns the top-level blocks, and [0] is the Abilities block. Single() on
            // the next line requires exactly one child, which is "strike".
            var root = KVParser.KV1.ParseAll("\"Abilities\" { \"strike\" { " + body + " } }")[0];
            return new AbilityParser().ParseAbility(root.Children.Single());
        }

        /// <summary>
        /// The cast range is written as an expression, "2+1", which is evaluated to 3. The
        /// AbilitySpecial block defines damage = 10, which actions can refer to as %damage.
        /// </summary>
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
            // The action's name is spliced in, so a test can pass a misspelt one. The Value
            // expression %damage * 2 is 10 * 2 = 20 and is stored under the key #struck, which is
            // read back as "struck".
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
            // No field in the text sets isMelee, yet the configuration holds it as 1.
            Assert.Equal(1f, configuration.GetFloat("isMelee"));

            Assert.Equal(new[] { AbilityEvents.ON_ABILITY_START }, ability.eventExecutions.Keys);
            // The execution context is built on the configuration context, so %damage resolves to
            // 10 while the action runs.
            var execution = new AbilityContext(configuration);
            Assert.Equal(0, ability.OnEvent(AbilityEvents.ON_ABILITY_START, execution));
            Assert.Equal(20f, execution.GetFloat("struck"));

            // A point's length is one of the script's functions.
            var measure = ParseAbility(StrikeWithAction("SetToContext").Replace("%damage * 2", "pointMagnitude(newPoint(3, 4, 0))"));
            var measured = new AbilityContext(measure.GetConfigurationContext());
            measure.OnEvent(AbilityEvents.ON_ABILITY_START, measured);
            Assert.Equal(5f, measured.GetFloat("struck"));
        }

        [Fact]
        public void MalformedAbilityIsLeftOut()
        {
            // Each case breaks one thing: a misspelt action name, a range expression that cannot
            // be read, an unknown team, a misspelt event, or AnimationID renamed. In every case
            // the parser returns null instead of throwing.
            Assert.Null(ParseAbility(StrikeWithAction("SetToContxt")));
            Assert.Null(ParseAbility(strikeFields.Replace("\"2+1\"", "\"reach(2)\"")));
            Assert.Null(ParseAbility(strikeFields.Replace("\"TEAM_ENEMY\"", "\"TEAM_FOE\"")));
            Assert.Null(ParseAbility(strikeFields + " \"OnAbilityStrat\" { }"));
            Assert.Null(ParseAbility(strikeFields.Replace("\"AnimationID\"", "\"Animation\"")));
        }

        // Writes a test's own text file under a fresh resources root, runs the loader and puts the root back.
        private static T WithResources<T>(string file, string text, Func<T> load)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousData = UnityEngine.Engine.PersistentDataPath;
            // A GUID-named folder gives each call an empty root, so no files from another run are
            // read.
            var root = Path.Combine(Path.GetTempPath(), "legends-parsers-" + Guid.NewGuid().ToString("N"));
            // The file name holds subfolders such as Balance/UnitsDefinitions, so the directory
            // must be created before the write.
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
                // Both paths are restored and the folder is deleted even if the loader throws, so
                // later tests read the shipped resources again.
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                UnityEngine.Engine.PersistentDataPath = previousData;
                Directory.Delete(root, true);
            }
        }

        private static UnityDefinitionsParser LoadUnits(string text)
        {
            return WithResources("Balance/UnitsDefinitions/units.txt", text, () =>
            {
                // Clearing the instance makes the next read build a new parser from the temporary
                // root.
                UnityDefinitionsParser.instance = null;
                try
                {
                    return UnityDefinitionsParser.instance;
                }
                finally
                {
                    // Clearing it again here keeps the parser built on temporary data away from
                    // other tests.
                    UnityDefinitionsParser.instance = null;
                }
            });
        }

        // The shipped heroes: gerald2 inherits from gerald1, which is read after it, and that from hero_base
        // and unit_base.
        [Fact]
        public void UnitInheritsItsParentsDefinition()
        {
            Metagame.Run(metagame =>
            {
                var gerald = UnityDefinitionsParser.instance.GetDefinition("gerald2");
                // Once inheritance is resolved, inheritsFrom is null. The name and other values
                // come from the parent chain, while health_max is 30 and level is 2 from gerald2's
                // own entries, against gerald1's 20 and 1.
                Assert.Null(gerald.inheritsFrom);
                Assert.Equal("Gerald", gerald.name);
                Assert.Equal(30f, gerald.stats["health_max"]);
                Assert.Equal(2f, gerald.stats["level"]);
                Assert.Equal(3f, gerald.stats["walkSpeed"]);
                Assert.Equal(new[] { "Legend" }, gerald.cinematicTags);
                Assert.Equal("strike", gerald.defaultSkill);

                Assert.Equal(20f, UnityDefinitionsParser.instance.GetDefinition("gerald1").stats["health_max"]);
                Assert.Equal(1f, UnityDefinitionsParser.instance.GetDefinition("gerald1").stats["level"]);
            });
        }

        // The unit files of their own below and the ability and localization texts above and below check
        // the parsers' rules and error paths, which the shipped data doesn't hold.
        [Fact]
        public void MalformedUnitDefinitions()
        {
            // A unit key that appears twice throws, and the message names the key. A second
            // top-level block also throws.
            var duplicate = Assert.Throws<Exception>(() => LoadUnits(@"""Units"" { ""a"" { } ""a"" { } }"));
            Assert.Contains("duplicate key: a", duplicate.Message);
            Assert.Throws<Exception>(() => LoadUnits(@"""Units"" { ""a"" { } } ""More"" { }"));

            // A missing parent is only logged: the unit stays unresolved.
            var units = LoadUnits(@"""Units"" { ""orphan"" { ""InheritsFrom"" ""ghost"" ""stats"" { ""hp"" ""4"" } } }");
            // The parent is not found, so inheritsFrom keeps "ghost", but the unit's own stats are
            // still read.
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
                    // Loading EN reads Localization/en_US from the temporary root.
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
            // Tokens entries and top-level entries end up in one dictionary. The top-level
            // GREETING is the one that is kept, which leaves two keys.
            Assert.Equal(2, texts.Count);
            Assert.Equal("Hi {0}!", texts["GREETING"]);

            WithLocalization("\"lang\" { \"Tokens\" { \"GREETING\" \"Hello {0}!\" } }", manager =>
            {
                Assert.Equal("Hello Bob!", manager.LocalizeString("GREETING", "Bob"));
                // A key with no text comes back as the key itself.
                Assert.Equal("MISSING", manager.LocalizeString("MISSING"));
            });
        }

        [Fact]
        public void MalformedLocalizationTextThrows()
        {
            // An unclosed block and a stray closing brace each throw KeyValueParsingException. The
            // third case throws the same exception through the manager's Load.
            Assert.Throws<KeyValueParsingException>(() => LocalizationManager.ParseKVText("\"lang\" { \"GREETING\" \"Hello\" "));
            Assert.Throws<KeyValueParsingException>(() => LocalizationManager.ParseKVText("\"lang\" } \"GREETING\" \"Hello\""));
            Assert.Throws<KeyValueParsingException>(() => WithLocalization("\"lang\" { \"GREETING\" \"Hello\" ", manager => { }));

            // The text loads even though "{0" is unclosed. The error only appears when the string
            // is formatted with an argument.
            WithLocalization("\"lang\" { \"BROKEN\" \"Hello {0\" }", manager =>
                Assert.Throws<SmartFormat.Core.Parsing.ParsingErrors>(() => manager.LocalizeString("BROKEN", "Bob")));
        }
    }
}
