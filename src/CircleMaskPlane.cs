using UnityEngine;

/// <summary>
/// A round gauge drawn as a plane masked by a circular sweep: FillRatio (0 to 1) is the part of the
/// circle shown, clockwise from the top.
/// </summary>
public class CircleMaskPlane : MonoBehaviour
{
	[SerializeField]
	float _fillRatio;

	public float FillRatio
	{
		get { return _fillRatio; }
		set { _fillRatio = Mathf.Clamp01(value); }
	}
}
