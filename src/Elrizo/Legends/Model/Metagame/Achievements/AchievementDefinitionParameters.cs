/*
 * A serializable pair of an achievement id and an integer value, with no behavior of its own.
 */
using System;

namespace Elrizo.Legends.Model.Metagame.Achievements
{
    [Serializable]
    public class AchievementDefinitionParameters
    {
        public string id;
        public int value;
    }
}
