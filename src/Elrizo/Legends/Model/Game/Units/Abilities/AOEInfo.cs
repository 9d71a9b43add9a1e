    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        /// <summary>
        /// The long backing matches AbilityBehavior and DamageType. Only three shapes exist, so a
        /// new shape needs a new member here.
        /// </summary>
        public enum AOEKind : long
        {
            RANGE_CIRCLE,
            RANGE_TUNNEL,
            RANGE_CONE,
            RANGE_LINE,
            CENTER,
            // Names that the fight code and the ability data use for the same shapes: the hexes
            // within range of the centre, and the hexes on the line from the source.
            CIRCLE = RANGE_CIRCLE,
            DIAMOND = RANGE_CIRCLE,
            LINE = RANGE_LINE,
            LINE_TOPOLOGY = RANGE_LINE
        }

        /// <summary>
        /// This is a struct, so a default instance has isAOE false and range and width 0.
        /// RANGE_CIRCLE is the default kind.
        /// </summary>
        public struct
            AOEInfo
        {
            public bool isAOE;
            public float range;
            public AOEKind kind;
            /// <summary>
            /// width is used alongside range. Both are 0 unless set.
            /// </summary>
            public float width;
            public bool centerOnCaster;
        }
    }
