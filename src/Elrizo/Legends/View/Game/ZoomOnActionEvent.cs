/*
 * An event whose constructor fades the colour of exoskeleton renderers in the scene toward the
 * given colour over half a second. Renderers with no parent, or whose parent carries a
 * UnitViewComponent, are left unchanged.
 */
using Elrizo.ExoSkeleton;
using DG.Tweening;
using UnityEngine;
using Elrizo.Legends.View.Game.Units;

namespace Elrizo.Legends.View.Game
{
	public class ZoomOnActionEvent : GameEvent
	{
		public Color color;
		public float time;

		public ZoomOnActionEvent(Color color, float time)
		{
			this.color = color;
			this.time = time;
			// The scene is scanned once, at construction, so renderers created later are not
			// tinted.
			ExoSkeletonRenderer[] exoSkeletonRenderers = Object.FindObjectsOfType<ExoSkeletonRenderer>();
			foreach(var exoSkeletonRenderer in exoSkeletonRenderers)
			{
				if(exoSkeletonRenderer.transform.parent == null)
				{
					continue;
				}
				if(exoSkeletonRenderer.transform.parent.GetComponent<UnitViewComponent>() != null)
				{
					continue;
				}
				DOTween.To(()=> exoSkeletonRenderer.color, 
					c =>
					{
						exoSkeletonRenderer.color = c;
					}, color, 0.5f);
			}
		}
	}
}
