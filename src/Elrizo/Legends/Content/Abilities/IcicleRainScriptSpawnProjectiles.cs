/*
 * Schedules a rain of icicle projectiles over random points around a target. For each projectile
 * it samples a point in a disc of AOERadius around Target, warped by the game perspective. It
 * retries while that point lies closer than MinDistance to an earlier accepted point, measuring
 * the distance with the perspective undone. Each point then gets a projectile launched from above
 * it, created by a delayed callback after a random delay so the icicles land staggered.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Content.Abilities
{
	public class IcicleRainScriptSpawnProjectiles : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;

		public IcicleRainScriptSpawnProjectiles(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context)
		{
			Unit source = (Unit) attributes["Source"].GetObject(context);
			Vector3 target = (Vector3) attributes["Target"].GetObject(context);
			// The defaults are 10 projectiles, radius 0 and minimum distance 0. With radius 0
			// every icicle lands on Target. With minimum distance 0 the first sample is always
			// accepted, because no distance is below 0.
			int cantProjectiles = attributes.GetInt("CantProjectiles", context, 10);
			float AOERadius = attributes.GetFloat("AOERadius", context, 0f);
			float minDistance = attributes.GetFloat("MinDistance", context, 0f);
			string model = "IcelanceProjectile";
			AbilityInstance ability = (AbilityInstance) attributes["Ability"].GetObject(context);
		
			List<Vector3> icicles = new List<Vector3>();
			for (int i = 0; i < cantProjectiles; i++)
			{
				
				int tries = 0;
				Vector3 positionToTarget;
				// Each icicle gets up to 11 samples: tries runs from 0 through 10, and the loop
				// ends when it reaches 11. If every sample fails, the last one is still used, so
				// MinDistance is only a best effort.
				do
				{
					var unitCircle = Random.insideUnitCircle * AOERadius;
					var randomPosition = unitCircle.ApplyGamePerspective();
					positionToTarget = target + (Vector3)randomPosition;
					

					bool validForPosition = true;
					for (int etiketeIndex = 0; etiketeIndex < icicles.Count; etiketeIndex++)
					{
						var etiketePosition = icicles[etiketeIndex];
						var distance = (positionToTarget - etiketePosition).UndoGamePerspective().magnitude;
						if (distance < minDistance)
						{
							validForPosition = false;
							break;
						}
					}
					
					if (validForPosition)
					{
						break;
					}

					tries++;
					
				}while (tries <= 10);
				
				Debug.LogFormat("Spawned Icicle using {0} tries", tries);

				icicles.Add(positionToTarget);

				// The integer Random.Range overload excludes its maximum, so the x shift is -2,
				// -1, 0 or 1. The start point sits 5 units further along z than the landing point.
				Vector3 projSource = positionToTarget + new Vector3( Random.Range(-2,2), 0, 5 );
				
				var paramsContext = new AbilityContext();
				var delay = UnityEngine.Random.Range(0f, 1f);
				
				// positionToTarget and projSource are declared inside the loop body, so each
				// callback captures its own icicle's values. Each projectile also gets its own
				// empty context, and the delay is a float from 0 to 1.
				Stage.instance.delayedActions.Add( new DelayedActionInstanceCallback(delay, () => {
					var projectile = new Projectile(projSource, positionToTarget, ability, null, null, null, null,
						paramsContext, model, new Vector3(0,0,0), false);
						
					Stage.instance.AddEntity(projectile);
				}));
				
			}

		}

		public  static ParseConfig GetParseConfig()
		{
			return new ParseConfig()
			{
				type = typeof(IcicleRainScriptSpawnProjectiles),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{	
					{"Source", new ParseConfig()
					{
						kind = ExpressionKind.GENERIC_EXPRESSION,
						defaultValue = "%SOURCE"
					}},
					{
						"Target", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_EXPRESSION
						}
					},
					{
						"CantProjectiles", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_EXPRESSION
						}
					},
					{
					"Ability", new ParseConfig()
					{
						kind = ExpressionKind.GENERIC_EXPRESSION,
						defaultValue = "%ABILITY"
					}},
					{
						"AOERadius", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_EXPRESSION
						}
					},
					{
						"MinDistance", new ParseConfig()
						{
							kind = ExpressionKind.GENERIC_EXPRESSION
						}
					},
				}
			};

		}
	}
}
