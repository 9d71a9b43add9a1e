/*
 * Fades every sprite renderer under the nearest MapNodeVisual on this object or a parent to
 * fadeTo. Awake replaces any assigned sprites list with those renderers. Execute tweens linearly
 * over time seconds, or sets the alpha at once when time is 0. ExecuteInstant always sets it at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.View.Map.Visuals;
using Elrizo.Legends.View.Map.Visuals.Actionables;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class TemporalVisualNodeForcedFaceAction : Actionable
	{
		public List<SpriteRenderer> sprites;
		public float                fadeTo;
		public float                time;

		public void Awake ()
		{
			MapNodeVisual node = GetComponentInParent<MapNodeVisual>();
			sprites = node.GetComponentsInChildren<SpriteRenderer>().ToList();
		}

		public override void Execute ()
		{
			foreach ( SpriteRenderer spriteRenderer in sprites )
			{
				if ( time == 0 )
				{
					spriteRenderer.color = Colors.WithA( spriteRenderer.color, fadeTo );
				}
				else
				{
					spriteRenderer.DOFade( fadeTo, time ).SetEase( Ease.Linear );
				}
			}
		}

		public override void ExecuteInstant ()
		{
			foreach ( SpriteRenderer spriteRenderer in sprites )
			{
				spriteRenderer.color = Colors.WithA( spriteRenderer.color, fadeTo );
			}
		}
	}
}
