using System.Collections.Generic;
using System.Text;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

/// <summary>
/// Lazily created singleton that collects typed combat events and renders them as text in Log.
/// </summary>
public class CombatLog
{
    /// <summary>
    /// Starts with capacity for 1000 lines and grows past that.
    /// </summary>
    private List<CombatLogLine> logLines = new List<CombatLogLine>(1000);
    private int turnNumber = 0;

    static CombatLog instanceInternal;

    public static CombatLog instance
    {
        get
        {
            // Assigning null through the setter resets the log; the next read creates a fresh one.
            if (instanceInternal == null)
                instanceInternal = new CombatLog();
            return instanceInternal;
        }
        set
        {
            instanceInternal = value;
        }
    }

    [System.Serializable]
    public enum CombatLogLineType
    {
        SPAWNED,
        DEATH,
        DAMAGE,
        MODIFIER_ADD,
        MODIFIER_REMOVE,
        MODIFIER_REFRESH,
        ABILITY,
        GAME_STATE
    }

    /// <summary>
    /// Field meaning depends on type, e.g. for DAMAGE float1 is damage, float2/float3 health before
    /// and after, float4 broken armor.
    /// </summary>
    public struct CombatLogLine
    {
        public CombatLogLineType type;
        public int turnNumber;
        public string string1;
        public string string2;
        public string string3;
        public long long1;
        public long long2;
        public float float1;
        public float float2;
        public float float3;
        public float float4;
    }

    public void ReportUnitSpawned(Unit unitSpawned, string inflictor)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.SPAWNED;
        line.string1 = unitSpawned.UnitIdentifier;
        line.string2 = inflictor;
        // Stamped with the turn current at report time; TurnEnded advances it.
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportUnitDeath(Unit unitKilled, Unit unitKiller, string inflictor)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.DEATH;
        line.string1 = unitKilled.UnitIdentifier;
        // A null killer is stored as "[null]".
        line.string2 = unitKiller != null ? unitKiller.UnitIdentifier : "[null]";
        line.string3 = inflictor;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportDamage(Unit source, Unit target, float damage, DamageType damageType, float preHealth, float postHealth, float brokenArmor, string inflictor)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.DAMAGE;
        line.string1 = source.UnitIdentifier;
        line.string2 = target.UnitIdentifier;
        line.float1 = damage;
        // The damage type is stored as its numeric value and cast back in Log.
        line.long1 = (long)damageType;
        line.float2 = preHealth;
        line.float3 = postHealth;
        line.float4 = brokenArmor;
        line.string3 = inflictor;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportModifierAdded(Unit affectedUnit, string modifierId, string inflictor)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.MODIFIER_ADD;
        line.string1 = affectedUnit.UnitIdentifier;
        line.string2 = modifierId;
        line.string3 = inflictor;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportModifierRemoved(Unit affectedUnit, string modifierId)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.MODIFIER_REMOVE;
        line.string1 = affectedUnit.UnitIdentifier;
        line.string2 = modifierId;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportModifierRefreshed(Unit affectedUnit, string modifierId, string inflictor)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.MODIFIER_REFRESH;
        line.string1 = affectedUnit.UnitIdentifier;
        line.string2 = modifierId;
        line.string3 = inflictor;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public void ReportAbilityUsed(Unit unit, string ability)
    {
        var line = new CombatLogLine();
        line.type = CombatLogLineType.ABILITY;
        line.string1 = unit.UnitIdentifier;
        line.string2 = ability;
        line.turnNumber = turnNumber;

        logLines.Add(line);
    }

    public string Log()
    {
        var stringBuilder = new StringBuilder();
        foreach (var logLine in logLines)
        {
            stringBuilder.AppendFormat("Turn: {0} - ", logLine.turnNumber);
            switch (logLine.type)
            {
                case CombatLogLineType.SPAWNED:
                    {
                        stringBuilder.AppendFormat("Unit: {0} was spawned by {1}\n", logLine.string1, logLine.string2);
                        break;
                    }
                case CombatLogLineType.DEATH:
                    {
                        stringBuilder.AppendFormat("Unit: {0} was killed by {1} with {2}\n", logLine.string1, logLine.string2, logLine.string3);
                        break;
                    }
                case CombatLogLineType.DAMAGE:
                    {
                        stringBuilder.AppendFormat("Unit: {0} hit {1} for {2} {3} ({4} - {5}) (brokenArmor:{6}) with {7}\n", logLine.string1, logLine.string2, logLine.float1, (DamageType)logLine.long1, logLine.float2, logLine.float3, logLine.float4, logLine.string3);
                        break;
                    }
                case CombatLogLineType.ABILITY:
                    {
                        stringBuilder.AppendFormat("Unit: {0} used ability {1}\n", logLine.string1, logLine.string2);
                        break;
                    }
                case CombatLogLineType.MODIFIER_ADD:
                    {
                        stringBuilder.AppendFormat("Unit: {0} received {1} from {2}\n", logLine.string1, logLine.string2, logLine.string3);
                        break;
                    }
                case CombatLogLineType.MODIFIER_REMOVE:
                    {
                        stringBuilder.AppendFormat("Unit: {0} lost {1} \n", logLine.string1, logLine.string2);
                        break;
                    }
                case CombatLogLineType.MODIFIER_REFRESH:
                    {
                        stringBuilder.AppendFormat("Unit: {0} modifier {1} refreshed from {2}\n", logLine.string1, logLine.string2, logLine.string3);
                        break;
                    }
                // No reporter creates GAME_STATE lines, so they print as not supported.
                default:
                    {
                        stringBuilder.AppendFormat("{0} not supported yet\n", logLine.type);
                        break;
                    }

            }
        }
        var log = stringBuilder.ToString();
        // Each call rebuilds the full text from every line and also writes it to the Unity
        // console; lines are never cleared.
        Debug.Log(log);
        return log;
    }

    public void TurnEnded()
    {
        // Only advances the turn counter; earlier lines keep their turn numbers.
        turnNumber++;
    }
}
