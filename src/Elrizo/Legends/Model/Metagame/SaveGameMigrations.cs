/*
 * Expands the wasteland_multiple_legends achievement state into one state per legend, each
 * completed when that legend's counter is above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Achievements;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    public class SaveGameMigrations
    {
        public static void MigrateParsedFromMinus991(SaveGame savegame)
        {
            var wastelandMultipleLegends = savegame.achievementData.states.FirstOrDefault(state => state.id == "wasteland_multiple_legends");

            if (wastelandMultipleLegends != null)
            {
                // Index i of currents pairs with name i here, so currents must hold at most five
                // entries. For example, currents {3, 0} adds wasteland_completed_with_gerald as
                // Completed with {1} and wasteland_completed_with_asra as Unlocked with {0}.
                var legends = new List<string> {"Gerald", "Asra", "DemonOloch", "Bruxa", "Regson"};

                for (var i = 0; i < wastelandMultipleLegends.currents.Length; i++)
                {
                    var legend = legends[i].ToLower();
                    var isCompleted = wastelandMultipleLegends.currents[i] > 0;

                    // The original combined state is left in place, and every new state is marked
                    // seen.
                    savegame.achievementData.states.Add(new AchievementState
                    {
                        id = $"wasteland_completed_with_{legend}",
                        currents = new[] {isCompleted ? 1 : 0},
                        seen = true,
                        status = isCompleted
                            ? AchievementStateStatus.Completed
                            : AchievementStateStatus.Unlocked
                    });
                }
            }
        }
    }
}
