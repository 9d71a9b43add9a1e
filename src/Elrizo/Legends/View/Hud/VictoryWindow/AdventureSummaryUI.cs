/*
 * Builds and reveals a row of summary icons on the victory window. InitAdventureSummary fades the
 * panel in and clones a hidden template once for each entry that has an image name. Each clone
 * gets its counter and a localized tooltip and is stored in adventureSummaryItems.
 * ShowAdventureSummary then walks the stored clones in the same order, playing a punch, a sound
 * and particles for each and reporting the entry through an optional callback. Only after every
 * item is shown does it switch on their raycasters so the tooltips respond.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Localization;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using UnityEngine;

namespace Elrizo.Legends.View.Hud.VictoryWindow
{
    public class AdventureSummaryUI : MonoBehaviour
    {
        public UnityEngine.UI.Image adventureSummaryBackground;
        public GameObject adventureSummaryItemBase;

        private CanvasGroup canvasGroup;
        private List<GameObject> adventureSummaryItems = new List<GameObject>();
        
        /// <summary>
        /// Hides the panel at startup; both InitAdventureSummary and ShowAdventureSummary fade it
        /// back to full alpha over 0.3 seconds.
        /// </summary>
        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        public void InitAdventureSummary(List<AdventureSummaryItemData> adventureSummaryData)
        {
            canvasGroup.DOFade(1f, 0.3f);
            // The template stays inactive so only clones appear; clones share its parent and are
            // activated only after their data and tooltip are set.
            adventureSummaryItemBase.SetActive(false);
            foreach (AdventureSummaryItemData itemData in adventureSummaryData)
            {
                // An entry with a null, empty or whitespace image name gets no item, so it is
                // neither revealed nor passed to the ShowAdventureSummary callback.
                if (string.IsNullOrWhiteSpace(itemData.imageName))
                {
                    continue;
                }
                
                GameObject itemToInstance = Instantiate(adventureSummaryItemBase, adventureSummaryItemBase.transform.parent);
                AdventureSummaryItem itemComponent = itemToInstance.gameObject.GetComponent<AdventureSummaryItem>();
                itemComponent.SetData(itemData.imageName, itemData.showCounter, itemData.counterValue);
                itemComponent.itemData = itemData;
                adventureSummaryItems.Add(itemToInstance);
                // Tooltip keys are built from the entry id; for example, id X gives
                // SUMMARY_ADVENTURE_X_NAME and SUMMARY_ADVENTURE_X_DESC.
                string itemDataName = LocalizationManager.instance.LocalizeString($"SUMMARY_ADVENTURE_{itemData.id}_NAME");
                string itemDataDesc = LocalizationManager.instance.LocalizeString($"SUMMARY_ADVENTURE_{itemData.id}_DESC");
                itemComponent.CreateAndSetupTooltip(itemDataName, itemDataDesc);
                itemToInstance.SetActive(true);
            }
        }

        /// <summary>
        /// Each item takes 0.2 seconds. The punch and sound start first, and after the wait its
        /// particles play and the callback gets its data. With four items, the last callback fires
        /// about 0.8 seconds in.
        /// </summary>
        public IEnumerator ShowAdventureSummary(System.Action<AdventureSummaryItemData> callBack = null)
        {
            canvasGroup.DOFade(1f, 0.3f);
            foreach (GameObject item in adventureSummaryItems)
            {
                item.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.3f, 10, 1f);
                MasterAudio.PlaySound("krl_sfx_mapGeneric_rewardIcon");
                yield return new WaitForSeconds(0.2f);
                AdventureSummaryItem itemComponent = item.GetComponent<AdventureSummaryItem>();
                itemComponent.ShowParticleVFX();
                callBack?.Invoke(itemComponent.itemData);
            }
            // Raycasters are enabled in a separate pass after the reveal loop, so no tooltip
            // reacts while items are still being revealed.
            foreach (GameObject item in adventureSummaryItems)
            {
                // Enabling Tooltip
                item.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
            }
        }
    }
}
