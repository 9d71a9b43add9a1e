/*
 * Fades the alpha of every listed ExoSkeletonRenderer to endAlpha over time seconds, leaving the
 * other color channels as they are.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.ExoSkeleton;
using UnityEngine;
using UnityEngine.Serialization;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class ExoAphaActionable : Actionable
    {
        [SerializeField] 
        private List<ExoSkeletonRenderer> _exoRenderers;
        [SerializeField] 
        private float endAlpha;
        [SerializeField] 
        private float time;
        
        public override void Execute()
        {
            // One DOTween tween is started per renderer. The target color is computed when Execute
            // runs, so it differs from the current color only in alpha.
            foreach (ExoSkeletonRenderer exoRenderer in _exoRenderers)
                DOTween.To(
                    () => exoRenderer.color,
                    color => exoRenderer.color = color,
                    Colors.WithA(exoRenderer.color, this.endAlpha),
                    this.time);
        }

        /// <summary>
        /// The final alpha is set at once, with no tween.
        /// </summary>
        public override void ExecuteInstant()
        {
            foreach (ExoSkeletonRenderer exoRenderer in _exoRenderers)
                exoRenderer.color = Colors.WithA(exoRenderer.color, this.endAlpha);
        }
    }
}
