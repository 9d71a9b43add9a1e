/*
 * Scores one consideration for an action candidate. The data source's raw value is clamped to
 * 0..1, shaped by the response curve, and clamped again. Both values are logged in the candidate's
 * debug record before the shaped score is returned.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class AIConsideration
	{
		public string name;
		public ResponseCurve responseCurve;
		public AIConsiderationDataSource dataSource;
		
		public float Eval(ref AIActionCandidate actionCandidate, AbilityContext context)
		{
			AIUtilityDebugConsideration debugConsideration = new AIUtilityDebugConsideration();
			float rawUtility = Mathf.Clamp01(dataSource.GetData(ref actionCandidate, context, ref debugConsideration));
			
			float result = Mathf.Clamp01(responseCurve.Eval(rawUtility));
			
			debugConsideration.name = this.name;
			debugConsideration.type = dataSource.name;
			debugConsideration.input = rawUtility;
			debugConsideration.output = result;
			debugConsideration.responseCurve = responseCurve;
			
			// actionCandidate.debug.considerations must already exist;
			// AIDecisionScoreEvaluator.Eval creates it before calling here.
			actionCandidate.debug.considerations.Add(debugConsideration);
			return result;
		}
	}
}
