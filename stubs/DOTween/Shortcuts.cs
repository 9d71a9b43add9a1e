// Stand-in for DOTween's shortcut extensions on engine types (move, scale, rotate, punch, shake, path, fade, colour, camera size) and the target-wide controls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public struct Color2
    {
        public Color ca;
        public Color cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }

    public static partial class DOTween
    {
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make<Color, ColorOptions>(getter, setter, endValue, duration, ShortcutExtensions.LerpColor);
        }

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var tween = To(getter, setter, default(Color), duration);
            tween.capture = c => c;
            tween.lerp = (a, b, t) => new Color(a.r, a.g, a.b, a.a + (endValue - a.a) * t);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        internal static T On<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).On(target);
        }

        static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).On(target);
        }

        static TweenerCore<Color, Color, ColorOptions> C(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).On(target);
        }

        static TweenerCore<Color, Color, ColorOptions> Alpha(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return DOTween.ToAlpha(getter, setter, endValue, duration).On(target);
        }

        // A tween whose value is the start value plus an offset that depends only on the normalised time.
        static TweenerCore<Vector3, Vector3, VectorOptions> Offset(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Func<float, Vector3> offset)
        {
            var tween = V3(target, getter, setter, default(Vector3), duration);
            tween.ease = Ease.Linear;
            tween.lerp = (start, end, t) => start + offset(t);
            return tween;
        }

        // Swings back and forth `vibrato` times with a linearly fading amplitude; elasticity scales the swing past the start.
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            return t =>
            {
                if (t >= 1f) return Vector3.zero;
                var s = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato));
                if (s < 0f) s *= Mathf.Clamp01(elasticity);
                return punch * (s * (1f - t));
            };
        }

        // Jumps to a new random offset `vibrato` times a second, within strength, fading out if asked; ends at the start.
        static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            // The offsets come from System.Random, so UnityEngine.Random.InitState does not make a
            // shake repeat here, unlike DOTween, which draws its shakes from UnityEngine.Random.
            var random = new System.Random();
            var steps = Math.Max(1, (int)Math.Round(vibrato * duration));
            var offsets = new Vector3[steps];
            for (var i = 0; i < steps; i++)
                offsets[i] = new Vector3(strength.x * (float)(random.NextDouble() * 2 - 1), strength.y * (float)(random.NextDouble() * 2 - 1), strength.z * (float)(random.NextDouble() * 2 - 1));
            return t =>
            {
                if (t >= 1f) return Vector3.zero;
                var i = Math.Min(steps - 1, (int)(t * steps));
                return offsets[i] * (fadeOut ? 1f - t : 1f);
            };
        }

        // Transform

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored here and in every other shortcut that takes it. In
            // DOTween, true rounds the tweened values to whole numbers.
            return V3(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOMove(target, default(Vector3), duration);
            tween.lerp = (a, b, t) => new Vector3(target.position.x, a.y + (endValue - a.y) * t, target.position.z);
            return tween;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOLocalMove(target, default(Vector3), duration);
            tween.lerp = (a, b, t) => new Vector3(target.localPosition.x, a.y + (endValue - a.y) * t, target.localPosition.z);
            return tween;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            var tween = DOScale(target, default(Vector3), duration);
            tween.lerp = (a, b, t) => new Vector3(target.localScale.x, a.y + (endValue - a.y) * t, target.localScale.z);
            return tween;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            // The Euler angles are interpolated axis by axis from the values Unity reports in 0 to
            // 360, so going from 350 to 10 turns 340 degrees backwards. DOTween's default rotate
            // mode takes the shortest way, 20 degrees.
            return V3(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Offset(target, () => target.localScale, x => target.localScale = x, duration, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Offset(target, () => target.localPosition, x => target.localPosition = x, duration, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The randomness argument is ignored, and each axis gets its own random offset within
            // strength. DOTween uses randomness to vary the direction of each shake.
            return Offset(target, () => target.localPosition, x => target.localPosition = x, duration, Shake(duration, strength, vibrato, fadeOut));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Offset(target, () => target.localEulerAngles, x => target.localEulerAngles = x, duration, Shake(duration, strength, vibrato, fadeOut));
        }

        // Follows the waypoints from the current position, at even speed along the path's length.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var tween = DOMove(target, path.Length > 0 ? path[path.Length - 1] : default(Vector3), duration);
            tween.lerp = (start, end, t) => PointOnPath(start, path, pathType, Math.Max(1, resolution), t);
            return tween;
        }

        static Vector3 PointOnPath(Vector3 start, Vector3[] waypoints, PathType pathType, int resolution, float t)
        {
            var nodes = new List<Vector3> { start };
            nodes.AddRange(waypoints);
            var points = nodes;
            if (pathType == PathType.CatmullRom && nodes.Count > 2)
            {
                points = new List<Vector3> { nodes[0] };
                for (var i = 0; i < nodes.Count - 1; i++)
                {
                    var p0 = nodes[Math.Max(0, i - 1)];
                    var p1 = nodes[i];
                    var p2 = nodes[i + 1];
                    var p3 = nodes[Math.Min(nodes.Count - 1, i + 2)];
                    for (var s = 1; s <= resolution; s++)
                    {
                        var u = (float)s / resolution;
                        points.Add(0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u)));
                    }
                }
            }
            var length = 0f;
            for (var i = 1; i < points.Count; i++) length += Vector3.Distance(points[i - 1], points[i]);
            if (length <= 0f) return points[points.Count - 1];
            var goal = Mathf.Clamp01(t) * length;
            for (var i = 1; i < points.Count; i++)
            {
                var piece = Vector3.Distance(points[i - 1], points[i]);
                if (goal <= piece && piece > 0f) return Lerp(points[i - 1], points[i], goal / piece);
                goal -= piece;
            }
            return points[points.Count - 1];
        }

        // RectTransform

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).On(target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOAnchorPos(target, default(Vector2), duration);
            tween.lerp = (a, b, t) => new Vector2(a.x + (endValue - a.x) * t, target.anchoredPosition.y);
            return tween;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOAnchorPos(target, default(Vector2), duration);
            tween.lerp = (a, b, t) => new Vector2(target.anchoredPosition.x, a.y + (endValue - a.y) * t);
            return tween;
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var shake = Shake(duration, new Vector3(strength, strength, 0f), vibrato, fadeOut);
            return Offset(target, () => target.anchoredPosition, x => target.anchoredPosition = x, duration, shake);
        }

        // Camera

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return F(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }

        // Renderers and materials

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return C(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return C(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            var tween = DOTween.To(() => 0f, x => { target.startColor = LerpColor(startValue.ca, endValue.ca, x); target.endColor = LerpColor(startValue.cb, endValue.cb, x); }, 1f, duration).On(target);
            return tween;
        }

        // Controls on every tween of a target

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = true)
        {
            // The returned count includes every tween on the target, even ones the call left
            // unchanged, such as an already complete tween here or an already playing one in
            // DOPlay. DOTween counts only the tweens the call affected.
            var tweens = DOTween.Targeting(target);
            foreach (var t in tweens) t.Complete(withCallbacks);
            return tweens.Count;
        }

        public static int DOPlay(this Component target)
        {
            var tweens = DOTween.Targeting(target);
            foreach (var t in tweens) t.Play();
            return tweens.Count;
        }

        public static int DOPause(this Component target)
        {
            var tweens = DOTween.Targeting(target);
            foreach (var t in tweens) t.Pause();
            return tweens.Count;
        }
    }
}
