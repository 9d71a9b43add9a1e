/*
 * Provides an immutable chain of path steps and a reverse iterator that walks lists by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Battlechest.Common.PathFinderUtil {

	public static class Extensions { //---\\  For reversible iterators

		/// <summary>
		/// Lists are walked by index from the end; other sequences go through LINQ Reverse, which
		/// reads them fully first. Both run lazily on enumeration.
		/// </summary>
		public static IEnumerable<Node> ReverseEx<Node> (this IEnumerable<Node> coll) {
			var quick = coll as IList<Node>;
			if (quick == null) {
				foreach (var each in coll.Reverse ())
					yield return each;
			} else {
				for (int ix = quick.Count - 1; ix >= 0; --ix)
					yield return quick[ix];
			}
		}
	}

	public class Path<Node> : IEnumerable<Node> {
		public Node LastStep { get; private set; }
		public Path<Node> PreviousSteps { get; private set; }
		public double TotalCost { get; private set; }

		private Path (Node lastStep, Path<Node> previousSteps, double totalCost) {
			LastStep = lastStep;
			PreviousSteps = previousSteps;
			TotalCost = totalCost;
		}

		public Path (Node start) : this (start, null, 0) { }

		/// <summary>
		/// Returns a new path with this one as its tail: Path(a).AddStep(b, 2).AddStep(c, 3) costs
		/// 5 and enumerates c, b, a.
		/// </summary>
		public Path<Node> AddStep (Node step, double stepCost) {
			return new Path<Node> (step, this, TotalCost + stepCost);
		}

		public IEnumerator<Node> GetEnumerator () {
			for (var p = this; p != null; p = p.PreviousSteps)
				yield return p.LastStep;
		}

		IEnumerator IEnumerable.GetEnumerator () {   // ---> For IEnumerable<T>
			return GetEnumerator ();
		}
	}
}
