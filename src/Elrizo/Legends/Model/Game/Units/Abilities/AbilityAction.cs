/*
 * Defines a set of ability actions, each built from a dictionary of parsed attribute expressions
 * that it evaluates against an AbilityContext only when Execute runs. A static GetParseConfig on
 * each class describes the attribute names it accepts, their expression kinds, defaults and
 * optional flags, and the type the parser should construct. Several actions start nested actions
 * in child contexts that are read-only and point back to the caller's context as Parent. Others
 * change shared game state through Stage.instance, MetagameManager.instance or MasterAudio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Model;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

using Elrizo.Battlechest.Common.Game;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Encounters;

namespace Elrizo.Legends.Model.Game.Units.Abilities {

    /// <summary>
    /// Plays a named animation on a unit's view, with both the unit and the animation name
    /// evaluated at execution time.
    /// </summary>
    public class PlayAnimationAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public PlayAnimationAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// Animation is turned into a string with ToString, so any object the expression returns
        /// becomes its string form, while Target must evaluate to a Unit or the cast throws.
        /// </summary>
        override public void Execute(AbilityContext context) {
            var animation = attributes["Animation"].GetObject(context).ToString();
            Unit target = (Unit)attributes["Target"].GetObject(context);
            target.unitView.PlayAnimation(animation);
        }

        /// <summary>
        /// Both attributes lack defaults and optional flags, so a definition must supply Target and
        /// Animation for the indexer lookups in Execute to find them.
        /// </summary>
        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (PlayAnimationAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Target", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"Animation", new ParseConfig() { kind = "STRING_EXPRESSION"  }},
                }
            };
        }
    }

    /// <summary>
    /// Plays a sound either on a given unit or through MasterAudio without a unit.
    /// </summary>
    public class PlaySoundAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public PlaySoundAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// When Unit evaluates to a non-null Unit the sound goes through that unit and the method
        /// returns early; otherwise it falls back to MasterAudio.PlaySound with the same name.
        /// </summary>
        override public void Execute(AbilityContext context) {
            var soundName = (string)attributes.GetObject("Sound", context);
            Unit unit = (Unit)attributes.GetObject("Unit", context);
            if (unit != null) {
                unit.PlaySound(soundName);
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySound(soundName);
        }

        /// <summary>
        /// The declaring type comes from reflection on the current method, which gives
        /// PlaySoundAction, the same result typeof would give.
        /// </summary>
        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Unit", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }},
                    {"Sound", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                }
            };
        }
    }

    /// <summary>
    /// Queues an attack on AttackTarget in the queue of the Target unit; Target is the unit that
    /// will carry out the attack.
    /// </summary>
    public class QueueAttackTargetUnit : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public QueueAttackTargetUnit(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// A new QueuedAttackTargetUnitDefinition is built on each execution, so repeated runs
        /// queue separate definitions rather than sharing one object.
        /// </summary>
        override public void Execute(AbilityContext context) {
            var target = (Unit)attributes["Target"].GetObject(context);
            var attackTarget = (Unit)attributes["AttackTarget"].GetObject(context);
            var abilityDefinition = new Elrizo.Legends.Model.Game.Units.QueuedAbilities.QueuedAttackTargetUnitDefinition();
            abilityDefinition.target = attackTarget;
            target.QueueAbilityDefinition(abilityDefinition);
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (QueueAttackTargetUnit),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Target", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"AttackTarget", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                }
            };
        }
    }

    /// <summary>
    /// Records a cinematic name on the current encounter so it can be played later, and checks that
    /// the name exists unless marked optional.
    /// </summary>
    public class QueueCinematicAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public QueueCinematicAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// Optional passes through Util.FloatToBool and defaults to "0" in the parse config. When
        /// the lookup returns null and Optional is false, this throws before anything is stored.
        /// When Optional is true the name is stored on queueCinematic even though the encounter
        /// does not know it.
        /// </summary>
        override public void Execute(AbilityContext context) {
            string cinematicName = (string)attributes["Cinematic"].GetObject(context);
            bool optional = Util.FloatToBool(attributes["Optional"].GetFloat(context));
            // The encounter comes from the MetagameManager singleton rather than from the context,
            // so this action acts on whichever encounter is currently loaded.
            EncounterLogic encounter = MetagameManager.instance.EncounterManager.EncounterLogic;
            if (encounter.GetCinematic(cinematicName) == null && !optional) {
                throw new System.Exception("Could not find cinematic named " + cinematicName);
            }
            encounter.queueCinematic = cinematicName;
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Cinematic", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"Optional", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                }
            };
        }
    }

    /// <summary>
    /// Removes modifiers from a unit either by name or by tag.
    /// </summary>
    public class RemoveModifierAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public RemoveModifierAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// ModifierName takes precedence: if it is non-null, the tag is ignored even when given.
        /// </summary>
        override public void Execute(AbilityContext context) {
            string modifierName = (string)attributes.GetObject("ModifierName", context);
            string modifierTag = (string)attributes.GetObject("ModifierTag", context);
            var target = (Unit)attributes["Target"].GetObject(context);
            bool applyToLastOnly = Util.FloatToBool(attributes["Last"].GetFloat(context));

            if (modifierName != null) {
                // RemoveAllMatchingName is read only on the name branch. When it is true, Last is
                // ignored and every modifier with that id is removed; otherwise one removal
                // happens, and Last is passed along as applyToLastOnly.
                bool removeAllMatchingName = Util.FloatToBool(attributes["RemoveAllMatchingName"].GetFloat(context));
                if (removeAllMatchingName) {
                    target.RemoveAllModifierWithId(modifierName);
                }
                else {
                    target.RemoveModifier(modifierName, applyToLastOnly);
                }
            }
            else if (modifierTag != null) {
                // The tag branch has no counterpart to Last or RemoveAllMatchingName; both values
                // are read but not used here.
                target.RemoveModifierByTag(modifierTag);
            }
            else {
                // Both ModifierName and ModifierTag are optional in the parse config, so a
                // definition that gives neither parses and then fails here when it runs.
                throw new Exception("RemoveModifier needs either the modifierName or the tag to be used");
            }
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (RemoveModifierAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Target", new ParseConfig() { kind = "GENERIC_EXPRESSION"}},
                    {"ModifierName", new ParseConfig() { kind = "STRING_EXPRESSION", optional = true }},
                    {"ModifierTag", new ParseConfig() { kind = "STRING_EXPRESSION", optional = true }},
                    {"RemoveAllMatchingName", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                    {"Last", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                }
            };
        }
    }

    /// <summary>
    /// Removes an animation override from a unit's master animation controller, identified by the
    /// base animation id and the override id.
    /// </summary>
    public class RemoveOverrideAnimationAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public RemoveOverrideAnimationAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        override public void Execute(AbilityContext context) {
            // Both ids go through ToString, matching their STRING_EXPRESSION kind in the parse
            // config.
            var baseAnimationId = attributes["BaseAnimationId"].GetObject(context).ToString();
            var overrideId = attributes["OverrideId"].GetObject(context).ToString();
            Unit target = (Unit)attributes["Target"].GetObject(context);
            target.unitView.masterAnimationController.RemoveOverrideAnimation(baseAnimationId, overrideId);
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Target", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"BaseAnimationId", new ParseConfig() { kind = "STRING_EXPRESSION"  }},
                    {"OverrideId", new ParseConfig() { kind = "STRING_EXPRESSION"  }},
                }
            };
        }
    }

    /// <summary>
    /// Creates a new unit from a named definition at a position, sets it up, adds it to the stage,
    /// runs the OnSpawn actions for it and announces the spawn globally.
    /// </summary>
    public class SpawnUnitAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public SpawnUnitAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// All attributes are evaluated before any unit is created, so an evaluation or cast
        /// failure leaves the stage unchanged. The unit definition lookup below is the last check
        /// that can throw before the unit exists.
        /// </summary>
        override public void Execute(AbilityContext context) {
            string unitName = (string)attributes["UnitName"].GetObject(context);
            Vector3 position = (Vector3)attributes["Position"].GetObject(context);
            var onSpawnActions = (List<AbilityAction>)attributes.GetObject("OnSpawn", context);
            // UnitGroup is evaluated as an int and cast to the enum, so the expression must give
            // the underlying numeric value of the group.
            UnitGroup unitGroup = (UnitGroup)attributes["UnitGroup"].GetInt(context);
            // IsAI has no default in the parse config; the fallback of 1 passed here makes a
            // spawned unit AI-controlled unless the definition gives another number, and any value
            // other than exactly 1 means not AI.
            bool isAI = attributes.GetInt("IsAI", context, 1) == 1;
            bool isFlipped = Util.FloatToBool(attributes.GetFloat("IsFlipped", context, 0));
            string nick = (string)attributes.GetObject("Nick", context);
            var inheritsInitiative = Util.FloatToBool(attributes.GetInt("InheritsInitiative", context, 0));
            var addToInitiativeOrder = attributes.GetFloat("AddToInitiativeOrder", context, 0);
            // The range is rounded to the nearest int, for example 1.6 becomes 2 and 0.4 becomes
            // 0, and a result of 0 or less skips the free-hex search.
            int findFreeHexaInRange = Mathf.RoundToInt(attributes.GetFloat("FindFreeHexaInRange", context, 0));
            var tmpStates = (List<string>)attributes.GetObject("TmpStates", context);
            var cinematicIds = (List<string>)attributes.GetObject("CinematicIds", context);
            // The fallback of 0 matters because TmpStatesDuration is optional without a default;
            // with 0 the temporary states below are never enabled.
            var tmpStatesDuration = attributes.GetFloat("TmpStatesDuration", context, 0);

            UnitDefinition unitDefinition = UnityDefinitionsParser.instance.GetDefinition(unitName);
            if (unitDefinition == null) {
                throw new Exception("Could not find unitDefinition: " + unitName);
            }
            Vector3 spawnPoint = position;
            if (findFreeHexaInRange > 0) {
                // The search centres on the hex under the requested position. Hexes in the flat
                // range are filtered to active, obstacle-free, passable ones and ordered by hex
                // distance from the centre, so the nearest qualifying hex wins, which can be the
                // centre itself.
                var positionHex = Stage.instance.board.PointToHexItem((Point)position);
                var spawnHex = Stage.instance.board.HexGrid.GetHexsInRangeFlat(positionHex, findFreeHexaInRange, (item) => item.isActive)
                    .Where(hex => hex.isActive && !hex.data.hasObstacle && hex.data.isPassable)
                    .OrderBy(item => HexCoord.Distance(item.coord, positionHex.coord))
                    .FirstOrDefault();
                // If no hex qualifies, spawnPoint keeps the raw position given, so the unit may
                // still be placed on a blocked hex.
                if (spawnHex != null) {
                    spawnPoint = (Vector3)spawnHex.data.position;
                }

            }
            // The unit is built with an empty string and UnitClass.Generic. It always gets the
            // SUMMONED state, and its grid item is taken from the final spawn point, not the
            // requested one.
            var unit = new Unit(spawnPoint, isFlipped, "", UnitClass.Generic, unitGroup, unitDefinition);
            unit.isAI = isAI;
            unit.states.Enable("SUMMONED");
            unit.HexGridItem = Stage.instance.board.PointToHexItem((Point)spawnPoint);
            // Nick replaces CodeName only when supplied; otherwise the name set by the constructor
            // stays.
            if (nick != null) {
                unit.CodeName = nick;
            }
            if (inheritsInitiative) {
                unit.states.Enable("INHERITS_INITIATIVE");
            }
            // Temporary states need both a list and a positive duration. They are enabled at once,
            // and a delayed callback on the stage disables the same states once the duration has
            // passed, working on the captured unit and list.
            if (tmpStates != null && tmpStatesDuration > 0) {
                foreach (var state in tmpStates) {
                    unit.states.Enable(state);
                }
                Stage.instance.delayedActions.Add(new DelayedActionInstanceCallback(tmpStatesDuration, () => {
                    foreach (var state in tmpStates) {
                        unit.states.Disable(state);
                    }
                }));
            }
            // addToInitiativeOrder is written as a stat on every spawn, so with the default it is
            // explicitly set to 0.
            unit.stats.SetStatValue("addToInitiativeOrder", addToInitiativeOrder);
            if (cinematicIds != null) {
                foreach (var cinematicId in cinematicIds) {
                    unit.AddCinematicId(cinematicId);
                }
            }
            // The unit is registered with the stage before the cinematic-ids component is added to
            // its view and before the OnSpawn actions run, so those actions see a unit that is
            // already on the stage.
            Stage.instance.AddUnit(unit);
            unit.unitView.gameObject.AddComponent<Elrizo.Legends.View.Game.CinematicIds.CinematicIdsUnitComponent>();
            {
                // OnSpawn actions get a read-only child context with UNIT bound to the new unit
                // and the caller's context as Parent. OnSpawn is not optional, and the loop
                // enumerates the list without a null check.
                var onSpawnContext = new AbilityContext();
                onSpawnContext.SetObject("UNIT", unit);
                onSpawnContext.Parent = context;
                onSpawnContext.ReadOnly = true;
                foreach (var action in onSpawnActions) {
                    action.Execute(onSpawnContext);
                }
            }
            {
                // The global event uses a fresh context with no Parent holding only UNIT, and it
                // is broadcast after all OnSpawn actions have finished.
                var evCtxt = new AbilityContext();
                evCtxt.SetObject("UNIT", unit);
                Stage.instance.BroadcastEvent("OnUnitSpawnedGlobal", evCtxt, new string[] { "UNIT" } );
            }
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (SpawnUnitAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"UnitName", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"Position", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"OnSpawn", new ParseConfig() { kind = "ACTION_LIST_EXPRESSION"  }},
                    {"UnitGroup", new ParseConfig() { kind = "GENERIC_EXPRESSION" }},
                    {"IsFlipped", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                    {"IsAI", new ParseConfig() { kind = "GENERIC_EXPRESSION" }},
                    {"InheritsInitiative", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                    {"AddToInitiativeOrder", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                    {"FindFreeHexaInRange", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "0" }},
                    {"Nick", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }},
                    {"TmpStates", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }},
                    {"TmpStatesDuration", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }},
                    {"CinematicIds", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }},
                }
            };
        }

    }

    /// <summary>
    /// Stops every playing instance of the named sound through MasterAudio.
    /// </summary>
    public class StopSoundAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public StopSoundAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        override public void Execute(AbilityContext context) {
            string soundName = (string)attributes.GetObject("Sound", context);
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(soundName);
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Sound", new ParseConfig() { kind = "GENERIC_EXPRESSION"}},
                }
            };
        }
    }

    /// <summary>
    /// Runs a list of actions a set number of times, exposing the iteration index under a
    /// configurable name.
    /// </summary>
    public class TimesAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public TimesAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        /// <summary>
        /// The action list and iterator name are evaluated once before the loop. Each iteration
        /// gets a new read-only context whose Parent is the caller's context. For example, Times 3
        /// with the default name "#index" runs the whole list with #index set to 0, then 1, then 2.
        /// A Times of 0 or below runs nothing.
        /// </summary>
        override public void Execute(AbilityContext context) {
            int times = attributes["Times"].GetInt(context);
            var iterator = (string)attributes["IteratorName"].GetObject(context);
            var timesActions = (List<AbilityAction>)attributes["Actions"].GetObject(context);
            for (var i = 0; i < times; i++) {
                var contextObj = new AbilityContext();
                contextObj.SetInt(iterator, i);
                contextObj.ReadOnly = true;
                contextObj.Parent = context;
                foreach (var action in timesActions) {
                    action.Execute(contextObj);
                }
            }
        }

        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (TimesAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Times", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"Actions", new ParseConfig() { kind = "ACTION_LIST_EXPRESSION" }},
                    {"IteratorName", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "#index"  }}
                }
            };
        }

    }

    /// <summary>
    /// Launches a projectile from a source position towards a target position or unit, optionally
    /// shortening or lengthening the path, attaching a unit filter and carrying a writable
    /// parameter context.
    /// </summary>
    public class TrackingProjectileAction : AbilityAction {
        private IDictionary<string, IExpression> attributes;

        public TrackingProjectileAction(IDictionary<string, IExpression> attributes) {
            this.attributes = attributes;
        }

        override public void Execute(AbilityContext context) {
            bool canMiss;
            Projectile project;
            // SourcePos and TargetPos are cast straight to Vector3, so both must evaluate to a
            // Vector3. InitialVelocity falls back to a zero vector when it is not given.
            Vector3 sourcePos = (Vector3)attributes.GetObject("SourcePos", context);
            Vector3 endPos = (Vector3)attributes.GetObject("TargetPos", context);
            Unit target = (Unit)attributes.GetObject("Target", context);
            string targetAttach = (string)attributes.GetObject("TargetAttach", context);
            string model = (string) attributes["Model"].GetObject(context);
            float distanceToTravel = attributes.GetFloat("DistanceToTravel", context, -1);
            Vector3 initialVelocity = (Vector3)attributes.GetObject("InitialVelocity", context, new Vector3(0, 0, 0));
            UnitFilter targetFilter = null;
            // TargetFilter is built by running the UnitTargetHelper against the current context;
            // without a helper the projectile gets a null filter.
            UnitTargetHelper targetFilterHelper = (UnitTargetHelper)attributes.GetObject("TargetFilter", context);
            if (targetFilterHelper != null) {
                targetFilter = targetFilterHelper.Execute(context);
            }
            // Ability and Modifier default to the expressions "%ABILITY" and "%MODIFIERINSTANCE"
            // in the parse config, so by default they come from the running ability's context.
            AbilityInstance ability = (AbilityInstance)attributes["Ability"].GetObject(context);
            ModifierInstance modifier = (ModifierInstance)attributes["Modifier"].GetObject(context);
            var paramsTypes = (ParamTypesDefinitions)attributes["Params"].GetObject(context);
            // Params are converted into a separate writable context derived from the current one,
            // which the projectile receives instead of the read-only caller context.
            AbilityContext writableContext = ParamsToCurrentAbilityContext.Instantiate(context, paramsTypes);

            // A positive DistanceToTravel replaces the end point with one at that fixed distance
            // from the source along the same direction. The direction is normalized after undoing
            // the game perspective, and the perspective is then applied again to the displacement.
            // For example, a distance of 3 places the end 3 units from the source in that
            // corrected space, whether TargetPos was nearer or farther. The default of -1 leaves
            // TargetPos unchanged.
            if (distanceToTravel > 0) {
                Vector3 targetDir = (endPos - sourcePos).UndoGamePerspective().normalized;
                Vector3 displacement = distanceToTravel * targetDir;
                endPos = sourcePos + displacement.ApplyGamePerspective();
            }
            // The filter centre is set from the end point after the distance adjustment but before
            // the snap to the target's hex below, so a snapped projectile can still have a filter
            // centred on the computed point.
            if (targetFilter != null) {
                targetFilter.SetCenter(endPos);
                targetFilter.Source = (Vector2)sourcePos;
            }

            // canMiss is the negation of the value read from "WillHit". With the default of 1,
            // canMiss is false and the snap below may run. Only a WillHit that converts to false
            // leaves the endpoint as computed.
            canMiss = !Util.FloatToBool(attributes.GetFloat("WillHit", context, 1));
            if (!canMiss && target != null) {
                endPos = (Vector3)target.HexGridItem.data.position;
            }
            // The final argument is canMiss, so the projectile is marked missed exactly when
            // WillHit converts to false, and it does not depend on whether a Target was given.
            project = new Projectile(
                sourcePos, endPos, ability, modifier, target,
                targetFilter, targetAttach, writableContext, model, initialVelocity, canMiss
            );
            // The projectile is handed to the stage as an entity; this action keeps no reference
            // to it after returning.
            Stage.instance.AddEntity(project);
            return;

        }

        /// <summary>
        /// Model defaults to "arrow" and Params to an empty custom parameter expression.
        /// TargetFilter is parsed as a generic object expression whose extra parameter names
        /// UnitTargetHelper, matching the cast in Execute.
        /// </summary>
        public static ParseConfig GetParseConfig() {
            return new ParseConfig() {
                type = typeof (TrackingProjectileAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>() {
                    {"Model", new ParseConfig() { kind = "STRING_EXPRESSION", defaultValue = "arrow"}},
                    {"SourcePos", new ParseConfig() { kind = "GENERIC_EXPRESSION" }},
                    {"TargetPos", new ParseConfig() { kind = "GENERIC_EXPRESSION"  }},
                    {"TargetAttach", new ParseConfig() { kind = "STRING_EXPRESSION", optional = true }},
                    {"Target", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true }},
                    {"InitialVelocity", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true }},
                    {"Ability", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY" }},
                    {"Modifier", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "%MODIFIERINSTANCE" }},
                    {"Params", new ParseConfig() { kind = "CUSTOM_PARAMS_EXPRESSION", defaultValue = ""  }},
                    {"TargetFilter", new ParseConfig() {
                        kind = "GENERIC_OBJECT_EXPRESSION", extraParams = new List<object>() { "UnitTargetHelper" },
                        optional = true
                    }},
                    {"DistanceToTravel", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "-1"  }},
                    {"WillHit", new ParseConfig() { kind = "GENERIC_EXPRESSION", defaultValue = "1"  }},
                    {"MissPosition", new ParseConfig() { kind = "GENERIC_EXPRESSION", optional = true  }}
                }
            };
        }

    }


}
