/*
 * Advances a time value and samples an AnimationCurve at it. The value loops over the given
 * duration, or follows an animator's progress when one is supplied.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;

public class EvaluateCurve
{
    private float evaluatedValue;
    private AnimationCurve curve;
    private float rate;
    private float t;
    private ExoSkeletonAnimator animator;
    
    public EvaluateCurve(float time, AnimationCurve curve, ExoSkeletonAnimator animator = null) 
    {
        this.animator = animator;
        // A missing or keyless curve becomes a flat line at 1, so Evaluate always returns 1.
        if (curve == null || curve.keys.Length == 0) curve = AnimationCurve.Linear(0, 1, 1, 1);
        this.curve = curve;
        // For example, time 2 gives rate 0.5, so t grows by half per second and wraps back to 0 at
        // 1.
        this.rate = 1f / time;
        this.t = 0f;
    }
    
    public void Evaluate()
    {
        if(animator == null)
        {
            t += Time.deltaTime * rate;
            t = Mathf.Repeat(t, 1f);
        }
        else
        {
            t = animator.GetProgress();
        }
        evaluatedValue = curve.Evaluate(t);
    }

    /// <summary>
    /// Returns the value from the last Evaluate call, which is 0 before the first call.
    /// </summary>
    public float GetEvaluatedValueDelta()
    {
        return evaluatedValue;
    }
    
    public float GetTValue()
    {
        return t;
    }
}
