/*
 * Turns the Lua tables that scripts return into lists of C# Result objects. The constructor fills
 * a dispatch dictionary keyed by each table's "type" string. ParseResults walks a table's values
 * and concatenates what each parser returns. Result wraps a Lua closure in a LuaResultProvider,
 * which calls the closure with a parameter dictionary and feeds the returned table through
 * ParseResults. Several parsers read a "targets" hero list and, when its length equals the whole
 * roster from HeroManager, wrap the per-hero results in a single PartyResult. The checkInjuries
 * parser also changes hero stats while parsing.
 */
using System.Collections.Generic;
using MoonSharp.Interpreter;

using Elrizo.Legends.Utils;
using System;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;

namespace Elrizo.Legends.Model.Metagame.Results {
    public class ResultLuaHelper {
        /// <summary>
        /// Keys must match the Lua "type" strings exactly. Dictionary.Add throws on a duplicate
        /// key, so each key can appear only once in the constructor.
        /// </summary>
        Dictionary<string, Func<Table, List<Result>> > processors = new Dictionary<string, Func<Table, List<Result>>>();

        public ResultLuaHelper() {
            processors.Add("guild.attribute", ParseGuildAttributeResult);
            processors.Add("unit.attribute", ParseUnitAttributeResult);
            processors.Add("doDamage", ParseDoDamageResult);
            processors.Add("doHeal", ParseDoHealResult);
            processors.Add("addUnit", ParseAddUnitResult);
            processors.Add("applyModifier", ParseApplyModifierResult);
            processors.Add("changeModifier", ParseChangeModifierResult);
            processors.Add("gainXP", ParseUnitGainXPResult);
            processors.Add("giveXP", ParseTeamGainXPResult);
            processors.Add("giveStar", ParseStarGainResult);
            processors.Add("text", ParseTextResult);
            processors.Add("item", ParseItemResult);
            processors.Add("darkness", ParseDarknessResult);
            processors.Add("checkInjuries", ParseCheckInjuriesResult);
        }

        /// <summary>
        /// The closure is not called here. It runs afresh on each Get of the returned provider.
        /// </summary>
        public ResultProvider Result(Closure closure) {
            return new LuaResultProvider(closure,ParseResults);
        }

        /// <summary>
        /// Appends results in the order Table.Values yields the entries, so an empty table gives an
        /// empty list. Text entries recurse back here for their innerResults.
        /// </summary>
        public List<Result> ParseResults(Table resultTable) {
            List<Result> results = new List<Result>();

            foreach (DynValue resultDef in resultTable.Values) {
                List<Result> flow = ParseResult(resultDef);
                results.AddRange(flow);
            }
            return results;
        }

        /// <summary>
        /// Each entry must be a table with a string "type". An unregistered type makes
        /// GetValueOrDefault return null, and invoking that null delegate throws
        /// NullReferenceException.
        /// </summary>
        private List<Result> ParseResult(DynValue resultDef) {
            Table table = resultDef.Table;
            string type = table.Get("type").String;

            string textOverride = table.TableValue( "textOverride", (string)null);
            if (textOverride != null) {
                //if we have a text override then now we need to parse the other results (the cost) and
                //add the text override line

                var textOverrideParams = table.TableValue("textOverrideParams", (Dictionary<string, object>)null);

                // With a text override, the type's own results become the inner results of one
                // TextResult. For example, {type="item", itemId="x", amount=2, textOverride="..."}
                // yields a single TextResult that wraps one ItemResult.
                var costResults = processors.GetValueOrDefault(type, null)(table);

                TextResult result = new TextResult(textOverride, textOverrideParams, costResults);
                List<Result> resultReturn = new List<Result>();
                resultReturn.Add(result);
                return resultReturn;
            } else {
                return processors.GetValueOrDefault(type,null)(table);
            }
            
        }

        private List<Result> ParseGuildAttributeResult(Table table) {
            string kind = table.Get("kind").String;
            float amount = (float) table.Get("amount").Number;

            GuildAttributeResult result = new GuildAttributeResult(kind, amount);
            List<Result> resultReturn = new List<Result>();
            resultReturn.Add(result);
            return resultReturn;
            
        }

        private List<Result> ParseDoDamageResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            // "targets" must convert to a list of Hero. The amount is read for each hero, so every
            // target gets the same value.
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();
            foreach (var hero in heroList) {
                DoDamageResult result = new DoDamageResult((float) table.Get("amount").Number, hero);
                resultReturn.Add(result);
            }

