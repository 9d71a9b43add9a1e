using System;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Items;
using Elrizo.Legends.Model.Metagame.Heroes;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    /// <summary>
    /// Holds the guild's currencies, its star and XP progress, and a free-form context of summary
    /// counters, plus their save and load.
    /// </summary>
    public class GuildManager : IGuildManager
    {
        public IHeroManager heroManager;

        private int loot;
        private int fame;
        private int gems;
        private int food;
        private int stars;
        private int xp;

        [System.Serializable]
        public class GuildSave
        {
            public int loot, fame, gems, food, stars, xp;
            public SerializableAbilityContext context;
        }

        public void AddLoot(int deltaLoot)
        {
            // Loot is clamped at 0, and lootAdded is dispatched only for a positive delta, so
            // spending loot never fires the event.
            this.loot = Math.Max(0, this.loot + deltaLoot);
            if (deltaLoot > 0)
            {
                var ctx = new AbilityContext();
                ctx.SetObject("loot", deltaLoot);
                MetagameManager.instance.MapManager.DispatchEventToAllHandlers("lootAdded", ctx);
            }
        }

        public int GetLoot()
        {
            return this.loot;
        }

        public void AddGems(int gems)
        {
            this.gems += gems;
            if (this.gems < 0)
            {
                this.gems = 0;
            }
        }

        public int GetGems()
        {
            return this.gems;
        }

        public void AddFame(int fame)
        {
            this.fame += fame;
            if (this.fame < 0)
            {
                this.fame = 0;
            }
        }

        public int GetFame()
        {
            return this.fame;
        }

        public int GetFood()
        {
            return this.food;
        }


        public void AddFood(int food)
        {
            this.food += food;
            if (this.food < 0)
            {
                this.food = 0;
            }
        }

        /// <summary>
        /// The setters store the value as given, with no clamping at zero.
        /// </summary>
        public void SetFood(int guildFood)
        {
            this.food = guildFood;
        }

        public void SetLoot(int guildLoot)
        {
            this.loot = guildLoot;
        }

        public int Stars
        {
            get { return this.stars; }
            set { this.stars = Math.Max(0, value); }
        }

        public int Xp
        {
            get { return this.xp; }
            // The setter clamps to the range 0 to xpPerStar, while GainXP writes the field
            // directly.
            set { this.xp = Math.Min(xpPerStar, Math.Max(0, value)); }
        }

        /// <summary>
        /// Each full xpPerStar converts into one star and dispatches orbAdded once, and the
        /// remainder carries over. For example, 0 XP plus 2500 at 1000 per star gives 2 stars and
        /// 500 XP.
        /// </summary>
        public void GainXP(int extraXP)
        {
            var ctx = new AbilityContext();
            while (extraXP > 0)
            {
                this.xp += extraXP;
                var xpPerStar = XpPerStar;
                if (this.xp >= xpPerStar)
                {
                    this.stars++;
                    MetagameManager.instance.MapManager.DispatchEventToAllHandlers("orbAdded", ctx);
                    extraXP = this.xp - xpPerStar;
                    this.xp = 0;
                }
                else
                {
                    extraXP = 0;
                }
            }
        }

        private int xpPerStar = 1000;
        public int XpPerStar { get { return xpPerStar; } }

        /// <summary>
        /// The stars needed to level up equal the hero's current level stat, rounded.
        /// </summary>
        public int StarsNeededToLevelUpHero(Hero hero)
        {
            return Mathf.RoundToInt(hero.stats.GetStatValue("level"));
        }

        public void LevelUpHero(Hero hero, string skillChoice)
        {
            int starsNeeded = StarsNeededToLevelUpHero(hero);
            // The star count is not checked before subtracting, so callers must check it or stars
            // can go negative.
            this.stars -= starsNeeded;

            hero.SetLevelUP(skillChoice);
            MetagameManager.instance.MapManager.DispatchEventToAllHandlers("heroLevelUp", new AbilityContext());
        }

        public void TurnEnded()
        {
            heroManager.GetAllHeroes().ForEach(delegate (Hero hero) {
                hero.OnEvent("OnTurnFinished", new AbilityContext());
            });
        }

        private SerializableAbilityContext _context = new SerializableAbilityContext();
        public SerializableAbilityContext context
        {
            get { return _context; }
        }

        public void AdventureSummaryIncrement(string id, int increment)
        {
            var currIntVal = _context.GetInt(id);
            _context.SetInt(id, currIntVal + increment);
        }

        public AdventureDifficulty Difficulty {
            // Any stored value that does not convert falls back to Normal.
            get { return context.GetInt("difficulty", 0).SafeConvert(AdventureDifficulty.Normal); }
            set { context.SetInt("difficulty", (int)value); }
        }

        public GuildSave Save()
        {
            return new GuildSave()
            {
                loot = loot,
                fame = fame,
                gems = gems,
                food = food,
                stars = stars,
                xp = xp,
                context = _context.Clone()
            };
        }

        public void Load(GuildSave save)
        {
            loot = save.loot;
            fame = save.fame;
            gems = save.gems;
            food = save.food;
            stars = save.stars;
            xp = save.xp;
            // The context is cloned so that the guild and the save object never share it; the
            // save's context must not be null.
            _context = save.context.Clone();
        }

        public void Unload()
        {
            loot =
            fame =
            gems =
            food =
            stars =
            xp = 0;
            // After Unload the context is null until the next Load, so context-based calls would
            // fail in between.
            _context = null;
        }
    }
}
