/*
 * Keeps a UI counter in step with the guild's loot by polling it every frame while the metagame
 * manager is valid. After the first reading, any rise or fall punches the number's scale. Start
 * ensures a tooltip exists, creating one through the tooltip manager if none was assigned, and
 * fills it with localized title and description text. ShowGainFX and ShowLoseFX are public entry
 * points that spawn particle effects over this panel's rect; only the gain version also plays a
 * sound.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Game
{
    public class UIInventoryLootPanel : MonoBehaviour
    {
        public Transform content;
        public TextMeshProUGUI lootNum;

        [SerializeField] GameObject gainMoneyFX;
        [SerializeField] GameObject loseMoneyFX;

        public TooltipContentAndVisibilityController tooltip;

        /// <summary>
        /// The value -1 means nothing has been shown yet, so the first real reading sets the text
        /// without animating.
        /// </summary>
        int oldLoot = -1;
        
        void Update()
        {
            if(!MetagameManager.IsInstanceValid)
            {
                return;
            }
            
            int loot = MetagameManager.instance.GuildManager.GetLoot();
            if(loot != oldLoot)
            {
                LocalizationComponent.SetFinalText(lootNum, loot.ToString());
                // Example: oldLoot 5 and loot 8 punches the scale, while a first reading of 8 with
                // oldLoot -1 only sets the text.
                if(oldLoot != -1 && loot > oldLoot)
                {
                    // DOKill(true) completes any running tween on the transform first, so punches
                    // do not stack and the scale settles back before the new punch starts.
                    lootNum.transform.DOKill(true);
                    lootNum.transform.DOPunchScale(new Vector3(0.75f, 0.75f, 1.0f), 1, 10, 1);
                }
                else if(oldLoot != -1 && loot < oldLoot)
                {
                    lootNum.transform.DOKill(true);
                    lootNum.transform.DOPunchScale(new Vector3(0.75f, 0.75f, 1.0f), 1, 10, 1);
                }
            }
            // Stored on every valid frame, so the next comparison is against the value shown last.
            oldLoot = loot;
        }

        public void ShowGainFX()
        {
            MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(gainMoneyFX, GetComponent<RectTransform>());
            MasterAudio.PlaySound("krl_sfx_mapGeneric_coinsCollect");
        }

        public void ShowLoseFX()
        {
            MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(loseMoneyFX, GetComponent<RectTransform>());
        }
        
        void Start()
        {
            CreateAndSetupTooltip();
            
            string lootDescription = LocalizationManager.instance.LocalizeString(LocalizationHelper.LootDescriptionKey());
            string lootTitle = LocalizationManager.instance.LocalizeString(LocalizationHelper.LootTitleKey());
            tooltip.SetupTooltipContent(lootTitle, lootDescription);
        }
        
        public void CreateAndSetupTooltip()
        {
            if (tooltip == null)
            {
                tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform);
                // The parent's layout is rebuilt at once so it accounts for the newly created
                // tooltip in the same frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
            }
        }

    }
}
