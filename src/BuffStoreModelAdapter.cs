/*
 * Turns a hero's stat offset into a buff-store action and applies it. The constructor fetches this
 * attribute's upgrade and repair cost tables from the map config once. GetHeroBuffStoreItemValues
 * reads one hero's stat and offset, picks Repair, Upgrade or MaxedOut with its cost, and packs
 * them into a BuffStoreItemBehavior. IsActionAvailable checks that item against guild loot, and
 * ExecuteAction writes the stat override and deducts the cost. Each of these uses the item's
 * heroPosition as an index into HeroManager's hero list.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Store;
using System;
using System.Collections.Generic;

public class BuffStoreModelAdapter
{
    public BuffStoreAsset buffStoreAsset { get; private set; }
    public int HeroCount { get; private set; }
    private int[] actionUpgradeCosts;
    private int[] actionRepairCosts;

    public BuffStoreModelAdapter(BuffStoreAsset asset, int heroCount)
    {
        this.buffStoreAsset = asset;
        this.HeroCount = heroCount;

        // Each config entry is a function that is invoked right away, so the cost tables are fixed
        // for this adapter's lifetime.
        actionUpgradeCosts = MetagameManager.instance.MapManager.Config.GetConfig<Func<int[]>>($"buffStore.upgradecosts.{asset.attribute}")();
        actionRepairCosts = MetagameManager.instance.MapManager.Config.GetConfig<Func<int[]>>($"buffStore.repaircosts.{asset.attribute}")();
    }

    public string Attribute
    {
        get => buffStoreAsset.attribute;
    }

    public BuffStoreItemBehavior? GetHeroItemBehavior(int heroPosition)
    {
        return GetHeroBuffStoreItemValues(buffStoreAsset.attribute, buffStoreAsset.attributeSurrogate, heroPosition);
    }

    public bool IsActionAvailable(BuffStoreItemBehavior itemBehavior)
    {
        // A cost equal to the current loot still counts as affordable; for example, cost 50 with
        // 50 loot passes.
        return itemBehavior.actionType != AttributeActionType.MaxedOut && itemBehavior.actionCost <= MetagameManager.instance.GuildManager.GetLoot();
    }

    public void ExecuteAction(BuffStoreItemBehavior itemBehavior)
    {
        List<Hero> heroes = MetagameManager.instance.HeroManager.GetAllHeroes();

        // Upgrades always apply one step whatever actionValue holds, while repairs use the stored
        // offset, which is negative.
        int actionValue = itemBehavior.actionType == AttributeActionType.Upgrade ? 1 : itemBehavior.actionValue;
        // Picks the same stat whose offset decided the action in GetHeroBuffStoreItemValues, so
        // the override lands where the offset was measured.
        string statId = string.IsNullOrEmpty(buffStoreAsset.attributeSurrogate) ? buffStoreAsset.attribute : buffStoreAsset.attributeSurrogate;

        // heroPosition must be a valid index into the hero list, or this throws.
        heroes[itemBehavior.heroPosition].ApplyStatOverride(statId, UnityEngine.Mathf.Abs(actionValue));
        MetagameManager.instance.GuildManager.AddLoot(-itemBehavior.actionCost);
    }

    public BuffStoreItemBehavior? GetHeroBuffStoreItemValues(string statId, string surrogateBase, int heroPosition)
    {
        List<Hero> heroes = MetagameManager.instance.HeroManager.GetAllHeroes();

        // With no surrogate, the offset and width are read from the stat itself.
        if (string.IsNullOrEmpty(surrogateBase))
        {
            surrogateBase = statId;
        }

        // currValue is the full rounded stat, while surrogateValue is only the rounded offset that
        // drives the action choice.
        int value = UnityEngine.Mathf.RoundToInt(heroes[heroPosition].stats.GetStatValue(statId));
        int surrogateValue = UnityEngine.Mathf.RoundToInt(heroes[heroPosition].GetStatOffset(surrogateBase));
        float max_modification = heroes[heroPosition].stats.GetStatValue("map_stats_max_modification");

        string def_width_stat_id = $"stat_def_width__{surrogateBase}";
        float def_width = heroes[heroPosition].stats.GetStatValue(def_width_stat_id, max_modification);

        AttributeActionType actionType;
        int actionCost = -1;
        // Worked case with def_width 3: an offset of -2 gives Repair at actionRepairCosts[1], 0
        // gives Upgrade at actionUpgradeCosts[0], and 3 gives MaxedOut.
        if (surrogateValue < 0)
        {
            actionType = AttributeActionType.Repair;
            // The repair table needs at least as many entries as the largest negative offset, or
            // this index is out of range.
            actionCost = actionRepairCosts[System.Math.Abs(surrogateValue) - 1];
        }
        else if (surrogateValue < def_width)
        {
            actionType = AttributeActionType.Upgrade;
            // The upgrade table needs an entry for every offset below def_width.
            actionCost = actionUpgradeCosts[surrogateValue];
            surrogateValue++; // after action, we will have to subtract one.
        }
        else
        {
            // Maxed out keeps actionCost at -1, which IsActionAvailable always treats as
            // unavailable.
            actionType = AttributeActionType.MaxedOut;
        }

        return new BuffStoreItemBehavior(statId, value, actionType, surrogateValue, actionCost, heroPosition);
    }

    public struct BuffStoreItemBehavior
    {
        public string statId;
        public int currValue;
        public AttributeActionType actionType;
        public int actionValue;
        public int actionCost;
        public int heroPosition;

        public BuffStoreItemBehavior(string statId, int currValue, AttributeActionType actionType, int actionValue, int actionCost, int heroPosition)
        {
            this.statId = statId;
            this.currValue = currValue;
            this.actionType = actionType;
            this.actionValue = actionValue;
            this.actionCost = actionCost;
            this.heroPosition = heroPosition;
        }
    }
}
