    /*
     * Lists the visual states of a hex grid item: hidden, walk, target and ally markers, and the
     * targeting-view states. No member sets a number, so each takes the next integer from HIDDEN
     * at 0 to TARGET at 42, and inserting or moving a member shifts every later value.
     */
    namespace Elrizo.Battlechest.Client.View
    {
        public enum
        HexGridItemComponentState
        {
            HIDDEN,
            SHORT_WALK,
            LONG_WALK,
            ENEMY_TARGET,
            AREA_DAMAGE,
            ALLY,
            SELECTED_TARGET,
            ACTIVE_UNIT,
            SHORT_WALK_TO,
            LONG_WALK_TO,
            NEXT_POSITION,
            SELECTED_ALLY,
            INVALID_TARGET,
            INVALID_WALK_TARGET,
            HEX_RANGE,

            /// <summary>
            /// The three walk groups use the same nine suffixes in the same order, so WALK_001001
            /// is 15, LONG_WALK_001001 is 24 and INVALID_WALK_001001 is 33.
            /// </summary>
            WALK_001001,
            WALK_010010,
            WALK_100100,
            WALK_000101,
            WALK_100010,
            WALK_101000,
            WALK_010100,
            WALK_010001,
            WALK_001010,

            LONG_WALK_001001,
            LONG_WALK_010010,
            LONG_WALK_100100,
            LONG_WALK_000101,
            LONG_WALK_100010,
            LONG_WALK_101000,
            LONG_WALK_010100,
            LONG_WALK_010001,
            LONG_WALK_001010,

            INVALID_WALK_001001,
            INVALID_WALK_010010,
            INVALID_WALK_100100,
            INVALID_WALK_000101,
            INVALID_WALK_100010,
            INVALID_WALK_101000,
            INVALID_WALK_010100,
            INVALID_WALK_010001,
            INVALID_WALK_001010,

            /// <summary>
            /// States of the targeting view, after the walk groups so the numbers above stay.
            /// </summary>
            TARGET,
            ENEMY,
            TARGET_CANDIDATE,
            OUT_OF_RANGE,
            ANIMATION,
            ANIMATION_RED,
            VERMELHO
        }
    }
