using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using UnityEngine;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Elrizo.Legends.View.Hud.VictoryWindow
{
    public class VictoryWindowArenaEditHelper : MonoBehaviour
    {
        [System.Serializable]
        public class VictoryWindowArenaEditHelperItem
        {
            public string id;
            public int counter;
        }

        public List<VictoryWindowArenaEditHelperItem> items;

        public FightResult fightResult;

        public void LoadDefault()
        {
            items = AdventureSummaryCalculator.LoadConfig("Balance/AdventureSummary/ArenaSummaryConfig").adventureSummaryItems.Select(
                definition => new VictoryWindowArenaEditHelperItem
                {
                    id = definition.id,
                    counter = 0
                }).ToList();
        }

        public void Randomize()
        {
            foreach (var item in items)
            {
                item.counter = Random.Range(1, 5);
            }
        }

        public void LoadFromReport()
        {
        }
        
        public AdventureSummaryTotal CalcScore()
        {
            var initialSummaryContext = new SerializableAbilityContext();
            foreach (VictoryWindowArenaEditHelperItem item in items)
            {
                initialSummaryContext.SetInt("summary." + item.id, item.counter);
            }
            AdventureSummaryTotal summaryTotal = AdventureSummaryCalculator.CalcSummary(
            "Balance/AdventureSummary/ArenaSummaryConfig",initialSummaryContext);
            return summaryTotal;
        }

        [System.NonSerialized]
        public bool shouldOverride = false;

        public void DebugRecalc()
        {
            AdventureSummaryTotal summaryTotal = CalcScore();
            total = summaryTotal.total;
            totalWithTurns = summaryTotal.totalWithTurns;
        }

        private int total;
        private int totalWithTurns;
    }
}
