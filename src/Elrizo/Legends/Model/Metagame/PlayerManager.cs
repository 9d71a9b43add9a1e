/*
 * Holds the player's level and XP, converts each 1000 XP into a level, and saves or loads both
 * values as a plain pair.
 */
using System;

namespace Elrizo.Legends.Model.Metagame
{
    public class PlayerManager : IPlayerManager
    {
        private int level;
        private int xp;

        public void Init()
        {
        }

        public int Level => level;

        public int XP => xp;

        public int XPPerLevel => 1000;

        /// <summary>
        /// Converts XP into levels only while it is strictly above 1000, so exactly 1000 stays
        /// unconverted. Example: gaining 2500 from 0 gives two levels and leaves 500.
        /// </summary>
        public void GainXP(int gainedXP)
        {
            xp += gainedXP;
            while (xp > XPPerLevel)
            {
                xp -= XPPerLevel;
                level++;
            }
        }

        [Serializable]
        public class PlayerSave
        {
            public int level;
            public int xp;
        }

        public PlayerSave Save()
        {
            return new PlayerSave
            {
                level = level,
                xp = xp,
            };
        }

        public void Load(PlayerSave save)
        {
            level = save.level;
            xp = save.xp;
        }

        public void Unload()
        {
        }
    }
}
