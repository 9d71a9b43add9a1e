    using Elrizo.Legends.Model.Game.Units.Abilities;
    using EntryName = System.String;

    namespace Elrizo.Legends.Model.Game.Units
    {
        // Used for EnemySpawn for now, I would recommend using the definitions for now
        public enum UnitClass
        {
            Generic,
            Knight,
            KnightCrit,
            Orc,
            OrcStrong,
            OrcArcher,
            HumanSoldier,
            HumanArcher,
            HumanMage
        }

        /// <summary>
        /// The values are explicit, so reordering members keeps their numbers. Keep them fixed if
        /// anything stores or compares them as integers.
        /// </summary>
        public enum UnitGroup
        {
            GoodSide = 0,
            BadSide = 1,
            OwnSide = 2,
            CinematicSide = 3,
            /// <summary>
            /// TurnMaker shares its name with PortraitInitiativeType.TurnMaker. Keep the two in
            /// step if one is mapped to the other.
            /// </summary>
            TurnMaker = 4
        }
    }
