// Stand-in for 2D Toolkit (tk2d, Unikron Software): the camera, UI items and progress bars. Nothing
// is drawn; a UI item runs its OnClick handlers when clicked (SimulateClick, as tk2d offers) while
// it is active and enabled; a progress bar keeps its value.
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public Vector2 forceResolution = new Vector2(960, 640);
	public bool forceResolutionInEditor;

	public static tk2dCamera Instance => FindObjectOfType<tk2dCamera>();
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;

	public void SimulateClick()
	{
		if (!isActiveAndEnabled)
			return;
		OnClick?.Invoke();
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField] float percent;

	public float Value
	{
		get { return percent; }
		set { percent = Math.Clamp(value, 0f, 1f); }
	}
}
