using UnityEngine;

/// <summary>
/// Shakes the main camera: for the duration its local position jumps around its rest point by up
/// to the amount (in world units), then it goes back.
/// </summary>
public class CameraShaking : MonoBehaviour
{
	Vector3 _rest;
	float _remaining;
	float _amount;

	public static void Shake(float duration, float amount)
	{
		var cam = Camera.main;
		if (cam == null)
			return;

		var shaker = cam.GetComponent<CameraShaking>();
		if (shaker == null)
			shaker = cam.gameObject.AddComponent<CameraShaking>();
		shaker.Begin(duration, amount);
	}

	void Begin(float duration, float amount)
	{
		// A shake over a running one keeps the first rest point.
		if (_remaining <= 0f)
			_rest = transform.localPosition;
		_remaining = Mathf.Max(_remaining, duration);
		_amount = amount;
	}

	void LateUpdate()
	{
		if (_remaining <= 0f)
			return;

		_remaining -= Time.deltaTime;
		if (_remaining <= 0f)
		{
			transform.localPosition = _rest;
			return;
		}
		transform.localPosition = _rest + new Vector3(Random.Range(-_amount, _amount), Random.Range(-_amount, _amount), 0f);
	}
}
