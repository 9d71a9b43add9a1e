    /*
     * Declares guild resources of loot, gems, fame and food, each with add and get and with set
     * for food and loot. It also covers stars, xp, difficulty, a serializable ability context and
     * hero level-ups.
     */
    using System;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Legends.Model.Game.Units.Abilities;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Heroes;

    namespace Elrizo.Legends.Model.Metagame
    {
        /// <summary>
        /// Stores persistent data on the guild.
        /// </summary>
        public interface
        IGuildManager
        {
            void AddLoot(int loot);
            int GetLoot();
            void AddGems(int gems);
            int GetGems();
            void AddFame(int fame);
            int GetFame();

            int GetFood();
            void AddFood(int amount);

            void SetFood(int guildFood);
            void SetLoot(int guildLoot);

            void TurnEnded();

            void AdventureSummaryIncrement(string id, int increment);

            SerializableAbilityContext context { get; }

            int Stars { get; set; }

            int Xp { get; set; }

            int XpPerStar { get; }

            AdventureDifficulty Difficulty { get; set; }

            void GainXP(int extraXP);

            /// <summary>
            /// StarsNeededToLevelUpHero returns the star count for a given hero, and LevelUpHero
            /// takes that hero and the chosen skill as a string.
            /// </summary>
            int StarsNeededToLevelUpHero(Hero hero);
            void LevelUpHero(Hero hero, string skillChoice);
        }
    }
