using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instancing with a placement, index picking on a scrolled list, points along a line, and the
/// flights of blocks and effects: after a delay onStart runs, the object travels to its end on a
/// curve (speedCurve maps the elapsed share of time to the share of the way; none is linear), its
/// scale moving to the end scale, and onComplete runs on arrival.
/// </summary>
public static class MPUtilities
{
	/// <summary>A copy of prefab under parent; each given local value replaces the prefab's.</summary>
	public static GameObject Instantiate(GameObject prefab, Transform parent = null, Vector3? localPos = null, Vector3? localScale = null, Quaternion? localRotation = null)
	{
		if (prefab == null)
			return null;
		var instance = UnityEngine.Object.Instantiate(prefab, parent);
		if (localPos.HasValue)
			instance.transform.localPosition = localPos.Value;
		if (localScale.HasValue)
			instance.transform.localScale = localScale.Value;
		if (localRotation.HasValue)
			instance.transform.localRotation = localRotation.Value;
		return instance;
	}

	/// <summary>
	/// The index of the item nearest to offset when items lie itemSize apart from 0; -1 when that
	/// index falls outside the count items.
	/// </summary>
	public static int Near(float offset, float itemSize, int count)
	{
		if (itemSize == 0f)
			return -1;
		int index = Mathf.RoundToInt(offset / itemSize);
		return index >= 0 && index < count ? index : -1;
	}

	/// <summary>The points that split the way from from to to into equal steps of about distance, ends left out.</summary>
	public static IEnumerable<Vector3> SubdividePoints(Vector3 from, Vector3 to, float distance)
	{
		if (distance <= 0f)
			yield break;
		int steps = Mathf.FloorToInt(Vector3.Distance(from, to) / distance);
		for (int i = 1; i < steps; i++)
			yield return Vector3.Lerp(from, to, (float)i / steps);
	}

	/// <summary>A flight on the quadratic Bezier curve whose control point stands height above the middle of the way.</summary>
	public static void PlayMovementWithBezier(GameObject target, Vector3 startScale, Vector3 endScale, Vector3 startPos, Vector3 endPos, float time, float delay, float height, Action onComplete, Action onStart, AnimationCurve speedCurve)
	{
		var control = (startPos + endPos) * 0.5f + Vector3.up * height;
		PlayMovement(target, startScale, endScale, startPos, endPos, time, delay, onComplete, onStart, speedCurve, t =>
		{
			float u = 1f - t;
			return u * u * startPos + 2f * u * t * control + t * t * endPos;
		});
	}

	/// <summary>
	/// A flight bent by a sine arch to a random side; the arch rises up to a quarter of the way's
	/// length. The object starts at startPos with its present scale.
	/// </summary>
	public static void PlayMovementWithCurveRandomAngle(this GameObject target, Vector3 endScale, Vector3 startPos, Vector3 endPos, float time, float delay, Action onComplete, Action onStart, AnimationCurve speedCurve)
	{
		var way = endPos - startPos;
		var offset = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * way * UnityEngine.Random.Range(0f, 0.25f);
		PlayMovement(target, target.transform.localScale, endScale, startPos, endPos, time, delay, onComplete, onStart, speedCurve,
			t => Vector3.LerpUnclamped(startPos, endPos, t) + offset * Mathf.Sin(t * Mathf.PI));
	}

	private static void PlayMovement(GameObject target, Vector3 startScale, Vector3 endScale, Vector3 startPos, Vector3 endPos, float time, float delay, Action onComplete, Action onStart, AnimationCurve speedCurve, Func<float, Vector3> pointAt)
	{
		target.transform.position = startPos;
		target.transform.localScale = startScale;
		var tween = LeanTween.value(target, 0f, 1f, time)
			.setDelay(delay)
			.setOnStart(() =>
			{
				if (onStart != null)
					onStart();
			})
			.setOnUpdate((float t) =>
			{
				if (target == null)
					return;
				float share = speedCurve != null ? speedCurve.Evaluate(t) : t;
				target.transform.position = pointAt(share);
				target.transform.localScale = Vector3.LerpUnclamped(startScale, endScale, share);
			})
			.setOnComplete(() =>
			{
				if (target != null)
				{
					target.transform.position = endPos;
					target.transform.localScale = endScale;
				}
				if (onComplete != null)
					onComplete();
			});
		tween.setEase(LeanTweenType.linear);
	}
}
