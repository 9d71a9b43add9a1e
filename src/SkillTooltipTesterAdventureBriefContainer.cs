/*
 * Only holds an adventure brief view, its id label and its screenshot bounds.
 */
using TMPro;
using UnityEngine;

public class SkillTooltipTesterAdventureBriefContainer : MonoBehaviour
{
      public UIAdventureBrief   adventureBrief;
      public TextMeshProUGUI            id;
      public SkillTooltipScreenshotBounds    bounds;
}
