using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Results;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// Carries rolled rewards on the dialog between the node that rolls them and the step that
    /// gives them, so the views can show them.
    /// </summary>
    public class RewardChallengeProxy : Challenge
    {
        public List<Result> results;
    }
}
