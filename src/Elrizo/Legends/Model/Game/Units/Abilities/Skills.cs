    /*
     * Declares team filter flags and a custom unit filter check. TEAM_ALL is zero, with no team
     * bit set; both team bits together make 3.
     */
    using System;

    namespace Elrizo.Legends.Model.Game.Units.Abilities
    {
        [Flags]
        public enum
            TeamFilter : long
        {
            TEAM_ALL = 0,

            TEAM_FRIENDLY = 1 << 0,
            TEAM_ENEMY = 1 << 1
        }

        public interface
            UnitFilterCustomFilter
        {
            public bool PassesFilter(UnitFilter unitFilter, Unit unit);
        }
    }
