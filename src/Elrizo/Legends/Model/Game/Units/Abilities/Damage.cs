    /*
     * Combinable damage type flags; values start at 2 (bit 1), so bit 0 and zero have no name.
     */
    using System;

    using Elrizo.Legends.View.Utils;

    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        [Flags]
        public enum
        DamageType : long
        {
            DAMAGE_PHYSICAL = 1 << 1,
            DAMAGE_MAGICAL = 1 << 2,
            DAMAGE_TRUE = 1 << 3,
            DAMAGE_ARMOR = 1 << 4
        }
    }
