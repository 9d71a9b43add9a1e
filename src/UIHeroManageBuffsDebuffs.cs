/*
 * Shows buff and debuff icons in a fixed list of Image slots. AddBuff fills slot i with a sprite
 * and gives the slot a tooltip if it has none. ClearBuffsIcon hides every icon and drops the
 * tooltips array, so AddBuff recreates it at the slot count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.Utils;

public class UIHeroManageBuffsDebuffs : MonoBehaviour
{
    public List<Image> buffDebuffIcons;

    public TooltipContent[] tooltips;

    private void Start()
    {

    }

    public void AddBuff(int i, Sprite buffIcon)
    {
        if (tooltips == null)
            tooltips = new TooltipContent[buffDebuffIcons.Count];

        buffDebuffIcons[i].sprite = buffIcon;
        buffDebuffIcons[i].enabled = true;

        if (tooltips [i] == null)
            CreateAndSetupTooltip(buffDebuffIcons[i].transform);
    }

    public void ClearBuffsIcon()
    {
        foreach(Image image in buffDebuffIcons)
            image.enabled = false;

        tooltips = null;
    }

    public void CreateAndSetupTooltip(Transform root)
    {
        if (root.GetComponentInChildren<TooltipContent>(true) == null)
            MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(root, null);
    }
}
