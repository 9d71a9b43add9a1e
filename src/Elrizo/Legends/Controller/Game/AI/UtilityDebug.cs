/*
 * Debug records for the utility AI: per-action scores and considerations, the influence map
 * snapshot, and a lazily created AIUtilityDebug instance.
 */
using System.Collections.Generic;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	/// <summary>
	/// Filled by AIDecisionScoreEvaluator.Eval: name, target and rank come from the candidate, and
	/// the three utilities show the product, compensated and weighted stages.
	/// </summary>
	public class AIUtilityDebugAction
	{
		public string name;
		public float weightedUtility;
		public float compensatedUtility;
		public float rawUtility;
		public List<AIUtilityDebugConsideration> considerations;
		public Unit target;
		public Vector3 targetPosition;
		public float rank;
	}

	public class InfluenceMapDebugConsideration
	{
		public string id;
		public InfluenceMap influenceMap;
		public float min;
		public float max;
		public float raw;
	}

	public class AIUtilityDebug
	{
		private static AIUtilityDebug instanceInternal;

		/// <summary>
		/// Creates the instance on first read and returns the same object afterwards.
		/// </summary>
		public static AIUtilityDebug instance
		{
			get
			{
				if (instanceInternal == null)
				{
					instanceInternal = new AIUtilityDebug();
				}
				return instanceInternal;
			}
		}
	}
}
