/*
 * Builds per-difficulty achievement ids by appending the lower-cased difficulty name; for example,
 * "x" with Hard gives "x_hard".
 */
using Elrizo.Legends.Model.Metagame.Adventures;

namespace Elrizo.Legends.Model.Metagame.Achievements {
    public class AchievementHelper {
        public const string MIGRATION_EASY_MODE_ACHIEVEMENT = "migration_easy_mode";

        public static string MapGeneralToDifficultyAdventure(string achievement, AdventureDifficulty difficulty) {
            return achievement + "_" + difficulty.ToString().ToLowerInvariant();
        }
    }
}
