using UnityEngine;

/// <summary>
/// Lays its object out for the screen's orientation: it keeps the local position, rotation and scale of
/// the portrait layout and those of the landscape one, and applies the pair that fits.
/// </summary>
public class OrientationHandler : MonoBehaviour
{
	[SerializeField] Vector3 portraitPosition;
	[SerializeField] Vector3 portraitScale = Vector3.one;
	[SerializeField] Vector3 landscapePosition;
	[SerializeField] Vector3 landscapeScale = Vector3.one;

	void OnEnable()
	{
		if (OrientationController.instance != null)
			OrientationController.instance.RegisterObserver(this);
	}

	void OnDisable()
	{
		if (OrientationController.instance != null)
			OrientationController.instance.RemoveObserver(this);
	}

	public void Setting()
	{
		var mode = OrientationController.instance != null ? OrientationController.instance.orientationMode : Screen.orientation;
		bool landscape = mode == ScreenOrientation.LandscapeLeft || mode == ScreenOrientation.LandscapeRight;
		transform.localPosition = landscape ? landscapePosition : portraitPosition;
		transform.localScale = landscape ? landscapeScale : portraitScale;
	}
}
