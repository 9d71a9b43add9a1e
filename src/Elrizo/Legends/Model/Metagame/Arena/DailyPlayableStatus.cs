    /*
     * Declares the daily challenge playable status and the arena manager. The manager sets up
     * arena or daily runs, holds the party, active diversifiers, seed and combat random source,
     * and scores runs and leaderboards. Combat start is reported in two calls, StartedCombat and
     * FinishedStartedCombat, and daily play has its own seed, played flag and time-to-next reads.
     */
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Game.Units;
    using Elrizo.Legends.Model.Game.Units.Abilities;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Model.Metagame.Map;
    using Elrizo.Legends.Model.Metagame.Map.Quests;
    using Elrizo.Legends.Model.Metagame.Cheats;
    using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.View.Utils.Random;
    using UnityEngine;
    using Elrizo.Legends.Services;
    using Elrizo.Legends.Services.Platform;
    using Elrizo.Battlechest.Client.View;
    using Elrizo.Legends.Model.Metagame.Achievements;
    using Elrizo.ExoSkeleton;

    namespace Elrizo.Legends.Model.Metagame.Arena
    {
        public enum DailyPlayableStatus
        {
            /// <summary>
            /// PLAYABLE is 0, so a zero-initialized status reads as playable.
            /// </summary>
            PLAYABLE,
            NEED_OS_UPGRADE,
            UPDATE_APP,
            PENDING,
            LOGIN_GAMECENTER,
        };

        public interface
            IArenaManager
        {
            bool IsInArena { get; }
            void ClearArena();
            string Combat { get; set; }
            MapQuestStatus QuestStatus { get; }

            List<string> ActiveDiversifiers { get; set; }

            ArenaDiversifiersConfig ArenaDiversifiersConfig { get; }

            List<ArenaDiversifier> ActiveDiversifiersConfigs { get; }

            RandomProvider CombatRandom { get; }

            Services.Platform.LeaderboardInfo LeaderboardInfo { get; }
            Services.Platform.DailyConfigInfo DailyConfigInfo {get;}

            DailyPlayableStatus DailyPlayableStatus { get; }

            void AdventureSummaryIncrement(string id, int increment);
            void SetupArenaDaily();
            void SetupArena(bool isDaily = false);

            void SetupArena(ArenaDefinitionInfo info);

            void SetParty(List<SaveGameOverrideNew.HeroOverrideInfo> heroes);

            List<SaveGameOverrideNew.HeroOverrideInfo> GetParty();
            List<UnitDefinition> GetPartyUnits();

            MapQuestDefinition ArenaQuestDefinition();

            bool IsDiversifierActive(string diversifierId);

            List<Heroes.Hero> GetHeroes();

            AdventureSummaryTotal CalculateScore();

            void StartedCombat();

            /// <summary>
            /// The seed is nullable, so callers can pass null as well as a fixed int; GetSeed and
            /// GetDailySeed read seeds back as plain int.
            /// </summary>
            void SetSeed(int? theSeed);

            int GetSeed();
            int GetDailySeed();

            void RefreshLeaderboardInfo();
            void SubmitScore(int score);

            bool IsDailyChallenge();
            void FinishedStartedCombat();

            bool WasDailyPlayed();
            void ClearPlayedDaily();

            int TimeToNextDaily();

            /// <summary>
            /// Takes a nullable status, so null is a valid input distinct from every member.
            /// </summary>
            void SetFakeDailyPlayableStatus(DailyPlayableStatus? playableStatus);

            string ArenaUnlockAchievement { get; }
            void ShowDailyLeaderboard();

            /// <summary>
            /// Returns a nullable long, so there may be no current score to report.
            /// </summary>
            long? CurrentScore();
            int TimeToNextDailyRaw();
        }
    }
