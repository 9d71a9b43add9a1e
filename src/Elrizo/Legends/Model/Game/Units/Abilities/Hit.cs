/*
 * Holds the data of one hit. HitData carries the target, source, flags, tags, armor and damage
 * figures, and HitDamage holds one typed damage amount.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class HitDamage
	{
		public int damage;
		public DamageType damageType;
	}
	public class HitData
	{
		/// <summary>
		/// A hit starts as connected, damages starts empty, and tags stays null until assigned.
		/// </summary>
		public bool hit = true;
		public bool legendary;
		public Unit target;
		public Unit source;
		public List<string> tags;
		public int brokenArmor;
		public int effectiveDamage;
		public List<HitDamage> damages = new List<HitDamage>();
	}
}
