/*
 * Shows xp gains for a list of heroes after a run. ShowHeroProgress clears bars that are active in
 * the container, instantiates one bar per entry from the hidden prefab, and sets each bar's
 * portrait, kind and starting rank. ShowHeroProgressAnim reuses the stored progressData and
 * heroBars, which share indexes, to animate each hero in order. It fills one xp bracket at a time,
 * loops while a level is gained, and shows an unlocked skill icon on every level-up. Level rules
 * come from the player's HeroRosterManager and its XP_BRACKETS table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress
{
    public class HeroProgressWindow : MonoBehaviour
    {
        /// <summary>
        /// Input per hero: unique unit id, xp before the run, xp gained in it, and a step count
        /// shown as "x" plus the number.
        /// </summary>
        [System.Serializable]
        public class HeroProgressInfo
        {
            public string id;
            public int startingXP;
            public int gainedXP;
            public int stepsTaken;
        }

        [SerializeField]
        private RectTransform barsContainer;

        [SerializeField]
        private HeroProgressBar barPrefab;

        [SerializeField]
        private RectTransform unlockSkillContainer;

        [SerializeField]
        private HeroUnlockSkill unlockSkillPrefab;
        
        private RectTransform rectTransform;

        private List<HeroProgressInfo> progressData;

        private List<HeroProgressBar> heroBars;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // GetComponentsInChildren(false) in ShowHeroProgress returns only active objects, so
            // an inactive template inside the container is not destroyed with old bars.
            barPrefab.gameObject.SetActive(false);
        }

        public void ShowHeroProgress(List<HeroProgressInfo> data)
        {
            progressData = data;

            var existingBars = barsContainer.GetComponentsInChildren<HeroProgressBar>(false);
            existingBars.ForEach(bar => Destroy(bar.gameObject));

            heroBars = new List<HeroProgressBar>();

            foreach (HeroProgressInfo dataItem in progressData)
            {
                HeroProgressBar bar = Instantiate(barPrefab, barsContainer);

                UnitDefinition unitDefinition = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(dataItem.id, null);
                if (unitDefinition == null)
                {
                    Debug.LogError("Could not find unit with uniqueId: " + dataItem.id);
                }
                var skeletonData = AssetBundleManager.LoadAsset<ExoSkeletonDataAsset>("units", unitDefinition.metaExo);

                var spritePortrait = DataHelper.LoadMiniPortrait(dataItem.id);
                // A unit whose cinematic tags contain "Legend" gets the Legend variant; every
                // other unit gets Companion.
                bar.SetPortrait(spritePortrait, unitDefinition.cinematicTags.Contains("Legend"));

                var existingXP = dataItem.startingXP;
                var newXP = dataItem.gainedXP;

                var maxLevel = MetagameManager.instance.Player.HeroRosterManager.GetHeroMaxLevel(dataItem.id);
                // The starting rank comes from xp before the run, so the bar begins at the old
                // level.
                var currentLevel = MetagameManager.instance.Player.HeroRosterManager.GetLevelForXP(existingXP, maxLevel);
                
                bar.SetRank(currentLevel);

                bar.ResetProgress();

                bar.gameObject.SetActive(true);
                
                heroBars.Add(bar);

                // Each bar starts at 0.7 scale and tweens up to 1 with an overshoot ease.
                bar.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 0.7f);
                bar.GetComponent<RectTransform>().DOScale(Vector3.one, 0.35f)
                    .SetEase(Ease.OutBack);
            }
        }

        public IEnumerator ShowHeroProgressAnim()
        {
            // heroBars[i] belongs to progressData[i] because ShowHeroProgress fills both in one
            // loop; ShowHeroProgress must have run first.
            for (int i = 0; i < progressData.Count; i++)
            {
                HeroProgressInfo dataItem = progressData[i];
                HeroProgressBar bar = heroBars[i];

                var steps = dataItem.stepsTaken;
                var heroProgressBar = bar.GetComponent<HeroProgressBar>();
                heroProgressBar.SetSteps(steps);
                heroProgressBar.stepsCounter.DOPlay();
                
                MasterAudio.PlaySound("krl_sfx_mapGeneric_openWoodPanel");
                
                // Gives the step counter tween and panel sound half a second before the xp bar
                // starts.
                yield return new WaitForSeconds(0.5f);


                var existingXP = dataItem.startingXP;
                var newXP = dataItem.gainedXP;

                bool gainedLevel = false;
                // Each pass fills one bracket. Example with a bracket of min 100 and max 200: xp
                // 150 with 120 gained shows 0.5 owned and 0.5 gained. That leaves 70 to carry and
                // xp at 200; if that is a new level, the loop runs again on the next bracket.
                do
                {
                    gainedLevel = false;

                    var maxLevel = MetagameManager.instance.Player.HeroRosterManager.GetHeroMaxLevel(dataItem.id);
                    int currentLevel = MetagameManager.instance.Player.HeroRosterManager.GetLevelForXP(existingXP, maxLevel);
                    bar.SetRank(currentLevel);
                    
                    // At max level any remaining gain is dropped and the bar is drawn full;
                    // gainedLevel stays false, so the loop ends.
                    if (currentLevel == maxLevel)
                    {
                        newXP = 0;
                        yield return StartCoroutine(bar.ShowFull());
                    }
                    else
                    {
                        
                        var xpBracket = HeroRosterManager.XP_BRACKETS.GetValueOrDefault(currentLevel);
                        
                        // Clamping to the bracket max keeps the owned fraction at or below 1 even
                        // when xp overshoots the bracket.
                        existingXP = Math.Min(xpBracket.max, existingXP);
                        
                        HeroProgressBar.HeroProgressBarData heroProgressBarData = new HeroProgressBar.HeroProgressBarData();
                        heroProgressBarData.xpStart = xpBracket.min;
                        heroProgressBarData.xpEnd = xpBracket.max;

                        var bracketSize = xpBracket.width;

                        var relativeDistanceToBracket = existingXP - xpBracket.min;

                        var xpSizeLeft = bracketSize - relativeDistanceToBracket;

                        // The gain shown is capped at the room left in this bracket; the rest is
                        // carried into the next pass.
                        var newInBracket = Math.Min(xpSizeLeft, newXP);
                        
                        // Casting to float avoids integer division, which would turn every partial
                        // fraction into 0.
                        heroProgressBarData.xp = new[]{relativeDistanceToBracket / (float)bracketSize, newInBracket / (float)bracketSize};
                        yield return StartCoroutine(bar.ShowProgress(heroProgressBarData));

                        newXP = newXP - newInBracket;
                        existingXP = existingXP + newInBracket;

                        var newLevel = MetagameManager.instance.Player.HeroRosterManager.GetLevelForXP(existingXP, maxLevel);
                        // The loop repeats only on a level-up; a gain that stays inside the
                        // bracket ends after this pass.
                        if (newLevel > currentLevel)
                        {
                            yield return bar.LevelCompleted(newLevel);
                            yield return new WaitForSeconds(0.1f);

                            var unitUniqueId = dataItem.id;

                            // The skill unlocked at the new level is looked up by hero id, and its
                            // icon is sent to the next slot on this bar.
                            var skillUnlockedAtLevel = MetagameManager.instance.Player.HeroRosterManager.GetSkillUnlockedAtLevel(unitUniqueId, newLevel);

                            var skill = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(skillUnlockedAtLevel);

                            yield return StartCoroutine(ShowUnlockSkillAnimation(skill.Icon, bar));

                            gainedLevel = true;

                        }
                    }

                }
                while(gainedLevel);

                // Short pause before the next hero's row starts.
                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Spawns the icon under unlockSkillContainer, aims it at the bar's next round-robin slot,
        /// and waits a fixed second as the animation time.
        /// </summary>
        private IEnumerator ShowUnlockSkillAnimation(string icon, HeroProgressBar heroProgressBar)
        {
            var spriteIcon = DataHelper.LoadSkillIcon(icon);

            var heroUnlockSkill = Instantiate(unlockSkillPrefab, unlockSkillContainer);
            heroUnlockSkill.gameObject.SetActive(true);
            heroUnlockSkill.SetSkillIcon(spriteIcon);
            
            var unlockedSkillPosition = heroProgressBar.GetUnlockedSkillPosition();

            heroUnlockSkill.SetFinalPosition(unlockedSkillPosition);

            yield return new WaitForSeconds(1f);
        }
    }
}