            // The roster check compares counts only, not identities. With a 4-hero roster, 4
            // targets give one PartyResult holding 4 DoDamageResults, while 3 targets give 3
            // separate results. No targets on an empty roster gives a PartyResult with an empty
            // list.
            int allHeroesCount = MetagameManager.instance.HeroManager.GetAllHeroes().Count;

            if (heroList.Count == allHeroesCount) {
                return new List<Result>() {
                    new PartyResult(resultReturn)
                };
            }

            return resultReturn;

        }

        /// <summary>
        /// Same target and party handling as doDamage, producing DoHealResults.
        /// </summary>
        private List<Result> ParseDoHealResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();
            foreach (var hero in heroList) {
                DoHealResult result = new DoHealResult((float) table.Get("amount").Number, hero);
                resultReturn.Add(result);
            }

            int allHeroesCount = MetagameManager.instance.HeroManager.GetAllHeroes().Count;

            if (heroList.Count == allHeroesCount) {
                return new List<Result>() {
                    new PartyResult(resultReturn)
                };
            }

            return resultReturn;

        }

        private List<Result> ParseUnitAttributeResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();

            foreach (var hero in heroList) {
                string attributeKind = table.Get("kind").String;
                // The cast truncates toward zero, so an amount of 2.7 becomes 2.
                int amount = (int) table.Get("amount").Number;

                UnitAttributeResult result = new UnitAttributeResult(attributeKind, amount, hero);
                resultReturn.Add(result);
            }
            
            int allHeroesCount = MetagameManager.instance.HeroManager.GetAllHeroes().Count;

            if (heroList.Count == allHeroesCount) {
                return new List<Result>() {
                    new PartyResult(resultReturn)
                };
            }
            
            return resultReturn;
            
        }

        /// <summary>
        /// An "archetype" key selects a modifier by name. Without one, "category" plus "level"
        /// (default 0) selects it. A modifier the HeroManager cannot find becomes an error
        /// TextResult instead of an exception, so parsing continues. The cast requires HeroManager
        /// to implement IMapModifierProvider.
        /// </summary>
        private List<Result> ParseApplyModifierResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();

            foreach (var hero in heroList) {
                int duration = (int) table.Get("duration").Number;
                string archetype = table.TableValue("archetype", (string)null);

                Result applyModifierResult = null;
    
                if(archetype != null) {

                    if(((IMapModifierProvider) MetagameManager.instance.HeroManager).GetModifier(archetype) == null) {
                        applyModifierResult = new TextResult($"ERROR: Modifier {archetype} does not exist", null, null);
                    } else {
                        applyModifierResult = new ApplyModifierResult(hero, archetype, duration);
                    }

                } else {

                    string category = table.TableValue("category", (string) null);
                    int level = table.TableValue("level", 0);

                    //Check if modifier exists
                    if(((IMapModifierProvider) MetagameManager.instance.HeroManager).GetModifier(category, level) == null) {
                        applyModifierResult = new TextResult($"ERROR: Modifier in category:{category} and level:{level} is not defined", null, null);
                    } else {
                        applyModifierResult = new ApplyModifierResult(hero, category, level, duration);
                    }

                }
                
                resultReturn.Add(applyModifierResult);
            }
            
            int allHeroesCount = MetagameManager.instance.HeroManager.GetAllHeroes().Count;

            if (heroList.Count == allHeroesCount) {
                return new List<Result>() {
                    new PartyResult(resultReturn)
                };
            }
            
            return resultReturn;
        }

        private List<Result> ParseChangeModifierResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();

            foreach (var hero in heroList) {
                int duration = (int) table.Get("duration").Number;
                string category = table.TableValue("category", (string)null);
                // delta defaults to 0 and category to null. Both are passed through without a
                // lookup, unlike applyModifier.
                int delta = table.TableValue("delta", 0);

                ChangeModifierResult result = new ChangeModifierResult(hero, category, delta, duration);
                resultReturn.Add(result);
            }
            
            int allHeroesCount = MetagameManager.instance.HeroManager.GetAllHeroes().Count;

            if (heroList.Count == allHeroesCount) {
                return new List<Result>() {
                    new PartyResult(resultReturn)
                };
            }

            return resultReturn;
        }

        /// <summary>
        /// Ignores targets and yields one AddUnitResult for the "archetype" string.
        /// </summary>
        private List<Result> ParseAddUnitResult(Table table) {
            List<Result> resultReturn = new List<Result>();

            AddUnitResult result = new AddUnitResult(table.Get("archetype").String);
            resultReturn.Add(result);

            return resultReturn;
        }

        private List<Result> ParseUnitGainXPResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            List<Hero> heroList = table.Get("targets").ToObject<List<Hero>>();
            // Produces one combined result, not one per hero: the amount is multiplied by the
            // target count. An amount of 10 with 3 targets gives a single UnitGainXPResult of 30.
            UnitGainXPResult result = new UnitGainXPResult((float) table.Get("amount").Number * heroList.Count);
            resultReturn.Add(result);

            return resultReturn;
        }

        private List<Result> ParseStarGainResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            // A fractional star amount is truncated by the int cast.
            GiveStarResult result = new GiveStarResult((int) table.Get("amount").Number);
            resultReturn.Add(result);

            return resultReturn;
        }

        /// <summary>
        /// Unlike gainXP, uses the amount as given with no target multiplier.
        /// </summary>
        private List<Result> ParseTeamGainXPResult(Table table) {
            List<Result> resultReturn = new List<Result>();
            UnitGainXPResult result = new UnitGainXPResult((float) table.Get("amount").Number);
            resultReturn.Add(result);

            return resultReturn;
        }

        private List<Result> ParseTextResult(Table table) {

            List<Result> resultReturn = new List<Result>();

            string text = table.Get("text").String;
            // innerResults go back through ParseResults, so nested entries may use any registered
            // type, including another text entry.
            var parms = table.Get("params").ToObject<Dictionary<string, object>>();
            var innerResultsTable = table.TableValue("innerResults", (Table) null);
            List<Result> innerResults = null;

            if (innerResultsTable != null) {
                innerResults = ParseResults(innerResultsTable);
            }

            TextResult result = new TextResult(text, parms, innerResults);
            resultReturn.Add(result);

            return resultReturn;
        }

        /// <summary>
        /// Without "itemId", reads "loot" as StoreContent and emits one ItemResult per store entry
        /// with that entry's quantity. With "itemId", the "amount" key is required.
        /// </summary>
        private List<Result> ParseItemResult(Table table) {
            var resultReturn = new List<Result>();
            string itemId = table.TableValue("itemId", (string) null);
            if(itemId ==  null) {
                //We have a loot table, generate results for each item on the table
                StoreContent loot = table.TableValue<StoreContent>("loot");
                foreach(StoreContent.StoreItem storeItem in loot.content) {
                    resultReturn.Add(new ItemResult(storeItem.item.id, storeItem.quantity));
                }
            } else {
                int amount = (int) table.Get("amount").Number;
                ItemResult itemResult = new ItemResult(itemId, amount);
                resultReturn.Add(itemResult);
            }
            
            return resultReturn;
        }
        
        private List<Result> ParseDarknessResult(Table table) {
            // The darkness amount is truncated to an int.
            DarknessModifiedResult result = new DarknessModifiedResult((int)table.Get("amount").Number);
            List<Result> resultReturn = new List<Result>();
            resultReturn.Add(result);

            return resultReturn;
        }

        /// <summary>
        /// Ignores its table and changes hero stats as a side effect of parsing. Each hero with
        /// deaths_in_fights above 0 gets one health_max -1 result, has the counter reset to 0, and
        /// has total_deaths raised by the count. A hero with 2 deaths gets one -1 result and 2
        /// added to total_deaths. A second parse finds the counters at 0 and adds nothing.
        /// </summary>
        private List<Result> ParseCheckInjuriesResult(Table table) {
            List<Result> resultReturn = new List<Result>();

            //Check if any hero has accumulated deaths in combat and apply wounds as needed
            List<Hero> heroList = MetagameManager.instance.HeroManager.GetAllHeroes();
            foreach(Hero hero in heroList) {
                float deathsInCombat = hero.stats.GetStatValue("deaths_in_fights");
                if(deathsInCombat > 0) {
                    resultReturn.Add(new UnitAttributeResult("health_max", -1 , hero));
                    hero.stats.SetStatValue("deaths_in_fights", 0);
                    hero.stats.IncreseStatValue("total_deaths", deathsInCombat);
                }
            }

            return resultReturn;
        }

        /// <summary>
        /// Pairs a Lua closure with the parser, so results are built only when Get is called.
        /// </summary>
        public class LuaResultProvider : ResultProvider {
            Closure closure;
            readonly Func<Table, List<Result>> parseFunc;

            public LuaResultProvider(Closure closure, Func<Table, List<Result>> parseFunc) {
                this.closure = closure;
                this.parseFunc = parseFunc;
            }

            public List<Result> Get(Dictionary<string, object> param) {
                // The parameter dictionary is the closure's only argument, and the closure must
                // return a table. A parse issued from inside that table recurses through the same
                // ParseResults.
                Table resultTable = closure.Call(param).Table;
                return parseFunc(resultTable);
            }
        }
    }
}
