/*
 * Drives one hero's row in the progress window: portrait, rank label, step count and a two-segment
 * xp bar. ShowProgress grows each segment in turn from zero to its target fraction, at a rate that
 * rises every frame. ShowFull fills the first segment for heroes at max level, and LevelCompleted
 * switches to the ranked-up look and blinks the bar. GetUnlockedSkillPosition hands out anchor
 * points for skill icons in round-robin order. Fractions are relative to the width of the bar's
 * segment container.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;

namespace Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress
{
    public class HeroProgressBar : MonoBehaviour
    {
        /// <summary>
        /// xp holds two fractions of the current bracket: xp already owned and xp newly gained;
        /// xpStart and xpEnd are carried but not read in this class.
        /// </summary>
        public class HeroProgressBarData
        {
            public int xpStart;
            public int xpEnd;
            public float[] xp;
        }
        
        [SerializeField]
        private TextMeshProUGUI rank;
        
        [SerializeField]
        private TextMeshProUGUI stepsTaken;
        
        [SerializeField]
        private ExoSkeletonData portraitData;

        [SerializeField]
        private Image image;

        [SerializeField]
        private MultiProgressBar xpBar;

        [SerializeField]
        private Image lvlUp;

        /// <summary>
        /// Fill speed per segment in bar fractions per second, and how much that speed grows per
        /// second; indexed by segment, so each array needs at least two entries.
        /// </summary>
        public float[] xpPerSecs;
        public float[] xpAcceleration;

        [SerializeField]
        private Transform[] unlockedSkillPositions;
        /// <summary>
        /// Index of the next slot in unlockedSkillPositions; wraps around at the array length.
        /// </summary>
        private int unlockedSkillPositionsIndex = 0;

        [SerializeField]
        private UIShiny frameShiny;
        
        [SerializeField]
        private VariantGOActivator rankedUpVariantGOActivator;
        
        [SerializeField]
        private VariantGOActivator kindVariantGoActivator;

        public DOTweenAnimation stepsCounter;
        
        public void Execute(HeroProgressBarData heroProgressBarData)
        {
            StartCoroutine(ShowProgress(heroProgressBarData));
        }

        /// <summary>
        /// Must run before the first Set, because MultiProgressBar.Init caches the layout elements
        /// and base colors that Set and RestoreSegmentColor read.
        /// </summary>
        public void ResetProgress()
        {
            xpBar.Init();
            xpBar.Set(new float[]{0f, 0f});
        }

        public IEnumerator ShowProgress(HeroProgressBarData heroProgressBarData)
        {
            MasterAudio.PlaySound("krl_sfx_bar_charging");

            // Both segments restart from zero on every call, so each bracket refills the owned
            // part before adding the gained part.
            float[] xpValues = new float[]{0f, 0f};
            float[] xpFinalValues = heroProgressBarData.xp;
            xpBar.Set(xpValues);

            xpBar.RestoreSegmentColor();

            // Segment 0 finishes before segment 1 starts. With a base speed of 1 and acceleration
            // 2, speed after t seconds is 1+2t and the fill is t+t², so a 0.5 target is reached in
            // about 0.37 seconds.
            for(int i = 0; i < xpValues.Length; i++)
            {
                float xpFinalValue = xpFinalValues[i];
                float xpPerSec = xpPerSecs[i];
                float xpPerSecAcc = xpAcceleration[i];

                while(xpValues[i] < xpFinalValue)
                {
                    var timeDiff = Time.deltaTime;
                    // Mathf.Min clamps the last step so the segment lands exactly on its target; a
                    // target of 0 or less skips the loop.
                    xpValues[i] = Mathf.Min(xpValues[i] + xpPerSec * timeDiff, xpFinalValue);
                    xpBar.Set(xpValues);
                    // Speed is increased after the step, so the first frame uses the configured
                    // base speed; the speed is a local copy, so the serialized arrays stay
                    // unchanged.
                    xpPerSec += xpPerSecAcc * timeDiff;
                    yield return null;
                }
            }
            
            MasterAudio.StopAllOfSound("krl_sfx_bar_charging");
        }

        /// <summary>
        /// Shows the first segment at full width with the second empty and restores the original
        /// segment colors, which a previous blink leaves white.
        /// </summary>
        public IEnumerator ShowFull()
        {
            xpBar.Set(new float[]{1f, 0f});
            xpBar.RestoreSegmentColor();
            yield return null;

        }

        /// <summary>
        /// Rank label shows newLevel+1 through SetRank, then the coroutine waits for the segments'
        /// blink sequence to complete.
        /// </summary>
        public IEnumerator LevelCompleted(int newLevel)
        {
            ShowRankedUpState(true);
            SetRank(newLevel);
            yield return xpBar.BlinkSegments();
        }

        public void ShowRankedUpState(bool showRankUp)
        {
            if (rankedUpVariantGOActivator != null)
            {
                rankedUpVariantGOActivator.SetVariant(showRankUp ? "RankedUp" : "Normal");
            }

            if (showRankUp)
            {
                // DOKill(true) completes any running tween on the RectTransform first, so repeated
                // punches do not stack their scale offsets.
                GetComponent<RectTransform>().DOKill(true);
                GetComponent<RectTransform>().DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.3f, 10, 1f);
                MasterAudio.PlaySound("krl_sfx_mapGeneric_heroPromote");
            }
        }

        public void SetPortrait(Sprite sprite, bool isLegend)
        {
            image.sprite = sprite;
            if (kindVariantGoActivator != null)
            {
                kindVariantGoActivator.SetVariant(isLegend ? "Legend" : "Companion");
            }
        }

        public void SetRank(int rankValue)
        {
            if(rank != null)
            {
                // Ranks are shown one-based: level 0 displays "1".
                rank.SetFinalText((rankValue + 1).ToString());
            }
        }

        public void SetSteps(int steps)
        {
            if(stepsTaken != null)
            {
                stepsTaken.SetFinalText("x" + steps.ToString());
            }
        }

        /// <summary>
        /// Round-robin: with three positions, successive calls return slots 0, 1, 2, 0.
        /// </summary>
        public Vector2 GetUnlockedSkillPosition()
        {
            int current = unlockedSkillPositionsIndex;
            unlockedSkillPositionsIndex = (unlockedSkillPositionsIndex + 1) % unlockedSkillPositions.Length;

            return unlockedSkillPositions[current].position;
        }
    }
}
