using System;
using System.Collections.Generic;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;

namespace Elrizo.Legends.Model.Game.Units.ActivityInterfaces
{
    public class BaseActivityInterface : ActivityInterface
    {

        protected AbilityInstance abilityInstance;

        private UnitFilter targetFilter;  // to filter targets
        private UnitFilter affectedFilter;  // to filter targets on aoe


        public BaseActivityInterface(AbilityInstance abilityInstance)
        {
            this.abilityInstance = abilityInstance;


            // Point-target abilities get no target filter. Methods that use targetFilter without a
            // null check must not be called for them.
            if (TargetsUnits)
            {
                targetFilter = CreateTargetFilter();
            }

            if (IsAOE)
            {
                // The affected filter only exists for AOE abilities. GetAffectedTargets returns
                // early when IsAOE is false, before touching it.
                affectedFilter = CreateAffectedFilter();
            }
        }

        public bool CanExecute()
        {
            return abilityInstance.CanExecute;
        }


        ///<summary>Custo do AP da habilidade</summary>
        public int APCost
        {
            get
            {
                return abilityInstance.AbilityAPCost;
            }
        }
        
        ///<summary>Range da habilidade</summary>
        public float CastRange
        {
            get
            {
                return abilityInstance.AbilityCastRange;
            }
        }

        ///<summary>Range da Area de Efeito da Habilidade (quando dor aplicar)</summary>
        public float AOERange
        {
            get
            {
                return abilityInstance.AbilityAOERange;
            }
        }

        ///<summary>Se a habilidade atinge unidades ou um ponto</summary>
        public bool TargetsUnits
        {
            get
            {
                // A Habilidade atinge Unidades se não atinge o ponto
                return !abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.POINT_TARGET);
            }
        }


        


        ///<summary>Verifica se a Unidade é válida para o Alvo</summary>
        public bool IsPossibleTarget(Unit Unit)
        {
            // With no target filter, that is for point-target abilities, no unit is a possible
            // target.
            return (targetFilter != null) ? targetFilter.PassesFilter(Unit) : false;
        }

        public bool IsPossibleTargetIgnoringPosition(Unit unit)
        {
            return targetFilter.PassesFilterIgnoringPosition(unit);
        }

        public bool IsPossibleTarget(Vector2 point)
        {
            Vector2 direction = point - abilityInstance.Owner.position;

            // The perspective is undone before measuring, so range is compared in ground space,
            // not in screen space.
            direction = direction.UndoGamePerspective();

            // The range test is strictly less than, so a point at exactly the cast range is
            // rejected.
            if (!(direction.magnitude < abilityInstance.AbilityCastRange))
                return false;

            if (abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.NEEDS_CLEAR_TERRAIN))
            {
                if (!PathfindingUtil.Inst.IsNodeWalkable(point))
                    return false;
            }

