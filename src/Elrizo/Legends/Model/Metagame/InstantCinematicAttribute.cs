/*
 * Marker attribute for methods; it carries no data.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame {
	[AttributeUsage(AttributeTargets.Method)]
	public class InstantCinematicAttribute : System.Attribute {
		public InstantCinematicAttribute() { }
	}
}
