/*
 * Each Result pairs a localized player-facing line (Desc), an effect (Execute) and a structured
 * record (Description) whose kind string tags the type of effect. Most concrete results capture
 * their parameters at construction and act later through the MetagameManager singleton's guild,
 * hero, inventory and map managers, or directly on a Hero. Desc and Description are recomputed on
 * each read. TextResult and PartyResult hold lists of other results and run them in list order.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Localization;
using JetBrains.Annotations;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Results
{
    /// <summary>
    /// Flat record of a result; depending on kind, value carries a number and stringValue carries
    /// an attribute, item, category, modifier id or text.
    /// </summary>
    [PublicAPI]
    public class ResultDescription
    {
        public string kind;
        public Hero target;
        public int value;
        public string stringValue;

        /// <summary>
        /// Shallow copy: the clone refers to the same Hero.
        /// </summary>
        public ResultDescription Clone()
        {
            return new ResultDescription
            {
                kind = kind,
                target = target,
                value = value,
                stringValue = stringValue
            };
        }

        public override string ToString()
        {
            // Prints "null" when there is no target.
            return $"kind: {kind} - target: {(target != null ? target.Name : "null")} - stringValue: {stringValue} - value: {value}";
        }
    }


    [PublicAPI]
    public abstract class Result
    {
        public abstract string Desc { get; }

        public abstract void Execute();

        public abstract ResultDescription Description { get; }
    }

    [PublicAPI]
    public class GenericResult : Result
    {
        private Func<string> descCallback;
        private Action executeCallback;
        private Func<ResultDescription> fullDescriptionCallback;
        private ResultDescription description;

        public override string Desc => descCallback();

        public override void Execute()
        {
            executeCallback();
        }

        public override ResultDescription Description => fullDescriptionCallback();
    }

    [PublicAPI]
    public class GuildAttributeResult : Result
    {
        private string attribute;
        private float amount;
        private ResultDescription description;

        public GuildAttributeResult(string attribute, float amount)
        {
            this.attribute = attribute;
            this.amount = amount;
        }

        /// <summary>
        /// Any amount that is not positive reads as lost, 0 included, and the shown count is the
        /// absolute value.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString("{0} {1} {2}", amount > 0 ? "Gained" : "Lost", Mathf.Abs(amount), attribute);


        /// <summary>
        /// Only food, fame, loot and gems are handled; any other attribute changes nothing. The
        /// amount is truncated by the int cast, so 2.7 adds 2 while Description records 3.
        /// </summary>
        public override void Execute()
        {
    
            if (attribute.Equals("food"))
            {
                // Increase = amount
                MetagameManager.instance.GuildManager.AddFood((int)amount);
            }
            if (attribute.Equals("fame"))
            {
                // Increase = amount
                MetagameManager.instance.GuildManager.AddFame((int)amount);

            }
            if (attribute.Equals("loot"))
            {
                // Increase = amount
                MetagameManager.instance.GuildManager.AddLoot((int)amount);
            }
            if (attribute.Equals("gems"))
            {
                // Increase = amount
                MetagameManager.instance.GuildManager.AddGems((int)amount);
            }            
        }

        /// <summary>
        /// No target, since the change applies to the guild.
        /// </summary>
        public override ResultDescription Description => new ResultDescription
        {
            kind = "guild.attribute",
            stringValue = attribute,
            target = null,
            value = Mathf.RoundToInt(amount)
        };
    }

    [PublicAPI]
    public class UnitAttributeResult : Result
    {
        private string attribute;
        private int amount;
        private Hero target;

        public UnitAttributeResult(string attribute, int amount, Hero target)
        {
            this.attribute = attribute;
            this.amount = amount;
            this.target = target;
        }
        /// <summary>
        /// The key is chosen from the attribute and the signed amount, while the text shows the
        /// absolute amount.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString(LocalizationHelper.MapStatModificationKey(attribute, amount), target.heroDefinition.name, attribute, Math.Abs(amount));

        public override void Execute()
        {
            target.ApplyStatOverride(attribute, amount);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "unit.attribute",
            stringValue = attribute,
            target = target,
            value = Mathf.RoundToInt(amount)
        };
    }

    [PublicAPI]
    public class DoDamageResult : Result
    {
        private float amount;
        private Hero target;

        public DoDamageResult(float amount, Hero target)
        {
            this.amount = amount;
            this.target = target;
        }

        /// <summary>
        /// Desc and Execute truncate the amount while Description rounds it, so 2.6 shows and deals
        /// 2 but records 3.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString("MAP_RESULTS_DO_DAMAGE", target.heroDefinition.name, (int) amount);

        public override void Execute()
        {
            target.DoDamage((int) amount);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "doDamage",
            target = target,
            value = Mathf.RoundToInt(amount)
        };
    }
    
    [PublicAPI]
    public class DoHealResult : Result
    {
        private float amount;
        private Hero target;

        public DoHealResult(float amount, Hero target)
        {
            this.amount = amount;
            this.target = target;
        }

        public override string Desc => LocalizationManager.instance.LocalizeString("MAP_RESULTS_DO_HEAL",target.heroDefinition.name, amount);

        public override void Execute()
        {
            // The fractional amount is passed through unchanged.
            target.DoHeal(amount);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "doHeal",
            target = target,
            value = Mathf.RoundToInt(amount)
        };
    }

    [PublicAPI]
    public class ApplyModifierResult : Result
    {
        private Hero target;
        private MapHeroModifierDefinition modifierDefinition;
        private int duration;

        /// <summary>
        /// The definition is resolved once, here, through the hero manager. An id in the level
        /// table resolves by its level, and "NONE" or an unknown id gives null. Desc, Execute and
        /// Description all read its id, so they need a definition that resolved.
        /// </summary>
        public ApplyModifierResult(Hero target, string modifierArchetype, int duration)
        {
            this.target = target;
            this.modifierDefinition = ((IMapModifierProvider)MetagameManager.instance.HeroManager).GetModifier(modifierArchetype);
            this.duration = duration;
        }

        /// <summary>
        /// Levels beyond -1..1 are clamped; level 0 or an unknown category gives no definition.
        /// </summary>
        public ApplyModifierResult(Hero target, string category, int level, int duration)
        {
            this.target = target;
            this.modifierDefinition = ((IMapModifierProvider)MetagameManager.instance.HeroManager).GetModifier(category, level);
            this.duration = duration;
        }

        public override string Desc { get
            {
                var buffKey = LocalizationHelper.MapModifierKey(modifierDefinition.id);
                var buffName = LocalizationManager.instance.LocalizeString(buffKey);
                return LocalizationManager.instance.LocalizeString("MAP_RESULTS_APPLY_MODIFIER", target.heroDefinition.name, buffName);
            }
        }

        public override void Execute()
        {
            // Added by id for the stored duration, with null as the third argument.
            target.AddModifier(modifierDefinition.id, duration, null);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "applyModifier",
            target = target,
            stringValue = modifierDefinition.id
        };
    }

    [PublicAPI]
    public class ChangeModifierResult : Result
    {
        private Hero target;
        private string category;
        private int levelDelta;
        private int duration;

        /// <summary>
        /// Holds only the category and a signed level change; the hero works out the resulting
        /// modifier when Execute runs.
        /// </summary>
        public ChangeModifierResult(Hero target, string category, int levelDelta, int duration)
        {
            this.target = target;
            this.category = category;
            this.levelDelta = levelDelta;
            this.duration = duration;
        }

        public override string Desc
        {
            get
            {
                var modKey = LocalizationHelper.MapModifierCategoryKey(category);
                var modName = LocalizationManager.instance.LocalizeString(modKey);
                // Positive deltas read as improved; zero and negative ones read as worsened.
                if (levelDelta > 0)
                    return LocalizationManager.instance.LocalizeString("MAP_RESULTS_CHANGE_MODIFIER_IMPROVED", target.heroDefinition.name, modName);
                return LocalizationManager.instance.LocalizeString("MAP_RESULTS_CHANGE_MODIFIER_WORSENED", target.heroDefinition.name, modName);
            }
        } 

        public override void Execute()
        {
            target.IncreaseModifier(category, levelDelta, duration);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "changeModifier",
            target = target,
            stringValue = category,
            value = levelDelta
        };
    }
    
    [PublicAPI]
    public class AddUnitResult : Result
    {
        private string archetype;

        public AddUnitResult(string archetype)
        {
            this.archetype = archetype;
        }

        /// <summary>
        /// The raw archetype id is shown, not a localized name.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString("A hero ({0}) joined the guild", archetype);

        /// <summary>
        /// The hero is added to the manager first, then shown in the hero bar, and only then does
        /// the party token refresh its heroes.
        /// </summary>
        public override void Execute()
        {
            var newHero = (MetagameManager.instance.HeroManager.AddHero(archetype));
            MonoSingleton<NewMapManagerComponent>.Instance.heroBar.AddHero(newHero);
            MonoSingleton<NewMapManagerComponent>.Instance.partyToken.UpdateHeroes();
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "addUnit",
            target = null,
            stringValue = archetype,
        };
    }

    [PublicAPI]
    public class UnitGainXPResult : Result
    {
        private float amount;

        public UnitGainXPResult(float amount)
        {
            this.amount = amount;
        }

        /// <summary>
        /// The text carries no amount.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString("MAP_RESULTS_GAINED_XP");

        public override void Execute()
        {
            // Rounded to whole XP, so 2.4 gives 2.
            MetagameManager.instance.GuildManager.GainXP(Mathf.RoundToInt(amount));
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "giveXP",
            target = null,
            value = Mathf.RoundToInt(amount),
        };
    }

    [PublicAPI]
    public class GiveStarResult : Result
    {
        private int amount;

        public GiveStarResult(int amount)
        {
            this.amount = amount;
        }

        public override string Desc => LocalizationManager.instance.LocalizeString("MAP_RESULTS_GAINED_STAR", amount);

        public override void Execute()
        {
            // Stars are paid as guild XP, XpPerStar for each star, so two stars give twice
            // XpPerStar.
            MetagameManager.instance.GuildManager.GainXP(MetagameManager.instance.GuildManager.XpPerStar * amount);
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "giveStar",
            target = null,
            value = Mathf.RoundToInt(amount),
        };
    }
    
    [PublicAPI]
    public class TextResult : Result
    {
        private string text;
        private Dictionary<string, object> parameters;
        private List<Result> innerResults;

        public TextResult(string text, Dictionary<string, object> parameters, List<Result> innerResults)
        {
            this.text = text;
            this.parameters = parameters;
            this.innerResults = innerResults;
        }

        /// <summary>
        /// The text is a localization key filled in from the parameters dictionary.
        /// </summary>
        public override string Desc => LocalizationManager.instance.LocalizeString(text, parameters);

        /// <summary>
        /// Inner results run in list order, and a null list runs nothing; Desc does not mention
        /// them.
        /// </summary>
        public override void Execute()
        {
            if (innerResults != null)
            {
                foreach (var innerResult in innerResults)
                {
                    innerResult.Execute();
                }
            }
        }

        /// <summary>
        /// Only the localized text is recorded; the inner results get no description here.
        /// </summary>
        public override ResultDescription Description => new ResultDescription
        {
            kind = "text",
            stringValue = Desc
        };
    }

    [PublicAPI]
    public class ItemResult : Result
    {
        private string itemId;
        private int quantity;

        public ItemResult(string itemId, int quantity)
        {
            this.itemId = itemId;
            this.quantity = quantity;
        }

        /// <summary>
        /// Zero falls through to the lost key with a count of 0.
        /// </summary>
        public override string Desc
        {
            get
            {
                if (quantity > 0)
                    return LocalizationManager.instance.LocalizeString("MAP_RESULTS_PARTY_GAINED_ITEM", quantity, itemId);
                return LocalizationManager.instance.LocalizeString("MAP_RESULTS_PARTY_LOST_ITEM", -quantity, itemId);
            }
        }

        /// <summary>
        /// Items move one call at a time: 3 makes three AddItem calls, -3 makes three
        /// ConsumeInventoryItem calls, and 0 makes none.
        /// </summary>
        public override void Execute()
        {

            if (quantity > 0)
            {
                for (int i = 0; i< quantity; i++)
                    MetagameManager.instance.InventoryManager.AddItem(itemId);
            }
            else
            {
                for(int i = 0; i < -quantity; i++)
                    MetagameManager.instance.InventoryManager.ConsumeInventoryItem(itemId);
            }
        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "item",
            stringValue = itemId,
            value = Mathf.RoundToInt(quantity)
        };
    }

    [PublicAPI]
    public class DarknessModifiedResult : Result
    {
        private int darkness;

        public DarknessModifiedResult(int darkness)
        {
            this.darkness = darkness;
        }

        public override string Desc
        {
            get
            {
                // Positive values read as increased; zero and below read as lowered, shown as a
                // non-negative number.
                if (darkness > 0)
                    return LocalizationManager.instance.LocalizeString("MAP_RESULTS_MAP_DARKNESS_INCREASED", darkness);
                return LocalizationManager.instance.LocalizeString("MAP_RESULTS_MAP_DARKNESS_LOWERED", -darkness);
            }
        }

        public override void Execute()
        {

            // The signed change goes to the map manager unchanged.
            MetagameManager.instance.MapManager.ChangeDarkness(darkness);

        }

        public override ResultDescription Description => new ResultDescription
        {
            kind = "darkness",
            value = Mathf.RoundToInt(darkness)
        };
    }

    /// <summary>
    /// Runs all its results but describes the party by the first one alone, so the list must not be
    /// empty.
    /// </summary>
    [PublicAPI]
    public class PartyResult : Result
    {
        private readonly List<Result> results;
        private string desc;
        private ResultDescription description;

        public PartyResult(List<Result> results)
        {
            this.results = results;
        }

        public override string Desc => $"PARTYRESULT - {results[0].Desc}";

        public override void Execute()
        {
            foreach (var result in results)
            {
                result.Execute();
            }
        }

        public override ResultDescription Description
        {
            get
            {
                // The first result's record has its target cleared so that it reads as a
                // party-wide effect. The results above that build a new record on each read are
                // left unchanged by this.
                var res = results[0].Description;
                res.target = null;
                return res;
            }
        }
    }
}
