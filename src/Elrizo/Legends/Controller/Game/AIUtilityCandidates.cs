/*
 * Holds one scored option considered by the AI for its next action, along with a log record of
 * such options for a unit. An option is a pass, a walk along a path, or an ability aimed at a unit
 * or a point. AsString renders whichever of these applies into a shared StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Controller.Game.AI;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using UnityEngine;

namespace Elrizo.Legends.Controller.Game
{
    /// <summary>
    /// Fills one of four roles, chosen in AsString in this order: passTurn, then a non-null path,
    /// then a non-null target, and otherwise a point at targetPosition.
    /// </summary>
    public struct AIActionCandidate
    {
        public string name;
        public MoveAndSkillInterface activityInterface;
        public MoveAndSkillController activityController;
        public Unit target;
        public Vector3 targetPosition;
        public float rank;
        public float utility;
        public bool passTurn;

        public List<HexGridItem<GameHexGridItemData>> path;
        public Legends.Model.Game.Units.Path pathNew;

        public AIUtilityDebugAction debug;
        public string comment;

        /// <summary>
        /// A default struct would have rank 0, so the rank of -1 set here lets an unranked
        /// candidate be told apart from one ranked 0.
        /// </summary>
        public static AIActionCandidate Create()
        {
            var test = new AIActionCandidate();
            test.rank = -1;
            test.utility = 0;
            test.passTurn = false;
            test.path = null;

            return test;
        }

        /// <summary>
        /// Appends to the caller's builder rather than returning a string, so many candidates can
        /// share one buffer. The unit-target and point-target branches read
        /// activityInterface.AbilityInstance, so those candidates need activityInterface set.
        /// </summary>
        public void AsString(StringBuilder builder)
        {
            if (passTurn)
            {
                builder.AppendFormat("rank:{0} - utility:{1} - PASSTURN", rank, utility);
                return;
            }

            if (path != null)
            {
                builder.AppendFormat("rank:{0} - utility:{1} - Walk = {2}", rank, utility, comment);
                return;
            }

            if (target != null)
            {
                builder.AppendFormat("rank:{0} - utility:{1} - UnitTarget: {2}, {3}", rank, utility, target, activityInterface.AbilityInstance.AbilityId);
            }
            else
            {
                builder.AppendFormat("rank:{0} - utility:{1} - PointTarget: {2}, {3}", rank, utility, targetPosition, activityInterface.AbilityInstance.AbilityId);
            }
        }
    }
    
    public class AIEvaluationLog
    {
        public Unit unit;
        public List<AIActionCandidate> candidates;
        public int selected;
        public int turn;
        public int actionNumber;
    }
}
