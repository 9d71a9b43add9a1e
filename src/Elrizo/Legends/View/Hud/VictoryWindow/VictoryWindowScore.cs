/*
 * Displays a score label and plays a particle-and-punch effect when a positive score differs from
 * the text already shown.
 */
using TMPro;
using UnityEngine;
using Elrizo.Legends.Utils;
using UnityEngine.UI;
using DG.Tweening;

namespace Elrizo.Legends.View.Hud.VictoryWindow
{
    public class VictoryWindowScore : MonoBehaviour
    {
        public TextMeshProUGUI scoreLabel;
        
        [SerializeField]
        private GameObject gainScore;
        
        public GameObject starImage;

        /// <summary>
        /// Scores are compared as text. After Init empties the label, the first positive Set plays
        /// the effect; repeating the same score or setting 0 does not.
        /// </summary>
        public void Set(int score)
        {
            if (score > 0 && scoreLabel.text != score.ToString())
            {
                ShowGainScore();
            }
            scoreLabel.text = score.ToString();
        }

        public void Init()
        {
            scoreLabel.text = "";
        }

        public void ShowGainScore()
        {
            var particlesManager = MonoSingleton<ParticlesManager>.Instance;
            // The particle is spawned on this RectTransform and centered; the punch plays only if
            // a particle object came back.
            var particleObject = particlesManager.SpawnUIParticle(gainScore, GetComponent<RectTransform>());
            if (particleObject != null)
            {
                particleObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.1f, 5, 0.5f);
            }
        }
    }
}
