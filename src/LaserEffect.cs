using UnityEngine;

/// <summary>
/// A beam from its own object to a target point: setting TargetPosition turns the object's up axis
/// toward the point and stretches it (local y scale) to the distance, for a beam sprite one unit
/// long.
/// </summary>
public class LaserEffect : MonoBehaviour
{
	Vector3 _targetPosition;

	public Vector3 TargetPosition
	{
		get { return _targetPosition; }
		set
		{
			_targetPosition = value;
			Aim();
		}
	}

	void LateUpdate()
	{
		// The source moves with its effect, so the beam is aimed again every frame.
		Aim();
	}

	void Aim()
	{
		Vector3 delta = _targetPosition - transform.position;
		delta.z = 0f;
		float length = delta.magnitude;
		if (length <= 0f)
			return;

		transform.rotation = Quaternion.FromToRotation(Vector3.up, delta / length);
		var scale = transform.localScale;
		scale.y = length;
		transform.localScale = scale;
	}
}
