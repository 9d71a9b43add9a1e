/*
 * Moves a target along a spline path at constant speed with a DOTween path tween, then fires a
 * UnityEvent. Awake builds the path from this object's position and derives the duration, so
 * Execute must run after Awake.
 */
using DG.Tweening;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

public class DecoMovementComponent : MonoBehaviour
{
	public Transform target;
	public Spline2DComponent path;
	public float speed = 1.5f;

	public UnityEvent onCompleteEvent;
	private Vector3[] curvePath;
	private float duration;

	private void Awake()
	{
		curvePath = path.CalculateCurvePath(transform.position);
		duration = curvePath.CalculatePathDistance() / speed;
	}

	public void Execute()
	{
		target.position = curvePath[0];

		target.DOPath(curvePath, duration, PathType.Linear, PathMode.Full3D, 10)
			.SetEase(Ease.Linear)
			.OnComplete(() =>
			{
				onCompleteEvent.Invoke();
			});
	}
}
