/*
 * Renders a bar made of side-by-side Image segments whose widths are set through
 * LayoutElement.preferredWidth. Init must be called first; it caches each segment's LayoutElement
 * and starting color by index. Set maps each fraction to a width, BlinkSegments flashes every
 * segment toward white, and RestoreSegmentColor puts the cached colors back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress
{
    public class MultiProgressBar : MonoBehaviour
    {
        public List<Image> segments;
        
        private List<LayoutElement> segmentLayoutElements;

        public RectTransform segmentContainer;

        private List<Color> baseColors;

        public void Init()
        {
            baseColors = segments.Select(image => image.color).ToList();

            segmentLayoutElements = segments.Select(image => image.gameObject.GetComponent<LayoutElement>()).ToList();
        }

        /// <summary>
        /// The i-th size drives the i-th segment, so a fraction of 0.25 in a 400-wide container
        /// gives 100. The width is read on every call, so container resizes are picked up.
        /// </summary>
        public void Set(IEnumerable<float> sizes)
        {
            var i = 0;
            var width = segmentContainer.rect.width;
            foreach (var size in sizes)
            {
                var layoutElement = segmentLayoutElements[i];
                var preferredWidth = size * width;
                layoutElement.preferredWidth = preferredWidth;
                i++;

            }
        }

        public IEnumerator BlinkSegments()
        {
            var sequence = DOTween.Sequence();

            foreach (var image in segments)
            {
                // Join runs all blinks in parallel. Three yoyo loops of 0.5 seconds last 1.5
                // seconds and end on white, which is why callers restore colors afterwards.
                sequence.Join(image.DOColor(Color.white, 0.5f).SetLoops(3, LoopType.Yoyo));
            }

            yield return sequence.WaitForCompletion();
        }

        /// <summary>
        /// Uses the colors cached by Init, matched to segments by index.
        /// </summary>
        public void RestoreSegmentColor()
        {
            for (var i = 0; i < segments.Count; i++)
            {
                var baseColor = baseColors[i];
                segments[i].color = baseColor;
            }
        }
    }
}
