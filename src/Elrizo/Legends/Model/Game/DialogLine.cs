/*
 * Holds one line of dialog: the speaking unit group, cinematic and animation ids, the text,
 * optional answers, two flags, and how long it shows.
 */
using Elrizo.Legends.Model.Game.Units;

namespace Elrizo.Legends.Model.Game
{
    public struct DialogLine
    {
        public UnitGroup unitGroup;
        public string cinematicId;
        public string line;
        public string animationId;
        public string[] answers;
        public bool randomLines;
        public bool communicationBreak;
        public float duration;

        public DialogLine(UnitGroup unitGroup, string cinematicId, string animationId, string line, string[] answers = null, bool randomLines = false, bool communicationBreak = false, float duration = -1)
        {
            this.unitGroup = unitGroup;
            this.cinematicId = cinematicId;
            this.line = line;
            this.animationId = animationId;
            this.answers = answers;
            this.randomLines = randomLines;
            this.communicationBreak = communicationBreak;

            // The default of -1 means no time limit and is stored as positive infinity; any other
            // value, including 0, is kept as given.
            this.duration = duration == -1 ? float.PositiveInfinity : duration;
        }
    }
}
