using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// Something a dialog option puts to the test. Result names the outcome ("success",
    /// "failure", or one of PossibleResults); it can be set to force an outcome.
    /// </summary>
    public class Challenge
    {
        public virtual List<string> PossibleResults => new List<string> {"success", "failure"};

        public virtual string Result { get; set; }
    }
}
