/*
 * Editor-creatable asset holding the list of tooltip sprite pairs, added through the asset menu
 * entry declared below.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Tooltips
{
    [CreateAssetMenu(fileName = "TooltipConfigAsset", menuName = "Elrizo/Legends/TooltipConfigAsset")]
    public class TooltipConfigAsset : ScriptableObject
    {
        public List<TooltipConfig> tooltipConfig = new List<TooltipConfig> ();
    }
}
