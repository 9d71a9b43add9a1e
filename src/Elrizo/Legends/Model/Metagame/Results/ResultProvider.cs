using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Results
{
    /// <summary>
    /// Rolls a set of results from parameters; each call may give different results.
    /// </summary>
    public interface ResultProvider
    {
        List<Result> Get(Dictionary<string, object> param);
    }
}
