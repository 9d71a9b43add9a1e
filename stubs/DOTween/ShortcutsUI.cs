// Stand-in for DOTween's UI module: fades and colours of canvas groups and graphics (images, texts), and the inspector-made tween component.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).On(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).On(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, endValue, duration).On(target);
        }

        // Adds the change towards endValue on top of whatever else sets the colour meanwhile.
        public static Tweener DOBlendableColor(this Graphic target, Color endValue, float duration)
        {
            var applied = new Color(0f, 0f, 0f, 0f);
            var change = new Color(0f, 0f, 0f, 0f);
            var begun = false;
            return DOTween.To(() => 0f, t =>
            {
                if (!begun)
                {
                    begun = true;
                    var c0 = target.color;
                    change = new Color(endValue.r - c0.r, endValue.g - c0.g, endValue.b - c0.b, endValue.a - c0.a);
                }
                var now = new Color(change.r * t, change.g * t, change.b * t, change.a * t);
                var c = target.color;
                target.color = new Color(c.r - applied.r + now.r, c.g - applied.g + now.g, c.b - applied.b + now.b, c.a - applied.a + now.a);
                applied = now;
            }, 1f, duration).On(target);
        }
    }

    // A tween set up in the editor on a game object; DOPlay plays the paused tweens of that object and its transform.
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DOPlay()
        {
            foreach (var t in DOTween.Targeting(gameObject)) t.Play();
            foreach (var t in DOTween.Targeting(transform)) t.Play();
        }
    }
}
