/*
 * Keeps itself across scene loads and supplies hand-set data to the victory screen.
 * GetProgressInfos returns the info entries whose id does not start with "-", Show displays them
 * in the scene's HeroProgressWindow, and Execute registers WIN or LOSE as the last fight result.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using UnityEngine;

public class VictoryWindowEditHelper : MonoBehaviour
{
    public List<HeroProgressWindow.HeroProgressInfo> info;
    public bool OverrideProgress;
    public bool WIN;
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Show()
    {
        FindObjectOfType<HeroProgressWindow>().ShowHeroProgress(GetProgressInfos());
    }

    public List<HeroProgressWindow.HeroProgressInfo> GetProgressInfos()
    {
        return info.Where(progressInfo => !progressInfo.id.StartsWith("-")).ToList();
    }
    
    public void Execute()
    {
        MetagameManager.instance.MapManager.RegisterFightResult(WIN ? FightResult.WIN : FightResult.LOSE);
    }
}
