/*
 * Only holds references to an achievement item view, its TextMeshPro id label and its screenshot
 * bounds.
 */
using Elrizo.Legends.View.Metagame.Screens.Achievements;
using TMPro;
using UnityEngine;

public class SkillTooltipTesterAchievementContainer : MonoBehaviour
{
      public UIAchievementItem          achievementItem;
      public TextMeshProUGUI            id;
      public SkillTooltipScreenshotBounds    bounds;
}
