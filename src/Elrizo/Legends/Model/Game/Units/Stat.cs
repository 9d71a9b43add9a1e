/*
 * Keeps named numeric stats for a unit. Each stat has either a fixed base value or an expression
 * evaluated against the same Stats; keyed additive and multiplicative modifiers adjust it, and an
 * ordered list of filters then processes the result. StatModifier bundles per-stat changes under
 * one id, so Stats can apply them together and later undo them by that id. StatHelper turns paired
 * control stats into min/max filters on their target stats, and States keeps reference-counted
 * flags. Only plain base values survive Unity serialization and SimpleClone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units
{
	public class MinMaxFilter : StatFilter
	{
		private float min;
		private float max;

		public MinMaxFilter(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Clamps into [min, max]: with min 0 and max 100, 120 becomes 100 and -5 becomes 0. If min
		/// exceeds max the result is always min, because the outer Max runs last.
		/// </summary>
		public float Filter(float value) => Mathf.Max(Mathf.Min(value, max), min);

	}
	public class Stat
	{
		private Stats parent;

		/// <summary>
		/// Stored as the list passed in, not a copy. AddFilter appends to that same list, so a list
		/// handed to several stats is shared by all of them.
		/// </summary>
		private readonly List<StatFilter> filters;

		private List<KeyValuePair<string, float>> additiveModifiers = new List<KeyValuePair<string, float>>();
		private List<KeyValuePair<string, float>> multiplicativeModifier = new List<KeyValuePair<string, float>>();

		private float baseValue;
		/// <summary>
		/// When set, the base value is recomputed from the expression on every read and baseValue
		/// is ignored.
		/// </summary>
		private IExpression expression;

		public Stat(Stats stats, List<StatFilter> filters)
		{
			this.parent = stats;
			this.filters = filters;
		}

		public Stat(Stats stats,
			float baseValue, List<StatFilter> filters) : this(stats, filters)
		{
			this.baseValue = baseValue;
		}

		public Stat(Stats stats,
			IExpression expression, List<StatFilter> filters) : this(stats, filters)
		{
			this.expression = expression;
		}

		public void AddAdditiveModifier(string modifierKey, float modifier)
		{
			additiveModifiers.Add(new KeyValuePair<string, float>(modifierKey, modifier));
		}

		public void RemoveAdditiveModifier(string modifierKey)
		{
			// Removes every entry with the key, so a key added twice is undone by one call.
			additiveModifiers.RemoveAll(item => item.Key.Equals(modifierKey));
		}

		public void AddMultiplicativeModifier(string modifierKey, float modifier)
		{
			multiplicativeModifier.Add(new KeyValuePair<string, float>(modifierKey, modifier));
		}

		public void RemoveMultiplicativeModifier(string modifierKey)
		{
			multiplicativeModifier.RemoveAll(item => item.Key.Equals(modifierKey));
		}

		public float GetBaseValue()
		{
			// The context resolves names to this Stats' own filtered values, so an expression stat
			// is derived from other stats at the moment it is read.
			if (expression != null)
				return expression.GetFloat(parent.fakeAbilityContext);

			return baseValue;
		}

		public float GetValue()
		{
			float val = GetUnfilteredValue();

			for (int i = 0; i < filters.Count; i++)
			{
				val = filters[i].Filter(val);
			}

			return val;
		}

		public float GetUnfilteredValue()
		{
			// Computes (base + sum of additives) * product of multipliers. For example, base 10
			// with additives +5 and -2 and multipliers 1.5 and 2 gives (10 + 3) * 3 = 39. With no
			// multipliers the product stays 1.
			float ret = GetBaseValue();

			for (var i = 0; i < additiveModifiers.Count; i++)
			{
				ret += additiveModifiers[i].Value;
			}

			float allmults = 1;
			for (var i = 0; i < multiplicativeModifier.Count; i++)
			{
				allmults *= multiplicativeModifier[i].Value;
			}

			ret *= allmults;
			return ret;
		}

		public void SetValue(float value)
		{
			// Expression stats cannot take a base value; OverrideValue turns them into plain stats
			// instead.
			if (expression != null)
			{
				throw new Exception("Can't set base value on stats that are calculated");
			}

			baseValue = value;
		}

		public bool IsExpression => expression != null;
		/// <summary>
		/// Drops the expression for good, turning the stat into a plain one with this base;
		/// modifiers and filters are kept.
		/// </summary>
		public void OverrideValue(float value)
		{
			baseValue = value;
			expression = null;
		}


		public void AddFilter(StatFilter filter)
		{
			filters.Add(filter);
		}

		public List<KeyValuePair<string, float>> DebugAdditiveModifiers => additiveModifiers;
		public List<KeyValuePair<string, float>> DebugMultiplicativeModifier => multiplicativeModifier;
	}

	public class StatHelper
	{
		private class StatFilterData
		{
			public float min = float.MinValue;
			public float max = float.MaxValue;
		}
		/// <summary>
		/// Treats keys of the form prefix__target as controls, split at the first double
		/// underscore. A prefix ending in "min" or "max" sets that bound on target from the control
		/// stat's current filtered value; for example, "min__hp" at 0 gives hp a lower bound of 0.
		/// Bounds are read once, so later changes to the control stat do not move them. Each call
		/// appends new filters rather than replacing earlier ones, and targets with no matching
		/// stat are skipped.
		/// </summary>
		public static void ApplyStatControls(Stats stats)
		{
			Dictionary<string, StatFilterData> statsFilterData = new Dictionary<string, StatFilterData>();

			foreach (KeyValuePair<string, Stat> pair in stats.stats)
			{
				int indexOfDoubleUnderscore = pair.Key.IndexOf("__");
				if (indexOfDoubleUnderscore != -1)
				{
					int indexOfTargetStat = indexOfDoubleUnderscore + 2;
					string targetStatKey = pair.Key.Substring(indexOfTargetStat, pair.Key.Length - indexOfTargetStat);
					StatFilterData statFilterData = statsFilterData.GetValueOrDefault(targetStatKey, null);
					// A target seen only with other prefixes still gets an entry, so it receives a
					// filter with the float.MinValue and float.MaxValue defaults.
					if (statFilterData == null)
					{
						statFilterData = new StatFilterData();
						statsFilterData.Add(targetStatKey, statFilterData);
					}

					string statControlType = pair.Key.Substring(0, indexOfDoubleUnderscore);
					if (statControlType.EndsWith("min"))
					{
						statFilterData.min = pair.Value.GetValue();
					} else if (statControlType.EndsWith("max"))
					{
						statFilterData.max = pair.Value.GetValue();
					}
				}
			}

			foreach (KeyValuePair<string, StatFilterData> pair in statsFilterData)
			{
				stats.AddStatFilter(pair.Key, new MinMaxFilter(pair.Value.min, pair.Value.max));
			}
		}
	}

	/// <summary>
	/// Counts enables per state id: two Enable calls and one Disable leave a count of 1, so the
	/// state stays on until every enable is matched.
	/// </summary>
	public class States
	{
		public IDictionary<string, int> states = new Dictionary<string, int>();

		public States()
		{
		}

		public bool IsOn(string stateId) => states.TryGetValue(stateId, out int state) && state > 0;
		public void Enable(string stateId)
		{
			int currentEnables = 0;
			states.TryGetValue(stateId, out currentEnables);
			currentEnables++;
			states[stateId] = currentEnables;
		}
		public void Disable(string stateId)
		{
			int currentEnables;
			// An unknown id is stored with a count of 0; a known one is decremented with no lower
			// bound, and IsOn treats any count at or below zero as off.
			if (states.TryGetValue(stateId, out currentEnables))
				currentEnables--;
			states[stateId] = currentEnables;
		}
	}

	public class StatModifier
	{
		public string id;

		public List<KeyValuePair<string, float>> additiveModifiers = new List<KeyValuePair<string, float>>();
		public List<KeyValuePair<string, float>> multiplicativeModifiers = new List<KeyValuePair<string, float>>();

		public StatModifier(string modifierId)
		{
			id = modifierId;
		}

		public StatModifier AddAdditive(string stat, float value)
		{
			additiveModifiers.Add(
				new KeyValuePair<string, float>(stat, value));

			return this;
		}

		public StatModifier AddMultiplicative(string stat, float value)
		{
			multiplicativeModifiers.Add(
				new KeyValuePair<string, float>(stat, value));

			return this;
		}
	}

	[Serializable]
	public class Stats : ISerializationCallbackReceiver
	{
		[Serializable] private class StatBaseData
		{
			public string key;
			public float baseValue;
		}

		[NonSerialized] public IAbilityContext fakeAbilityContext;

		public Stats()
		{
			fakeAbilityContext = new FakeStatsAbilityContext(this);
		}

		[NonSerialized] public Dictionary<string, Stat> stats =
			new Dictionary<string, Stat>();
		[SerializeField] private List<StatBaseData> serializedData = new List<StatBaseData>();

		public void AddStat(string statName, float baseValue)
			=> AddStat(statName, baseValue, new List<StatFilter>());

		/// <summary>
		/// Replaces any stat already under the name, dropping its modifiers and filters.
		/// </summary>
		public void AddStat(string statName, float baseValue, List<StatFilter> filters)
		{
			var stat = new Stat(this, baseValue, filters);
			stats[statName] = stat;
		}

		public void AddStat(string statName, IExpression expression)
			=> AddStat(statName, expression, new List<StatFilter>());
		public void AddStat(string statName, IExpression expression, List<StatFilter> filters)
		{
			var stat = new Stat(this, expression, filters);
			stats[statName] = stat;
		}

		public void AddStats(IDictionary<string, IExpression> statExpressions)
		{
			foreach (var pair in statExpressions)
			{
				AddStat(pair.Key, pair.Value);
			}
		}

		public void AddStatFilter(string statName, StatFilter filter)
		{
			Stat stat = stats.GetValueOrDefault(statName, null);
			if (stat != null)
			{
				stat.AddFilter(filter);
			}
		}

		public void ApplyModifier(StatModifier statModifier)
		{
			// Every entry is keyed by the modifier's id, which is what UndoModifier later removes.
			// An unknown stat name throws partway through, and entries handled before it stay
			// applied.
			for (var i = 0; i < statModifier.additiveModifiers.Count; i++)
			{
				var m = statModifier.additiveModifiers[i];
				var stat = stats.GetValueOrDefault(m.Key, null);
				if (stat == null)
				{
					throw new Exception("could not find stat with key " + m.Key);
				}
				stat.AddAdditiveModifier(statModifier.id, m.Value);
			}

			for (var i = 0; i < statModifier.multiplicativeModifiers.Count; i++)
			{
				var m = statModifier.multiplicativeModifiers[i];
				var stat = stats.GetValueOrDefault(m.Key, null);
				if (stat == null)
				{
					throw new Exception("could not find stat with key " + m.Key);
				}
				stat.AddMultiplicativeModifier(statModifier.id, m.Value);
			}
		}

		public void UndoModifier(string statModifierId)
		{
			// Strips the id from every stat, so it undoes all entries a modifier added, whichever
			// stats they touched.
			foreach (var pair in stats)
			{
				var stat = pair.Value;
				stat.RemoveAdditiveModifier(statModifierId);
				stat.RemoveMultiplicativeModifier(statModifierId);
			}
		}

		/// <summary>
		/// Base value only, before modifiers and filters; returns 0 when the stat is missing.
		/// </summary>
		public float GetBaseStatValue(string stat)
		{
			if (stats.TryGetValue(stat, out var value))
				return stats[stat].GetBaseValue();
			return 0;
		}

		public float GetStatValue(string stat) => GetOptionalStatValue(stat) ?? 0;

		public float? GetOptionalStatValue(string stat)
			=> stats.TryGetValue(stat, out var value) ?
				stats[stat].GetValue() : (float?)null;

		public float GetStatValue(string stat, float defaultValue) =>
			GetOptionalStatValue(stat) ?? defaultValue;

		/// <summary>
		/// Creates a plain stat with no filters when none exists; for an expression stat,
		/// Stat.SetValue throws.
		/// </summary>
		public void SetStatValue(string stat, float value)
		{
			if (stats.TryGetValue(stat, out var statValue))
			{
				statValue.SetValue(value);
				return;
			}
			AddStat(stat, value);
		}

		public void OverrideStatValue(string stat, float value)
		{
			if (stats.TryGetValue(stat, out var statValue))
			{
				statValue.OverrideValue(value);
				return;
			}
			AddStat(stat, value);
		}
		/// <summary>
		/// Adds to the base value but returns the final value: base 10, increment 5 and a x2
		/// multiplier give a base of 15 and a return of 30.
		/// </summary>
		public float IncreseStatValue(string stat, float increment)
		{
			var value = GetBaseStatValue(stat);
			value += increment;
			SetStatValue(stat, value);
			return GetStatValue(stat);
		}

		public float IncreseStatValue(string stat, float increment, float min) =>
			IncreseStatValue(stat, increment, min, float.MaxValue);

		/// <summary>
		/// Compares the final value against the bounds but writes the bound as the new base. For
		/// example, base 3, increment -5 and min 0 give -2, so the base becomes 0 and the returned
		/// value is recomputed from it.
		/// </summary>
		public float IncreseStatValue(string stat, float increment, float min, float max)
		{
			var value = IncreseStatValue(stat, increment);
			if (value < min)
			{
				SetStatValue(stat, min);
				return GetStatValue(stat);
			} else if (value > max)
			{
				SetStatValue(stat, max);
				return GetStatValue(stat);
			}
			return value;
		}

		public bool HasStat(string key) => stats.ContainsKey(key);

		public override string ToString()
		{
			var builder = new StringBuilder();
			foreach (var pair in stats)
			{
				builder.AppendFormat("{0} = {1}\n", pair.Key, pair.Value.GetValue());
			}

			return builder.ToString();
		}

		public void OnBeforeSerialize()
		{
			serializedData.Clear();

			foreach (var keyValue in stats)
			{
				// skip expression values
				if(keyValue.Value.IsExpression)
				    continue;
				serializedData.Add(new StatBaseData()
				{
					key = keyValue.Key,
					baseValue = keyValue.Value.GetBaseValue()
				});
			}
		}

		/// <summary>
		/// Rebuilds the dictionary from base values only, each stat with a fresh empty filter list;
		/// modifiers and filters are not restored.
		/// </summary>
		public void OnAfterDeserialize()
		{
			stats.Clear();

			foreach (var serializedDatum in serializedData)
			{
				AddStat(serializedDatum.key, serializedDatum.baseValue);
			}
		}

		/// <summary>
		/// Rewrites this object's own serializedData first, then deep-copies those entries into a
		/// new Stats. The clone therefore carries only plain base values, with no expression stats,
		/// modifiers or filters.
		/// </summary>
		public Stats SimpleClone()
		{
			OnBeforeSerialize();

			var clone = new Stats()
			          {
				          serializedData = serializedData.Select(data =>
					          new StatBaseData()
					          {
						          key = data.key,
						          baseValue = data.baseValue
					          }).ToList()
			          };

			clone.OnAfterDeserialize();

			return clone;
		}

		private class FakeStatsAbilityContext : IAbilityContext
		{
			private readonly Stats stats;

			public FakeStatsAbilityContext(Stats stats)
			{
				this.stats = stats;
			}

			public int GetInt(string id)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Reads other stats by name at their filtered value, or 0 when missing; this is the
			/// lookup that expression stats use.
			/// </summary>
			public float GetFloat(string id)
				=> stats.GetStatValue(id);

			public object GetObject(string id)
			{
				throw new NotImplementedException();
			}

			public int GetInt(string id, int defaultValue)
			{
				throw new NotImplementedException();
			}

			public float GetFloat(string id, float defaultValue)
			{
				throw new NotImplementedException();
			}

			public object GetObject(string id, object defaultValue)
			{
				throw new NotImplementedException();
			}

			public void SetInt(string id, int value)
			{
				throw new NotImplementedException();
			}

			public void SetFloat(string id, float value)
			{
				throw new NotImplementedException();
			}

			public void SetObject(string id, object value)
			{
				throw new NotImplementedException();
			}

			public void Remove(string id)
			{
				throw new NotImplementedException();
			}
		}
	}

}
