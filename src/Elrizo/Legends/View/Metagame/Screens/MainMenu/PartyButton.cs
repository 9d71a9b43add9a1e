/*
 * Lights the party button's alert while the hero roster manager reports a new rank-up.
 */
using Elrizo.Legends.Model.Metagame;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.MainMenu
{
    public class PartyButton : ButtonAlert
    {
        protected override bool NeedsAlert()
        {
            return MetagameManager.instance.Player.HeroRosterManager.HasNewRankUp();
        }
    }
}
