    /*
     * Declares the hero roster: unlocking and locking by hero id, per-hero xp, levels and ranks,
     * and skill variant lock checks in the run, the metagame or by level. It also tracks seen
     * flags for new unlocks and rank-ups, and the party list.
     */
    using System.Collections.Generic;
    using Elrizo.Legends.View.Metagame.Screens.Logic;

    namespace Elrizo.Legends.Model.Metagame
    {
        public interface
        IHeroRosterManager
        {
            bool IsUnlocked(string id);
            void Unlock(string id);

            int GetXP(string id);
            void GainXP(string id, int xp);

            List<string> HeroIds();

            bool IsSkillVariantLockedInRun(string heroId, int skillIndex, int skillVariant);
            bool IsSkillVariantLockedInMetagame(string heroId, int skillIndex, int skillVariant);
            /// <summary>
            /// Unlike the two checks above, this one takes a level instead of a hero id, so it can
            /// be asked without a hero.
            /// </summary>
            bool IsSkillVariantLockedInLevel(int level, int skillIndex, int skillVariant);

            string GetSkillUnlockedAtLevel(string heroId, int level);

            int GetHeroLevel(string heroId);
            /// <summary>
            /// Takes an xp amount and a max level rather than a hero id.
            /// </summary>
            int GetLevelForXP(int currentXP, int maxLevel);
            int GetHeroMaxLevel(string heroId);

            int GetHeroLastRankSeen(string heroId);
            void SetHeroLastRankSeen(string heroId, int lastRankSeen);

            bool GetSeenHeroUnlocked(string heroId);
            void SetSeenHeroUnlocked(string heroId);

            void Lock(string heroId);

            List<string> Party { get; }

            HeroRosterConfig HeroRosterConfig { get; }

            bool HasNewUnlock();
            bool HasNewRankUp();

            List<string> GetUnlockedUnseenHeroes();
            int GetUnlockedHeroesCount();

            void LevelToRank(string id, int rank);
        }
    }
