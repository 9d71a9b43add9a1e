/*
 * Pairs the frame and pin sprites of one tooltip style.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Game.Tooltips
{
    [System.Serializable]
    public class TooltipConfig
    {
        public Sprite frame;
        public Sprite pin;
    }
}
