/*
 * Projectile entity that carries an ability or a modifier from a start point toward a target unit
 * or position. Each Update reports the view's position and the target position to the stage's turn
 * action controller. When a unit filter is supplied, UpdateTransformData checks the stage's units
 * against it on every call and reports the first one that passes as a hit. DestinationReached
 * reports a hit or a miss only when there is no filter, then always reports arrival. Every event
 * goes to the ability if there is one, otherwise to the modifier, with a cloned, read-only
 * context.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Game.Projectiles;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Projectiles
{
    public class Projectile : Entity
    {
        public string kind;
        public Unit target;

        public Vector3 startPosition;
        public Vector3 targetPosition;

        public readonly AbilityInstance ability;
        public readonly ModifierInstance modifier;
        public AbilityContext dataContext = new AbilityContext();

        public string sourceAttach;
        public string targetAttach;

        public ProjectileViewComponent view;

        public Vector3 initialVelocity;
        private readonly AbilityContext paramsContext;

        public bool finishTravel;

        private readonly UnitFilter unitFilter;
        /// <summary>
        /// Lower bound of the progress window handed to the filter. It starts at 0.
        /// </summary>
        private float lastT;

        private Vector3 cachedPosition;
        private Vector3 cachedDirection;

        public bool missed;

        private List<Unit> tmpUnitList;

        public Projectile(Vector3 start, Vector3 end, AbilityInstance ability, ModifierInstance modifier,
            Unit target, UnitFilter unitTargetFilter, string targetAttach,
            AbilityContext paramsContext, string model, Vector3 initialVelocity, bool missed)
        {
            startPosition = start;
            targetPosition = end;
            this.ability = ability;
            this.modifier = modifier;
            this.target = target;
            kind = model;
            this.paramsContext = paramsContext;
            this.targetAttach = targetAttach;
            finishTravel = false;

            unitFilter = unitTargetFilter;
            if (unitFilter != null)
            {
                // Preallocated to the stage's unit-list capacity and cleared on each
                // UpdateTransformData call, so checking units does not build a new list every
                // frame.
                tmpUnitList = new List<Unit>(Stage.instance.units.Capacity);
                // The filter object is shared and changed here. Hit units are added to its
                // exclusion list at 507, so that list must exist.
                if (unitFilter.ExcludedUnits == null)
                    unitFilter.ExcludedUnits = new List<Unit>();
            }
            
            lastT = 0;

            this.initialVelocity = initialVelocity;
            this.missed = missed;
        }

        public override void Update()
        {
            Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo()
            {
                position = view.transform.position,
                type = TurnActionController.TickInfoType.Projectile,
                referenceGameobject = view.gameObject
            });

            Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo()
            {
                position = targetPosition,
                type = TurnActionController.TickInfoType.Target,
                referenceGameobject = view.gameObject
            });
        }

        public void Start()
        {
        }

        public virtual void UpdateTransformData(Vector3 localPosition, Vector3 direction, float T)
        {
            cachedPosition = localPosition;
            cachedDirection = direction;

            if (unitFilter != null)
            {
                // The filter receives the progress interval from lastT to the current T, along
                // with the exclusion list.
                unitFilter.MinT = lastT;
                unitFilter.MaxT = T;

                tmpUnitList.Clear();
                tmpUnitList.AddRange(Stage.instance.units);
                // Units are checked nearest-to-start first, so when several pass the filter in the
                // same call, the one closest to the launch point is hit first.
                var tmpUnits = tmpUnitList.OrderBy(unit => Vector2.Distance(unit.position, startPosition));
                foreach (Unit unit in tmpUnits)
                {
                    if (unitFilter.PassesFilter(unit))
                    {
                        // Excluding the hit unit keeps later calls from reporting the same unit
                        // again.
                        unitFilter.ExcludedUnits.Add(unit);
                        finishTravel = true;

                        SendEvent("OnProjectileHitUnit", "OnProjectileHitUnit", unit);

                        // The event handlers get this projectile through the context. If one
                        // clears finishTravel, the loop continues to further units. Otherwise the
                        // projectile is removed after its first hit.
                        if (finishTravel == true) {
                            remove = true;
                            return;
                        }
                    }
                }
            }
        }

        private void SendEvent(string abilityEvent, string modifierEvent, object theTarget)
        {
            AbilityContext context = CreateContext(theTarget);

            if (ability != null) ability.OnEvent(abilityEvent, context);
            else modifier.OnEvent(modifierEvent, context);
        }

        public virtual void DestinationReached()
        {
            finishTravel = true;
            // The event target is the unit if one was set, otherwise the boxed target position.
            var target = this.target != null ? this.target : (object)targetPosition;
            // With a filter, hits were already reported in flight, so no hit or miss is sent on
            // arrival.
            if (unitFilter == null)
            {
                if (missed) SendEvent("OnProjectileMissedUnit", "OnProjectileMissedUnit", target);
                else SendEvent("OnProjectileHitUnit", "OnProjectileHitUnit", target);
            }

            SendEvent("OnProjectileDestinationReached", "OnProjectileDestinationReached", target);
            remove = true;
        }

        public AbilityContext CreateContext(object theTarget)
        {
            // A clone keeps the per-event keys out of the shared paramsContext. It is made
            // read-only only after those keys are set.
            AbilityContext context = paramsContext.Clone();
            
            context.SetObject("projectile", this);
            // Ability handlers read the target under "TARGET", and modifier handlers under
            // "projectileTarget".
            context.SetObject(ability != null ? "TARGET" : "projectileTarget", theTarget);
            context.SetObject("projectileOrigin", startPosition);
            context.SetObject("projectilePosition", cachedPosition);
            context.ReadOnly = true;

            return context;
        }

        public Vector3 CachedPosition
        {
            get { return cachedPosition; }
        }

        public Vector3 CachedDirection
        {
            get { return cachedDirection; }
        }
    }
}
