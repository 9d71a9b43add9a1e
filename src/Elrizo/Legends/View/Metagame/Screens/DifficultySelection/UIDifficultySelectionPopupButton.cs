/*
 * One selectable difficulty card in the popup: Init fills its image, localized title and
 * description from a config and stores the callback, Execute reports that config's difficulty
 * through the callback, and SetActive swaps between the selected and normal frames without
 * touching the card's own GameObject.
 */
using System;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.DifficultySelection
{
    public class UIDifficultySelectionPopupButton : MonoBehaviour
    {
        private UIDifficultySelectionPopup.UIDifficultySelectionPopupConfig config;
        private Action<AdventureDifficulty> selectedAction;
        [UnityEngine.SerializeField] private UnityEngine.UI.Image mainImage;
        [UnityEngine.SerializeField] public TextMeshProUGUI titleTMP;
        [UnityEngine.SerializeField] public TextMeshProUGUI descTMP;

        [UnityEngine.SerializeField] private Image selectedFrame;
        [UnityEngine.SerializeField] private Image normalFrame;

        public void Execute()
        {
            // Needs Init first; before Init, config is null and reading its difficulty throws.
            selectedAction?.Invoke(config.difficulty);
        }

        public void Init(
            UIDifficultySelectionPopup.UIDifficultySelectionPopupConfig config,
            Action<AdventureDifficulty> selectedAction
        )
        {
            this.config = config;
            this.selectedAction = selectedAction;
            mainImage.sprite = config.sprite;
            
            titleTMP.SetLocalizableText(LocalizationHelper.DifficultyTitle(config.difficulty));
            descTMP.SetLocalizableText(LocalizationHelper.DifficultyDescription(config.difficulty));
        }

        public void SetActive(bool active)
        {
            selectedFrame.gameObject.SetActive(active);
            // The two frames always take opposite states, so one frame shows at a time.
            normalFrame.gameObject.SetActive(!active);
        }
    }
}
