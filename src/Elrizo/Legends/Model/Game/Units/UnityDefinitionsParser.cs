/*
 * Loads unit definitions from key-value text, resolves inheritance between them, and serves
 * lookups by id. ParseText turns one root block into a dictionary keyed by each child's key,
 * filling fields from named sub-keys and applying two load-time adjustments. SolveInheritance then
 * rewrites each definition that names a parent into a copy of that parent overlaid with the
 * child's own values, repeating passes until nothing is left waiting. A lazily created singleton
 * holds the dictionaries, and its constructor runs LoadData. ReplaceTextAssetWithModFile lets a
 * file under the mod folder stand in for a matching built-in text asset, or seeds that file from
 * the game's own text.
 */
namespace Elrizo.Legends.Model.Game.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Elrizo.Legends;
    using Elrizo.Legends.Model.Common.Parsers;
    using Elrizo.Legends.Utils;
    using UnityEngine;

    public partial class UnityDefinitionsParser
    {
        /// <summary>
        /// Keyed by definition id, which GetDefinition and SolveInheritance both assume;
        /// SolveInheritance replaces values in place.
        /// </summary>
        private IDictionary<string, UnitDefinition> definitions;
        private IDictionary<string, UnitDefinition> definitionsByUnique;

        private static UnityDefinitionsParser instanceInternal;

        /// <summary>
        /// Created on first read, which runs the constructor and so LoadData; the setter can swap
        /// in another instance, and setting null makes the next read build a fresh one.
        /// </summary>
        public static UnityDefinitionsParser instance { get => 
                instanceInternal == null ? (instanceInternal = new UnityDefinitionsParser()) : instanceInternal; 
            set => instanceInternal = value;
        }

        /// <summary>
        /// Id of the entry GetDefinition falls back to when the requested id is absent.
        /// </summary>
        private string defaultDefinitionId = "MissingUnitDefinition";

        ParseDebugContext parseDebugContext = new ParseDebugContext();

        /// <summary>
        /// Private, so instances come only through the instance property.
        /// </summary>
        private UnityDefinitionsParser()
        {
            this.LoadData();
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see entries replaced by
        /// SolveInheritance.
        /// </summary>
        public IDictionary<string, UnitDefinition> Definitions { get { return definitions; } }

        public IDictionary<string, UnitDefinition> DefinitionsByUnique { get { return definitionsByUnique; } }

        public UnitDefinition GetDefinition(string id)
        {
            // Two lookups: the requested id, then the fallback entry; if neither exists the result
            // is null. Example: GetDefinition("Unknown") yields the "MissingUnitDefinition" entry
            // when that key is present.
            return this.definitions.GetValueOrDefault(id, null) ?? this.definitions.GetValueOrDefault(defaultDefinitionId, null);
        }

        /// <summary>
        /// Resolves the inheritance for the current <see cref="UnitDefinition"/> dictionary.
        /// </summary>
        public void SolveInheritance()
        {
            // Caps the passes so a cycle, such as A inheriting from B and B from A where each
            // waits on the other, ends with an error log instead of looping forever.
            const int maximumIterations = 50;

            bool inheritanceUpdated = true;
            int iteration = 0;
            while (inheritanceUpdated)
            {
                iteration++;

                // Past the cap, logs the id of each definition still carrying inheritsFrom and
                // stops, leaving those entries unmerged.
                if (iteration > maximumIterations)
                {
                    string[] unresolvedUnits = this.definitions.Values.Where(ud => ud.inheritsFrom != null).Select(ud => ud.id).ToArray();
                    Debug.LogError($"Problem Solving Unit Def Inheritance\n{String.Join("\n", unresolvedUnits)}");
                    return;
                }

                // Reset each pass; only a child waiting on a parent that itself still has a parent
                // sets it again, so a missing parent alone does not keep the loop running.
                inheritanceUpdated = false;

                // copy a new list of keys because we are modifying this data structure
                List<string> keys = new List<string>(this.definitions.Keys);

                // Because definitions[key] is replaced during the pass, a child visited later in
                // the same pass can already see its parent resolved; a chain C from B from A
                // finishes in one or two passes depending on key order.
                foreach (string key in keys)
                {
                    var unitDefinition = this.definitions[key];

                    // check for references to inherit from
                    if (unitDefinition.inheritsFrom != null)
                    {
                        UnitDefinition otherUnitDefinition;
                        // look up the other definition
                        if (this.definitions.TryGetValue(unitDefinition.inheritsFrom, out otherUnitDefinition))
                        {
                            // we're waiting for that one to inherit first
                            if (otherUnitDefinition.inheritsFrom != null)
                            {
                                // The parent is not resolved yet, so this child is left untouched
                                // for a later pass.
                                inheritanceUpdated = true;
                            }
                            else
                            {
                                // get a copy of the other and change the key and id to this one
                                var newBaseBlock = otherUnitDefinition.Clone();
                                // Clearing inheritsFrom marks the merged result as resolved, so
                                // its own children can merge from it on this or a later pass.
                                newBaseBlock.inheritsFrom = null;
                                // The merged copy keeps the child's id; the parent's id is never
                                // carried over.
                                newBaseBlock.id = unitDefinition.id;
                                // Scalar fields follow one rule: a non-null child value overrides
                                // the parent's, and null keeps the parent's.
                                if (unitDefinition.uniqueId != null) newBaseBlock.uniqueId = unitDefinition.uniqueId;
                                if (unitDefinition.name != null) newBaseBlock.name = unitDefinition.name;
                                if (unitDefinition.kind != null) newBaseBlock.kind = unitDefinition.kind;
                                if (unitDefinition.unitClass != null) newBaseBlock.unitClass = unitDefinition.unitClass;
                                if (unitDefinition.icon != null) newBaseBlock.icon = unitDefinition.icon;
                                if (unitDefinition.background != null) newBaseBlock.background = unitDefinition.background;
                                if (unitDefinition.attackType != null) newBaseBlock.attackType = unitDefinition.attackType;
                                if (unitDefinition.metaExo != null) newBaseBlock.metaExo = unitDefinition.metaExo;

                                // Stats merge per key: child keys overwrite, parent-only keys
                                // remain. Example: parent {hp:10, atk:3} with child {hp:12} gives
                                // {hp:12, atk:3}.
                                if (unitDefinition.stats != null)
                                {
                                    foreach (var stat in unitDefinition.stats)
                                    {
                                        newBaseBlock.stats[stat.Key] = stat.Value;
                                    }
                                }

                                // Skills, defaultSkill and skillProgression are replaced whole
                                // rather than merged.
                                if (unitDefinition.skills != null) newBaseBlock.skills = unitDefinition.skills;
                                if (unitDefinition.defaultSkill != null) newBaseBlock.defaultSkill = unitDefinition.defaultSkill;
                                if (unitDefinition.skillProgression != null) newBaseBlock.skillProgression = unitDefinition.skillProgression;
                                // States add the child's value to the parent's, with a missing
                                // parent key counting as 0, then clamp to 0..1. Example: parent 1
                                // plus child -1 gives 0; parent 1 plus child 1 gives 2, clamped to
                                // 1; absent plus -1 gives 0.
                                if (unitDefinition.states != null)
                                {
                                    foreach (var state in unitDefinition.states)
                                    {
                                        var v = newBaseBlock.states.GetValueOrDefault(state.Key, 0);
                                        v = Math.Min(Math.Max(0, v + state.Value), 1);
                                        newBaseBlock.states[state.Key] = v;
                                    }
                                }

                                // Child tags are appended after the parent's in child order,
                                // skipping ones already present; both lists must be non-null,
                                // which ParseText ensures.
                                if (unitDefinition.cinematicTags != null && newBaseBlock.cinematicTags != null)
                                {
                                    foreach (var tag in unitDefinition.cinematicTags)
                                    {
                                        if (!newBaseBlock.cinematicTags.Contains(tag))
                                        {
                                            newBaseBlock.cinematicTags.Add(tag);
                                        }
                                    }
                                }

                                // The skill pool merges the same way, so the parent's entries keep
                                // their places ahead of the child's additions.
                                if (unitDefinition.skillPool != null && newBaseBlock.skillPool != null)
                                {
                                    foreach (var skill in unitDefinition.skillPool)
                                    {
                                        if (!newBaseBlock.skillPool.Contains(skill))
                                        {
                                            newBaseBlock.skillPool.Add(skill);
                                        }
                                    }
                                }

                                // Clips merge per key like stats, and assetId is overridden only
                                // when the child sets one; ParseText always creates a soundConfig,
                                // so a child without a soundConfig block enters here with nothing
                                // to add.
                                if (unitDefinition.soundConfig != null)
                                {
                                    foreach (var sfx in unitDefinition.soundConfig.soundClips)
                                    {
                                        newBaseBlock.soundConfig.soundClips[sfx.Key] = sfx.Value;
                                    }
                                    if (unitDefinition.soundConfig.assetId != null)
                                        newBaseBlock.soundConfig.assetId = unitDefinition.soundConfig.assetId;
                                }

                                // Configs merge per key, with child values winning.
                                if (unitDefinition.configs != null)
                                {
                                    foreach (var config in unitDefinition.configs)
                                    {
                                        newBaseBlock.configs[config.Key] = config.Value;
                                    }
                                }

                                if (unitDefinition.unitOnMap != null)
                                {
                                    newBaseBlock.unitOnMap = unitDefinition.unitOnMap;
                                }
                                if(unitDefinition.portraitBackgroundColor != null)
                                {
                                    newBaseBlock.portraitBackgroundColor = unitDefinition.portraitBackgroundColor;
                                }

                                // Unlike the fields above this is copied unconditionally, so a
                                // child without nextLevelArchetype clears the parent's value.
                                newBaseBlock.nextLevelArchetype = unitDefinition.nextLevelArchetype;

                                // store the new definition to replace the old
                                definitions[key] = newBaseBlock;
                            }
                        }
                        else
                        {
                            // The definition keeps its inheritsFrom and inheritanceUpdated is not
                            // set, so it stays unresolved; this error repeats on each pass while
                            // other definitions keep the loop going, and its own children wait
                            // until the pass cap.
                            Debug.LogErrorFormat("UNITDEFINITION: Could not solve inheritancechain in {0} because the parent {1} does not exist", unitDefinition.name, unitDefinition.inheritsFrom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds and returns a new dictionary without touching the stored definitions; throws on a
        /// wrong root count, duplicate ids, or fields that fail to convert.
        /// </summary>
        public IDictionary<string, UnitDefinition> ParseText(string text)
        {
            var keyValues = KVLib.KVParser.KV1.ParseAll(text);

            // The text must parse to exactly one top-level block; its children are the unit
            // definitions.
            if (keyValues.Length != 1)
            {
                throw new System.Exception("Wrong content of UnitsDefinitions");
            }

            KVLib.KeyValue keyValue = keyValues[0];

            var parsedDefinitions = new Dictionary<string, UnitDefinition>();

            foreach (KVLib.KeyValue child in keyValue.Children)
            {
                // Enter and Exit calls on parseDebugContext bracket the key being read, naming the
                // current path for diagnostics.
                parseDebugContext.Enter(child.Key);

                // A repeated id aborts the whole parse, so no partial dictionary is returned.
                if (parsedDefinitions.ContainsKey(child.Key))
                {
                    throw new System.Exception("Found duplicate key: " + child.Key);
                }

                UnitDefinition unitDefinition = new UnitDefinition();
                // The id always equals the block's key; SolveInheritance carries it into merged
                // results.
                unitDefinition.id = child.Key;

                parseDebugContext.Enter("InheritsFrom");
                // Absent keys leave the field null, which SolveInheritance reads as "take the
                // parent's value".
                KVLib.KeyValue keyValue_inheritsFrom = child["InheritsFrom"];
                if (keyValue_inheritsFrom != null)
                {
                    unitDefinition.inheritsFrom = keyValue_inheritsFrom.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("UniqueId");
                KVLib.KeyValue keyValue_guid = child["UniqueId"];
                if (keyValue_guid != null)
                {
                    unitDefinition.uniqueId = keyValue_guid.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("Name");
                KVLib.KeyValue keyValue_name = child["Name"];
                if (keyValue_name != null)
                {
                    unitDefinition.name = keyValue_name.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("UnitClass");
                KVLib.KeyValue keyValue_class = child["UnitClass"];
                if (keyValue_class != null)
                {
                    unitDefinition.unitClass = keyValue_class.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("Icon");
                KVLib.KeyValue keyValue_icon = child["Icon"];
                if (keyValue_icon != null)
                {
                    unitDefinition.icon = keyValue_icon.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("Background");
                KVLib.KeyValue keyValue_background = child["Background"];
                if (keyValue_background != null)
                {
                    unitDefinition.background = keyValue_background.GetString();
                }
                parseDebugContext.Exit();
                parseDebugContext.Enter("AttackType");
                KVLib.KeyValue keyValue_attacktype = child["AttackType"];
                if (keyValue_attacktype != null)
                {
                    unitDefinition.attackType = keyValue_attacktype.GetString();
                }
                parseDebugContext.Exit();
                parseDebugContext.Enter("MetaExo");
                KVLib.KeyValue keyValue_metaexo = child["MetaExo"];
                if (keyValue_metaexo != null)
                {
                    unitDefinition.metaExo = keyValue_metaexo.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("Model");
                KVLib.KeyValue keyValue_model = child["Model"];
                if (keyValue_model != null)
                {
                    // The Model key fills the kind field.
                    unitDefinition.kind = keyValue_model.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("stats");

                // Always non-null, possibly empty; Add throws if a stat name repeats within one
                // block.
                Dictionary<string, float> statDict = new Dictionary<string, float>();
                KVLib.KeyValue keyValue_stats = child["stats"];
                if (keyValue_stats != null)
                {
                    foreach (KVLib.KeyValue stat in keyValue_stats.Children)
                    {
                        parseDebugContext.Enter(stat.Key);
                        statDict.Add(stat.Key, stat.GetFloat());
                        parseDebugContext.Exit();
                    }
                }
                unitDefinition.stats = statDict;
                parseDebugContext.Exit();

                parseDebugContext.Enter("skills");

                // Unlike stats, skills stays null when the block is absent, so an inheriting child
                // keeps its parent's skills.
                KVLib.KeyValue keyValue_skills = child["skills"];
                if (keyValue_skills != null)
                {
                    List<string> skillArray = new List<string>();
                    foreach (KVLib.KeyValue skill in keyValue_skills.Children)
                    {
                        parseDebugContext.Enter(skill.Key);
                        skillArray.Add(skill.GetString());
                        parseDebugContext.Exit();
                    }
                    unitDefinition.skills = skillArray;
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("skillPool");

                // An absent pool becomes an empty list rather than null, which the pool merge and
                // the migration step below rely on.
                KVLib.KeyValue keyValue_skillpool = child["skillPool"];
                if (keyValue_skillpool != null)
                {
                    List<string> skillArray = new List<string>();
                    foreach (KVLib.KeyValue skill in keyValue_skillpool.Children)
                    {
                        parseDebugContext.Enter(skill.Key);
                        skillArray.Add(skill.GetString());
                        parseDebugContext.Exit();
                    }

                    unitDefinition.skillPool = skillArray;
                }
                else
                {
                    unitDefinition.skillPool = new List<string>();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("states");

                // Always non-null; Add throws on a repeated state name, and each value goes
                // through GetInt.
                Dictionary<string, int> stateDict = new Dictionary<string, int>();
                KVLib.KeyValue keyValue_states = child["states"];
                if (keyValue_states != null)
                {
                    foreach (KVLib.KeyValue state in keyValue_states.Children)
                    {
                        parseDebugContext.Enter(state.Key);
                        stateDict.Add(state.Key, state.GetInt());
                        parseDebugContext.Exit();
                    }
                }
                unitDefinition.states = stateDict;
                parseDebugContext.Exit();

                parseDebugContext.Enter("defaultSkill");

                KVLib.KeyValue keyValue_dskill = child["defaultSkill"];
                if (keyValue_dskill != null)
                {
                    unitDefinition.defaultSkill = keyValue_dskill.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("nextLevelArchetype");

                // Left null when absent, which during inheritance clears any parent value.
                KVLib.KeyValue keyValue_nla = child["nextLevelArchetype"];
                if (keyValue_nla != null)
                {
                    unitDefinition.nextLevelArchetype = keyValue_nla.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("cinematicTags");

                KVLib.KeyValue keyValue_tags = child["cinematicTags"];
                if (keyValue_tags != null)
                {
                    // Pipe-separated and trimmed: "a | b|c" gives ["a","b","c"]; an empty value
                    // yields one empty tag.
                    unitDefinition.cinematicTags = keyValue_tags
                        .GetString()
                        .Split(new[] { '|' })
                        .Select(x => x.Trim())
                        .ToList();
                }
                else
                {
                    unitDefinition.cinematicTags = new List<string>();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("soundConfig");

                var keyValue_soundConfig = child["soundConfig"];
                // Always created with an empty clip dictionary, even when the block has no
                // soundConfig.
                unitDefinition.soundConfig = new SoundConfig
                {
                    soundClips = new Dictionary<string, string>()
                };
                if (keyValue_soundConfig != null)
                {
                    var assetIdKV = keyValue_soundConfig["assetId"];
                    if (assetIdKV != null)
                        unitDefinition.soundConfig.assetId = assetIdKV.GetString();

                    var soundsKV = keyValue_soundConfig["sounds"];
                    // Clip values are stored raw through Value, and a repeated clip name
                    // overwrites instead of throwing.
                    if (soundsKV != null)
                    foreach (var keyVal in soundsKV.Children)
                    {
                        parseDebugContext.Enter(keyVal.Key);
                        unitDefinition.soundConfig.soundClips[keyVal.Key] = keyVal.Value;
                        parseDebugContext.Exit();
                    }
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("configs");

                var keyValue_configs = child["configs"];
                Dictionary<string, string> configs = new Dictionary<string, string>();
                if (keyValue_configs != null)
                {
                    foreach (var config in keyValue_configs.Children)
                    {
                        parseDebugContext.Enter(config.Key);
                        // Add throws on a repeated config name, unlike the sound clips above.
                        configs.Add(config.Key, config.Value);
                        parseDebugContext.Exit();
                    }
                }
                unitDefinition.configs = configs;
                parseDebugContext.Exit();


                parseDebugContext.Enter("unitOnMap");

                // Read from the "UnitOnMap" key.
                var keyValue_unitOnMap = child["UnitOnMap"];
                if (keyValue_unitOnMap != null)
                {
                    unitDefinition.unitOnMap = keyValue_unitOnMap.GetString();
                }
                parseDebugContext.Exit();



                parseDebugContext.Enter("PortraitBackgroundColor");

                var keyValue_backgroundColor = child["PortraitBackgroundColor"];
                if (keyValue_backgroundColor != null)
                {
                    unitDefinition.portraitBackgroundColor = keyValue_backgroundColor.GetString();
                }
                parseDebugContext.Exit();

                parseDebugContext.Enter("skillProgression");

                // Each child key must parse as an integer, since Int32.Parse throws otherwise, and
                // maps to the skill ids listed under it; keys "2" and "02" both parse to 2, so the
                // second Add throws.
                var keyValue_skillProgression = child["skillProgression"];
                if (keyValue_skillProgression != null)
                {
                    Dictionary<int, List<string>> progression = new Dictionary<int, List<string>>();
                    foreach (var skillUnlocks in keyValue_skillProgression.Children)
                    {
                        parseDebugContext.Enter(skillUnlocks.Key);
                        int turn = Int32.Parse(skillUnlocks.Key);
                        List<string> skillId = new List<string>();

                        foreach (var id in skillUnlocks.Children)
                        {
                            parseDebugContext.Enter(id.Key);
                            skillId.Add(id.GetString());
                            parseDebugContext.Exit();
                        }

                        progression.Add(turn, skillId);
                        parseDebugContext.Exit();
                    }

                    unitDefinition.skillProgression = progression;
                }
                
                parseDebugContext.Exit();


                parseDebugContext.Enter("SKILLVARIANT-HACK");

                // A pool with no progression is converted: the first pool entry is appended to
                // skills, the second and third go under keys 2 and 3, and later entries are not
                // placed. Example: pool [s1,s2,s3,s4] gives progression {2:[s2], 3:[s3]}. Since
                // this runs before SolveInheritance, a migrated child replaces its parent's
                // progression.
                if (unitDefinition.skillProgression == null && !unitDefinition.skillPool.IsEmpty())
                {
                    unitDefinition.skillProgression = new Dictionary<int, List<string>>();

                    if (unitDefinition.skills == null) unitDefinition.skills = new List<string>();
                    unitDefinition.skills.Add(unitDefinition.skillPool[0]);
                    if (unitDefinition.skillPool.Count > 1) unitDefinition.skillProgression.Add(2, new List<string> { unitDefinition.skillPool[1] });
                    if (unitDefinition.skillPool.Count > 2) unitDefinition.skillProgression.Add(3, new List<string> { unitDefinition.skillPool[2] });

                    Debug.LogWarning($"UNITDEFINITION: Migrating to skillProgression unit: {unitDefinition.id}");
                }

                // Any value whose last character is 4, such as "Knight4" or "Knight14", is cleared
                // with a warning.
                if (unitDefinition.nextLevelArchetype != null && unitDefinition.nextLevelArchetype.EndsWith("4"))
                {
                    unitDefinition.nextLevelArchetype = null;
                    Debug.LogWarning($"UNITDEFINITION: Disabling lvl4 unit: {unitDefinition.id}");
                }

                parseDebugContext.Exit();

                // Plain assignment is enough here because duplicate ids were already rejected
                // above.
                parsedDefinitions[child.Key] = unitDefinition;
            }

            return parsedDefinitions;
        }

        /// <summary>
        /// Swaps the first asset whose text contains searchString for the file at
        /// modFolder/modFileName under the mod folder, or, when that file is absent or too short,
        /// writes that asset's text to the path so it can be edited.
        /// </summary>
        private void ReplaceTextAssetWithModFile(List<TextAsset> assetsList, string searchString, string modFolder, string modFileName)
        {
            string fullFilePath = System.IO.Path.Combine(ModManager.GetModFolderPath(), modFolder, modFileName);
            if (System.IO.File.Exists(fullFilePath))
            {
                var modTxtAsset = new TextAsset(System.IO.File.ReadAllText(fullFilePath));
                // Files of 10 characters or fewer count as unusable and fall through to the
                // seeding step, which overwrites them on disk with the game text.
                if (modTxtAsset.text.Length > 10)
                {
                    for (int i = 0; i < assetsList.Count; ++i)
                    {
                        if (assetsList[i].text.Contains(searchString))
                        {
                            assetsList[i] = modTxtAsset;
                            return;
                        }
                    }
                    // A usable mod file that matches no asset changes nothing and is not
                    // rewritten.
                    return;
                }
            }

            //Use the game textasset, and create a text file in the mod folder.  This way users can easily replace it with a custom version.
            foreach (var txtAsset in assetsList)
            {
                // Only the first matching asset is written out; if none matches, no file or
                // directory is created.
                if (txtAsset.text.Contains(searchString))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullFilePath));
                    System.IO.File.WriteAllText(fullFilePath, txtAsset.text);
                    return;
                }
            }
        }
    }
}
