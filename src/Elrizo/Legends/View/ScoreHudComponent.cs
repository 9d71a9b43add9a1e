using System;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.View {

    public class ScoreHudComponent : MonoSingleton<ScoreHudComponent> {

        [SerializeField] private TextMeshProUGUI scoreLabel;

        [NonSerialized]
        public AdventureSummaryTotal summary;

        /// <summary>
        /// The label is reset to 0 and then, outside the arena, the component destroys its own object on Awake.
        /// </summary>
        protected override void OnAwake() {
            scoreLabel.text = 0.ToString();
            if (!MetagameManager.instance.Player.AdventureManager.IsPlayingArena) {
                Destroy(gameObject);
            }
        }

        public void UpdateSummary(AdventureSummaryTotal summary) {
            this.summary = summary;
            Refresh();
        }

        private void Refresh() {
            scoreLabel.text = summary.total.ToString();
        }

    }

}
