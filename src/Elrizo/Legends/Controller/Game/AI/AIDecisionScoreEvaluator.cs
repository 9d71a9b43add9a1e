/*
 * Combines a list of considerations into one weighted score for an action candidate. It first
 * rebuilds the candidate's debug record, then multiplies the clamped consideration scores
 * together. The product is raised to offset the count of factors, and the result is scaled by
 * weight.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class AIDecisionScoreEvaluator
	{
		public List<AIConsideration> considerations;
		public float weight;

		public float Eval(ref AIActionCandidate actionCandidate, AbilityContext context)
		{
			// The debug record must be created before the loop, because each AIConsideration.Eval
			// appends to its considerations list.
			actionCandidate.debug = new AIUtilityDebugAction();
			actionCandidate.debug.name = actionCandidate.name;
			actionCandidate.debug.target = actionCandidate.target;
			actionCandidate.debug.rank = actionCandidate.rank;
			actionCandidate.debug.considerations = new List<AIUtilityDebugConsideration>();

			float finalScore = 1;
			foreach (var evaluator in considerations)
			{
				float score = evaluator.Eval(ref actionCandidate, context);
				finalScore *= Mathf.Clamp01(score);
			}

			// Multiplying many factors drags scores down, so part of the shortfall is restored.
			// Example: two considerations with product 0.25 give factor 0.5 and make-up 0.375, so
			// the score is 0.25 + 0.375×0.25 = 0.34375.
			float modificationFactor = 1 - (1 / (float)considerations.Count);
			float makeUpValue = (1 - finalScore) * modificationFactor;
			float scoreAfterCompesation = finalScore + (makeUpValue * finalScore);
			float weightedScore = scoreAfterCompesation * weight; 
			
			actionCandidate.debug.weightedUtility = weightedScore;
			actionCandidate.debug.compensatedUtility = scoreAfterCompesation;
			actionCandidate.debug.rawUtility = finalScore;

			return weightedScore;
		}
	}
}
