/*
 * Fills a UIAchievementItem with an achievement's definition, icon and current progress.
 * SetupAchievementData finds a hero's config by id, takes its unlockAchievement id and performs
 * the same steps as SetupAchievementDataById. When either lookup finds no match, FirstOrDefault
 * yields null and the item is left unchanged.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Metagame.Screens.Achievements;
using Elrizo.Legends.View.Metagame.Screens.Logic;

public class UnlockableAchievementData : MonoBehaviour
{
    public Image achievementIcon;

    public TextMeshProUGUI achievementTitleText;

    public UIAchievementItem uiAchievementItem;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetupAchievementData(string heroId)
    {
        // The first hero in roster order with this id is used; later duplicates are ignored.
        var heroConfig = MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.allOrdered.FirstOrDefault(config => config.id == heroId);

        if (heroConfig != null)
        {
            // The hero's unlock achievement id is matched against the achievement definitions.
            var unlockAchievementId = heroConfig.unlockAchievement;
            var achievementDefinition =
                MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements.FirstOrDefault(
                    definition => definition.id == unlockAchievementId);

            if (achievementDefinition != null)
            {
                uiAchievementItem.SetData(achievementDefinition);
                uiAchievementItem.SetIconDataById(achievementDefinition.id);
                // The instance is stored on the item before SetProgress reads its Current and
                // Total from it.
                uiAchievementItem.instance = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(achievementDefinition.id);
                uiAchievementItem.SetProgress(uiAchievementItem.instance.Current, uiAchievementItem.instance.Total);
            }
        }
    }
    
    /// <summary>
    /// Same steps as SetupAchievementData, but starting directly from an achievement id instead of
    /// a hero.
    /// </summary>
    public void SetupAchievementDataById(string unlockAchievementId)
    {
        var achievementDefinition =
            MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements.FirstOrDefault(
                definition => definition.id == unlockAchievementId);

        if (achievementDefinition != null)
        {
            uiAchievementItem.SetData(achievementDefinition);
            uiAchievementItem.SetIconDataById(achievementDefinition.id);
            uiAchievementItem.instance = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(achievementDefinition.id);
            // Progress comes from the player's achievement instance, not from the definition.
            uiAchievementItem.SetProgress(uiAchievementItem.instance.Current, uiAchievementItem.instance.Total);
        }
    }
}