            return true;
        }

        ///<summary>Filtra a lista de unidades disponíveis para obter os válidos para o alvo.</summary>
        public List<Unit> GetValidTargets(List<Unit> candidates)
        {
            return targetFilter.Filter(candidates);
        }

        ///<summary>Filtra a lista de unidades igorando o range</summary>
        public List<Unit> GetValidTargetsIgnoringRange(List<Unit> candidates)
        {
            int bkpRange = targetFilter.Range;
            // The range is widened temporarily on the shared filter and restored afterwards. An
            // exception inside Filter would leave it at MaxValue.
            targetFilter.Range = Int32.MaxValue;
            var result = targetFilter.Filter(candidates);
            targetFilter.Range = bkpRange;

            return result;
        }
        
        ///<summary>Filtra a lista de unidades disponíveis para obter os válidos para o AOE.</summary>
        public List<Unit> GetAffectedTargets(Unit selectedTarget, List<Unit> candidates)
        {
            if (!IsAOE)
            {
                List<Unit> unitList = new List<Unit>();
                // A non-AOE ability affects only the chosen target, even if that target is null.
                unitList.Add(selectedTarget);
                return unitList;
            }

            Vector2 center;

            // Para sinalizar que o AOE é em cima do próprio caster precisamos ter 2 variáveis. Um controlando o Kind e outro o CenterOnCaster. Eu coloquei uma opção 
            // que controla se o centro está no caster ou não. No entanto, as CSVs que existem que usam AOEKind = 0 e não seria possível diferenciar o caso em que NÃO está 
            // centrado no caster (e que depois ficando sem parâmetros para centrar no selectedTarget). Por esse motivo o if abaixo verifica além de CenteredOnCaster também o Kind.
            if (abilityInstance.AbilityAOECenterOnCaster && abilityInstance.AbilityAOEKind == 0)
                center = this.Owner.position;
            else 
                center = selectedTarget.position;

            affectedFilter.SetCenter(center);
            // The source is always the caster, even when the centre is the target. The filter may
            // use it for directional shapes.
            affectedFilter.Source = Owner.position;
            return affectedFilter.Filter(candidates);
        }


        ///<summary>Filtra unidades baseado em um ponto e acha os válidos para o AOE.</summary>
        public List<Unit> GetAffectedTargets(Vector3 targetPosition, List<Unit> candidates)
        {
            if (!IsAOE)
            {
                // A point-targeted non-AOE ability affects no units.
                return new List<Unit>();
            }

            Vector3 center;

            // Para sinalizar que o AOE é em cima do próprio caster precisamos ter 2 variáveis. Um controlando o Kind e outro o CenterOnCaster. Eu coloquei uma opção 
            // que controla se o centro está no caster ou não. No entanto, as CSVs que existem que usam AOEKind = 0 e não seria possível diferenciar o caso em que NÃO está 
            // centrado no caster (e que depois ficando sem parâmetros para centrar no selectedTarget). Por esse motivo o if abaixo verifica além de CenteredOnCaster também o Kind.
            if (abilityInstance.AbilityAOECenterOnCaster && abilityInstance.AbilityAOEKind == 0)
                center = Owner.position;
            else
                center = targetPosition;

            affectedFilter.SetCenter(center);
            affectedFilter.Source = Owner.position;
            return affectedFilter.Filter(candidates);
        }

        ///<summary>Verifica se é uma habilidade em área de efeito</summary>
        public bool IsAOE
        {
            get
            {
                return abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.AOE);
            }
        }
        

        ///<summary>Verifica se é uma habilidade de melee</summary>
        ///<note>Unidades com projeteis de ataques muito pequenos mas com hitboxes maiores que as de front line
        /// devem ter seus inimigos selecionados para ataque quando lançam projétil e não quando o projétil atinge
        /// a hitbox.
        /// Este método deve ser usado para identificar esse tipo de unidade.</note>
        public bool IsMelee
        {
            get
            {
                return abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.MELEE);
            }
        }

        ///<summary>Verifica se é uma habilidade nao dano</summary>
        public bool IsPositiveEffect
        {
            get
            {
                return abilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.POSITIVE_EFFECT);
            }
        }


        //return aoe information for later calculating
        public AOEInfo GetAOEInfo()
        {
            // For a non-AOE ability only isAOE is set. The other fields keep their default zero or
            // false values.
            AOEInfo aoeInfo = default(AOEInfo);

            aoeInfo.isAOE = IsAOE;
            if (aoeInfo.isAOE)
            {
                aoeInfo.kind = abilityInstance.AbilityAOEKind;
                aoeInfo.range = abilityInstance.AbilityAOERange;
                aoeInfo.width = abilityInstance.AbilityAOEWidth;
                aoeInfo.centerOnCaster = abilityInstance.AbilityAOECenterOnCaster;
            }

            return aoeInfo;
        }


        ///<summary>Filtro criado para as unidades que podem ser selecionadas</summary>
        public UnitFilter CreateTargetFilter()
        {
            UnitFilter filter = new UnitFilter
            {
                TeamFilter = abilityInstance.AbilityTeamFilter,
                Range = Mathf.RoundToInt(abilityInstance.AbilityCastRange),
                MinRange = Mathf.RoundToInt(abilityInstance.AbilityCastMinRange),
                ReferenceTeam = abilityInstance.Owner.unitGroup,
                UnitFilterFlags = abilityInstance.AbilityTargetFilterFlags,
                customFilter = abilityInstance.AbilityCustomTargetFilter
            };
            // The target filter is centred on the owner unit itself, while GetAffectedTargets
            // centres the AOE on a position.
            filter.SetCenter(abilityInstance.Owner);
            return filter;
        }



        ///<summary>Filtro criado para as unidades que são atingidas pelo AOE. E nao são automaticamente selecionadas</summary>
        public UnitFilter CreateAffectedFilter()
        {
            UnitFilter filter = new UnitFilter();

            filter.TeamFilter = abilityInstance.AbilityAOETeamFilter;
            filter.Range = Mathf.RoundToInt(abilityInstance.AbilityAOERange);
            filter.MinRange = Mathf.RoundToInt(abilityInstance.AbilityAOEMinRange);
            filter.ReferenceTeam = abilityInstance.Owner.unitGroup;
            filter.Width = abilityInstance.AbilityAOEWidth;
            filter.Kind = abilityInstance.AbilityAOEKind;

            if (!abilityInstance.AbilityAOEAffectsCaster)
            {
                // Leaving ExcludedUnits null when the caster is affected lets a projectile using
                // this filter create its own list.
                filter.ExcludedUnits = new List<Unit>();
                filter.ExcludedUnits.Add(Owner);
            }

            filter.customFilter = abilityInstance.AbilityAOECustomTargetFilter;
            return filter;
        }

        public void SetCenter(Vector2 position)
        {
            // This throws for point-target abilities, because they have no target filter.
            targetFilter.SetCenter(position);
        }


        public Unit Owner
        {
            get
            {
                return abilityInstance.Owner;
            }
        }

       

    }
}
