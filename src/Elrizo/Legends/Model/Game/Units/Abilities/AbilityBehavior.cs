    using System;

    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        /// <summary>
        /// Bit 0 is never used: the first flag is 1 &lt;&lt; 1. NONE is 0, so HasFlag(NONE) is
        /// always true and cannot test for "no flags"; compare the value to NONE instead.
        /// </summary>
        [Flags]
        public enum
            AbilityBehavior : long
        {
            NONE = 0,

            /// <summary>
            /// These are combined with bitwise OR. Every new flag needs an unused single bit, and
            /// the long backing leaves room up to bit 62.
            /// </summary>
            MELEE = 1 << 1,
            UNIT_TARGET = 1 << 2,
            POINT_TARGET = 1 << 3, //use BresenhamAOE for where it hits
            SELF_TARGET = 1 << 4,
            AOE = 1 << 5,
            POSITIVE_EFFECT = 1 << 6,
            NEGATIVE_EFFECT = 1 << 7,
            PASSIVE = 1 << 8,

            NEEDS_CLEAR_TERRAIN = 1 << 9,
            NEEDS_CLEAR_LINE_OF_SIGHT_EXCEPT_UNITS = 1 << 10, // do not go into the unit's hex, but allow range to exceed cloud

            CINEMATIC = 1 << 11,

            HAS_CHANCE_TO_HIT = 1 << 12,

            /// <summary>
            /// This must stay a distinct bit from every other flag, or abilities would skip
            /// consuming a move without meaning to.
            /// </summary>
            DOESNT_CONSUME_MOVE = 1 << 13,  //so can be used with MovementAbilities
            FAKE_ACTION = 1 << 14,
            NEEDS_VALID_TERRAIN = 1 << 15
        }
    }
