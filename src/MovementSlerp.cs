using System;
using UnityEngine;

/// <summary>
/// Moves its object from one point to another along a spherical (slerped) arc over a set time, reporting
/// the fraction done on every frame and calling back at the end.
/// </summary>
public class MovementSlerp : MonoBehaviour
{
	[SerializeField] Vector3 startPosition;
	[SerializeField] Vector3 endPosition;
	[SerializeField] Vector3 arcCenter;
	[SerializeField] float duration = 1f;

	float _elapsed;
	bool _playing;
	Action _onComplete;
	Action<float> _onUpdate;

	public void SetOnComplete(Action onComplete) { _onComplete = onComplete; }

	public void SetOnUpdate(Action<float> onUpdate) { _onUpdate = onUpdate; }

	/// <summary>Starts from the beginning, or goes on after a Pause.</summary>
	public void Play()
	{
		if (!_playing && _elapsed >= duration)
			_elapsed = 0f;
		_playing = true;
		Apply(FracDone);
	}

	public void Pause() { _playing = false; }

	public void Stop()
	{
		_playing = false;
		_elapsed = 0f;
		Apply(0f);
	}

	float FracDone => duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;

	void Update()
	{
		if (!_playing)
			return;
		_elapsed += Time.deltaTime;
		float frac = FracDone;
		Apply(frac);
		_onUpdate?.Invoke(frac);
		if (frac >= 1f)
		{
			_playing = false;
			_onComplete?.Invoke();
		}
	}

	void Apply(float frac)
	{
		transform.localPosition = arcCenter + Slerp(startPosition - arcCenter, endPosition - arcCenter, frac);
	}

	// Turns a towards b by the fraction t of the angle between them, the length going from |a| to |b|.
	static Vector3 Slerp(Vector3 a, Vector3 b, float t)
	{
		float ma = a.magnitude, mb = b.magnitude;
		if (ma < 1e-5f || mb < 1e-5f)
			return Vector3.Lerp(a, b, t);
		Vector3 na = a / ma, nb = b / mb;
		float dot = Mathf.Clamp(Vector3.Dot(na, nb), -1f, 1f);
		Vector3 ortho = nb - na * dot;
		if (ortho.sqrMagnitude < 1e-10f)
			return Vector3.Lerp(a, b, t);
		float angle = Mathf.Acos(dot) * t;
		return (na * Mathf.Cos(angle) + ortho.normalized * Mathf.Sin(angle)) * Mathf.Lerp(ma, mb, t);
	}
}
