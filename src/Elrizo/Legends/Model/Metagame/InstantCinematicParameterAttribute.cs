/*
 * Parameter attribute with a forcedType string field, set through named-argument syntax.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame {
	[AttributeUsage(AttributeTargets.Parameter)]
	public class InstantCinematicParameterAttribute : System.Attribute {
		public string	forcedType;

		public InstantCinematicParameterAttribute() { }
	}
}
