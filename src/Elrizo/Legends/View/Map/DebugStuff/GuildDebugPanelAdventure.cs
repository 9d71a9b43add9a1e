/*
 * Reuses the guild debug panel but shows cheat recruits through the adventure metagame manager
 * instead of the team management screen.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map.Screens.TeamManage;
namespace Elrizo.Legends.View.Map.DebugStuff
{
  public class GuildDebugPanelAdventure: GuildDebugPanel
  {

    public override void LoadTeamManageStore(UITeamManage teamManage, List<Hero> heroes)
    {
     // The teamManage argument is unused here; the heroes replace the adventure's recruits before
     // the recruit screen is shown.
     MonoSingleton<AdventureMetagameManager>.Instance.CheatReplaceRecruits( heroes);

     MonoSingleton<AdventureMetagameManager>.Instance.ShowRecruit();
    }
  }
}
