/*
 * Holds a reference to an AI decision score evaluator and has no behavior of its own.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class AIBrain
	{
		public AIDecisionScoreEvaluator dse;
	}
}
