/*
 * Fades a set of sprite renderers to a target alpha as an Actionable. Awake adds every renderer
 * under spriteContainers to sprites. Execute tweens linearly over time seconds, or sets the alpha
 * directly when time is 0. ExecuteInstant always sets it directly.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.View.Map.Visuals.Actionables;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class SpriteFaderAction : Actionable
	{
		public List<GameObject>   spriteContainers;
		public List<SpriteRenderer> sprites;
		public float                fadeTo;
		public float                time;

		public void Awake ()
		{
			var c = sprites.Count;
			foreach ( GameObject o in spriteContainers )
			{
				sprites.AddRange( o.GetComponentsInChildren<SpriteRenderer>() );
			}

			if ( c != sprites.Count )
			{
				// Distinct drops renderers listed both directly and through a container; it only
				// runs when the containers added any.
				sprites = sprites.Distinct().ToList();
			}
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
