using System;

namespace Elrizo.Legends.View.Game.Units
{
    /// <summary>
    /// A sequence to play instead of the default one when the target lies at an angle up to
    /// endAngle; animationId is resolved from sequenceName at preload.
    /// </summary>
    [Serializable]
    public struct AngledAnimation
    {
        public string sequenceName;
        public float endAngle;
        public int animationId;
    }
}
