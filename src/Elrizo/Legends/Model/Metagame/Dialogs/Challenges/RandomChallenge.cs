using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// A challenge decided by chance: each result has a weight and Roll picks one in proportion
    /// to them, e.g. weights success 3 and failure 1 give success three times in four.
    /// </summary>
    public class RandomChallenge : Challenge
    {
        public Dictionary<string, float> weights = new Dictionary<string, float>();

        public override List<string> PossibleResults => weights.Keys.ToList();

        public void Roll()
        {
            float total = weights.Values.Sum();
            float pick = UnityEngine.Random.value * total;
            foreach (var weight in weights)
            {
                Result = weight.Key;
                pick -= weight.Value;
                if (pick < 0)
                {
                    break;
                }
            }
        }
    }
}
