using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers over the engine. LoadString and LoadBytes read a text asset under Resources by its path;
/// the extension names the file kind the asset was made from (".txt", ".bytes") and is not part of
/// the Resources path. A missing asset gives null.
/// </summary>
public static class UnityExtension
{
	public static string LoadString(this string path, string extension)
	{
		var asset = Resources.Load<TextAsset>(path);
		return asset != null ? asset.text : null;
	}

	public static byte[] LoadBytes(this string path, string extension)
	{
		var asset = Resources.Load<TextAsset>(path);
		return asset != null ? asset.bytes : null;
	}

	/// <summary>"x,y,z" (as the map data writes positions; parentheses allowed, a missing z is 0) as a vector.</summary>
	public static Vector3 Vector3FromString(this string text)
	{
		var parts = text.Trim().Trim('(', ')').Split(',');
		float Part(int i) => i < parts.Length ? float.Parse(parts[i], CultureInfo.InvariantCulture) : 0f;
		return new Vector3(Part(0), Part(1), Part(2));
	}

	/// <summary>Removes the entries whose object is named name.</summary>
	public static void RemoveByUnityObjectName<T>(this List<T> list, string name) where T : UnityEngine.Object
	{
		list.RemoveAll(item => item != null && item.name == name);
	}

	/// <summary>Destroys every child of target (at the end of the frame), keeping target.</summary>
	public static void DestoryChilds(this GameObject target)
	{
		foreach (Transform child in target.transform)
			UnityEngine.Object.Destroy(child.gameObject);
	}

	/// <summary>Puts target and all its descendants on the named layer.</summary>
	public static void SetLayerRecursively(this GameObject target, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		foreach (var t in target.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = layer;
	}

	/// <summary>
	/// Calls action on each T of target and its descendants; a child named in stopNames starts
	/// another group and is skipped together with what is under it.
	/// </summary>
	public static void DoActionToChildRecursively<T>(this GameObject target, Action<T> action, List<string> stopNames) where T : Component
	{
		foreach (var component in target.GetComponents<T>())
			action(component);
		foreach (Transform child in target.transform)
		{
			if (stopNames != null && stopNames.Contains(child.name))
				continue;
			child.gameObject.DoActionToChildRecursively(action, stopNames);
		}
	}

	/// <summary>Grows target to scale one over time with an overshoot (ease-out-back).</summary>
	public static void ScaleToOneWithEaseBackTween(GameObject target, float time)
	{
		LeanTween.scale(target, Vector3.one, time).setEase(LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// Moves target from where it is to endPoint over time along the eased straight line, bent by a
	/// sine arch: the arch rises to a height picked between the two powers, sideways to the line
	/// turned by angleZ degrees about Z (90 bends it square to the line).
	/// </summary>
	public static void MoveWithDrawingCurve(this GameObject target, Vector3 endPoint, float sineCurvePowerMin, float sineCurvePowerMax, float time, LeanTweenType easeType, float angleZ, Action onComplete)
	{
		var start = target.transform.position;
		var offset = Quaternion.Euler(0f, 0f, angleZ) * (endPoint - start).normalized * UnityEngine.Random.Range(sineCurvePowerMin, sineCurvePowerMax);
		LeanTween.value(target, 0f, 1f, time)
			.setEase(easeType)
			.setOnUpdate((float t) =>
			{
				if (target != null)
					target.transform.position = Vector3.LerpUnclamped(start, endPoint, t) + offset * Mathf.Sin(t * Mathf.PI);
			})
			.setOnComplete(() =>
			{
				if (target != null)
					target.transform.position = endPoint;
				if (onComplete != null)
					onComplete();
			});
	}

	/// <summary>MoveWithDrawingCurve on a linear ease, the arch bent to a random side.</summary>
	public static void MoveWithDrawingCurveRandomAngle(this GameObject target, Vector3 endPoint, float sineCurvePowerMin, float sineCurvePowerMax, float time, Action onComplete)
	{
		target.MoveWithDrawingCurve(endPoint, sineCurvePowerMin, sineCurvePowerMax, time, LeanTweenType.linear, UnityEngine.Random.Range(0f, 360f), onComplete);
	}

	/// <summary>The clips of the animation's states, in order.</summary>
	public static AnimationClip[] GetClips(this Animation animation)
	{
		var clips = new List<AnimationClip>();
		foreach (AnimationState state in animation)
			clips.Add(state.clip);
		return clips.ToArray();
	}

	/// <summary>Makes the named clip the animation's clip and plays it from its start.</summary>
	public static void PlayAnimationClip(this Animation animation, string clipName)
	{
		var clip = animation.GetClip(clipName);
		if (clip == null)
			return;
		animation.clip = clip;
		animation.Rewind(clipName);
		animation.Play(clipName);
	}

	/// <summary>Waits while the animation plays.</summary>
	public static IEnumerator WaitForAnimation(this Animation animation)
	{
		while (animation != null && animation.isPlaying)
			yield return null;
	}

	/// <summary>The time of the curve's last key (0 for a curve with no key).</summary>
	public static float LastKeyTime(this AnimationCurve curve)
	{
		return curve.length > 0 ? curve[curve.length - 1].time : 0f;
	}
}
