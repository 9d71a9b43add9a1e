/*
 * Keeps the turn order of a fight as a list of units plus a cursor on the active one. Units added
 * before the fight are collected unsorted; FightStartedHandler then rolls initiative, sorts them
 * and makes the first active. Units added mid-fight are inserted relative to the cursor, and
 * removals step it back. EndTurn moves the cursor on, skipping dead or skipping units. Setup must
 * be called to subscribe to the fight events, and Reset unsubscribes them.
 */
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Utils.Random;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Model.Game
{
    public class NewInitiativeHandler
    {
        /// <summary>
        /// Turn order: list position is the order of turns, wrapping from the end back to 0.
        /// </summary>
        public List<Unit> units = new List<Unit>();
        /// <summary>
        /// Position of the active unit in units; insertions and removals shift it so the same unit
        /// stays active.
        /// </summary>
        public int index = 0;
        private Unit prevActiveUnit = null;
        /// <summary>
        /// While false, added units are simply appended and sorted later by FightStartedHandler.
        /// </summary>
        private bool fightStarted = false;
        /// <summary>
        /// When set, each unit's existing initiative stat is used for sorting without a new roll.
        /// </summary>
        public bool testSkipRandomize = false;

        public NewInitiativeHandler()
        {
        }

        private void FightEndedHandler(FightEnded e)
        {
            this.fightStarted = false;
        }

        public void EntityAddedEventHandler(EntityAddedEvent theEvent)
        {
            if (theEvent.entity is Unit unit)
            {
                if (!fightStarted)
                {
                    units.Add(unit);
                    return;
                }

                // A nonzero value names the unitId this unit must directly follow.
                int forcedAfterUnit = Mathf.RoundToInt(unit.stats.GetStatValue("addToInitiativeForcedAfterUnit", 0f));
                int index;

                if (forcedAfterUnit == 0)
                {
                    bool inheritsInitiative = unit.states.IsOn("INHERITS_INITIATIVE");
                    List<int> possibleIndexes = new List<int>(units.Count);

                    // Candidate slots run from just after the active unit around the list;
                    // inserting at a slot places the new unit before the unit there, so slots
                    // holding INHERITS_INITIATIVE units are left out.
                    for (int i = 1; i < units.Count; ++i)
                    {
                        int ib = (this.index + i) % units.Count;

                        if (!units[ib].states.IsOn("INHERITS_INITIATIVE"))
                        {
                            possibleIndexes.Add(ib);
                        }
                    }

                    // The active slot comes last: a unit inserted there acts just before the
                    // active unit's next turn.
                    possibleIndexes.Add(this.index);

                    float initiativePercent = inheritsInitiative ? 0 : unit.stats.GetStatValue("addToInitiativeOrder", 0f);
                    // The stat picks a fraction of the candidates: with 5 units, cursor 2 and no
                    // flags, candidates are [3,4,0,1,2]; 0.5 gives round(0.5*4)=2, slot 0, so the
                    // unit goes to the front of the list. An inheriting unit uses 0 and acts right
                    // after the active one.
                    int indexRange = Mathf.RoundToInt(initiativePercent * (possibleIndexes.Count - 1));

                    index = possibleIndexes[indexRange];
                }
                else
                {
                    // If no unit has that id, FindIndex gives -1 and the unit is inserted at 0.
                    index = (units.FindIndex(unit1 => unit1.unitId == forcedAfterUnit) + 1) % units.Count;
                }

                units.Insert(index, unit);

                // Inserting at or before the cursor pushes the active unit up one place, so the
                // cursor moves with it.
                if (index <= this.index)
                {
                    ++this.index;
                }
            }
        }

        public void EntityRemovedEventHandler(EntityRemovedEvent theEvent)
        {
            if (theEvent.entity is Unit unit)
            {
                Debug.Log("NewInitiativeEntityRemoved");
                int index = units.IndexOf(unit);
                units.Remove(unit);

                // Removing before the cursor steps it back to keep the same unit active; removing
                // the active unit steps back so the next advance lands on the unit that followed
                // it.
                if (index <= this.index)
                {
                    this.index = GetPrevIndex();
                }
            }
        }

        public void FightStartedHandler(FightStartedEvent theEvent)
        {
            if (!testSkipRandomize)
            {
                var random = MetagameManager.instance.EncounterManager.Random;
                units.ForEach(unit => unit.CalculateInitiative(random));
            }

            // Sorted ascending, so the lowest initiative value takes the first turn.
            units.Sort((x, y) => x.stats.GetStatValue("initiative").CompareTo(y.stats.GetStatValue("initiative")));

            this.fightStarted = true;

            index = 0;

            ActiveUnit.IncreaseTurnCount();
        }

        public void EndTurn()
        {
            prevActiveUnit = ActiveUnit;

            // A unit in REPEAT_TURN keeps the turn unless it is also DEAD.
            if (!ActiveUnit.states.IsOn("REPEAT_TURN")
                || ActiveUnit.states.IsOn("DEAD"))
            {
                AdvanceActiveUnit();

                int count = units.Count + 1; // +1 is extra security, so if all units are skipped, it is not infinite loop
                for (int i = 0; i < count; ++i)
                {
                    // Stops on the first unit that is neither DEAD nor SKIP_TURN.
                    if (!SkippableUnit(ActiveUnit))
                    {
                        break;
                    }

                    AdvanceActiveUnit();
                }
            }
        }

        public bool SkippableUnit(Unit unit)
        {
            return unit.states.IsOn("DEAD") || unit.states.IsOn("SKIP_TURN");
        }

        public void AdvanceActiveUnit()
        {
            index = GetNextIndex();
        }

        /// <summary>
        /// Wraps from the last index to 0; with an empty list the cursor is returned unchanged.
        /// </summary>
        private int GetNextIndex()
        {
            int nextIndex = this.index;

            if (units.Count > 0)
            {
                ++nextIndex;

                if (nextIndex >= units.Count)
                {
                    nextIndex = 0;
                }
            }

            return nextIndex;
        }

        private int GetPrevIndex()
        {
            int prevIndex = this.index;

            if (units.Count > 0)
            {
                --prevIndex;

                if (prevIndex < 0)
                {
                    prevIndex = units.Count - 1;
                }
            }

            return prevIndex;
        }

        public Unit ActiveUnit
        {
            get
            {
                if (units.Count > 0 && this.index < units.Count)
                {
                    return units[index];
                }

                return null;
            }
        }

        public IEnumerable<Unit> UnitsWithVisibleInitiativeFromActive()
        {
            // The enumeration is lazy, so the cursor is read when iteration begins; each unit is
            // visited once in turn order, starting with the active one.
            int activeIndex = index;
            
            int offset = 0;
            while (offset < units.Count)
            {
                Unit unit = units[(activeIndex + offset) % units.Count];

                offset++;

                if (HasVisibleInitaitive(unit))
                {
                    yield return unit;
                }
            }
        }

        public bool HasVisibleInitaitive(Unit unit)
        {
            return !unit.states.IsOn("DEAD") && !unit.states.IsOn("NOT_IN_INITIATIVE_BAR") && !unit.states.IsOn("NOT_IN_INITIATIVE_BAR_VISUAL_ONLY");
        }

        public Unit NextActiveUnit
        {
            get
            {
                if (units.Count > 0)
                {
                    // Returns the next slot even if that unit is dead or skipping, unlike the
                    // search in EndTurn.
                    return units[GetNextIndex()];
                }

                return null;
            }
        }

        public Unit PrevActiveUnit
        {
            get
            {
                // Set by EndTurn to the unit whose turn just ended, even when that unit repeats
                // its turn.
                return this.prevActiveUnit;
            }
        }

        public void RefreshInitiativeOrder()
        {
        }

        public void Setup()
        {
            Events.instance.AddListener<EntityAddedEvent>(EntityAddedEventHandler);
            Events.instance.AddListener<EntityRemovedEvent>(EntityRemovedEventHandler);
            Events.instance.AddListener<FightStartedEvent>(FightStartedHandler);
            Events.instance.AddListener<FightEnded>(FightEndedHandler);
        }

        /// <summary>
        /// Only unsubscribes; the unit list and cursor are kept.
        /// </summary>
        public void Reset()
        {
            Events.instance.RemoveListener<EntityAddedEvent>(EntityAddedEventHandler);
            Events.instance.RemoveListener<EntityRemovedEvent>(EntityRemovedEventHandler);
            Events.instance.RemoveListener<FightStartedEvent>(FightStartedHandler);
            Events.instance.RemoveListener<FightEnded>(FightEndedHandler);
        }
    }
}
