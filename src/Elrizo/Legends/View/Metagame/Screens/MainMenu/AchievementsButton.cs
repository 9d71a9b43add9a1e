/*
 * Lights the achievements button's alert while the achievement manager reports unseen
 * achievements.
 */
using Elrizo.Legends.Model.Metagame;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.MainMenu
{
    public class AchievementsButton : ButtonAlert
    {
        protected override bool NeedsAlert()
        {
            return MetagameManager.instance.Player.AchievementManager.HasUnseen();
        }
    }
}
