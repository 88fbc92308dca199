using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Greys out a group of NGUI widgets (a locked item, an unreached planet) and brings their own colours
/// back, at once or blended over a time.
/// </summary>
public class UIWidgetColorGrouping : MonoBehaviour
{
	[SerializeField] Color changedColor = new Color(0.35f, 0.35f, 0.35f, 1f);
	[SerializeField] List<UIWidget> widgets = new List<UIWidget>();

	readonly Dictionary<UIWidget, Color> _originalColors = new Dictionary<UIWidget, Color>();
	Coroutine _reversing;

	public bool IsChangedColor { get; private set; }

	/// <summary>Takes the group's widgets and their present colours as the colours to return to.</summary>
	public void Initialize()
	{
		if (widgets == null || widgets.Count == 0)
			widgets = new List<UIWidget>(GetComponentsInChildren<UIWidget>(true));
		_originalColors.Clear();
		foreach (var w in widgets)
		{
			if (w != null)
				_originalColors[w] = w.color;
		}
		IsChangedColor = false;
	}

	public void ChangedColor()
	{
		if (_originalColors.Count == 0)
			Initialize();
		StopReversing();
		foreach (var w in _originalColors.Keys)
		{
			if (w != null)
				w.color = new Color(changedColor.r, changedColor.g, changedColor.b, _originalColors[w].a);
		}
		IsChangedColor = true;
	}

	/// <summary>Brings the own colours back over duration seconds, then calls onComplete.</summary>
	public void ReversedColor(float duration = 0f, Action onComplete = null)
	{
		if (_originalColors.Count == 0)
			Initialize();
		StopReversing();
		IsChangedColor = false;
		if (duration <= 0f || !gameObject.activeInHierarchy)
		{
			foreach (var pair in _originalColors)
			{
				if (pair.Key != null)
					pair.Key.color = pair.Value;
			}
			onComplete?.Invoke();
			return;
		}
		_reversing = StartCoroutine(Reverse(duration, onComplete));
	}

	System.Collections.IEnumerator Reverse(float duration, Action onComplete)
	{
		var from = new Dictionary<UIWidget, Color>();
		foreach (var w in _originalColors.Keys)
		{
			if (w != null)
				from[w] = w.color;
		}
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			foreach (var pair in from)
			{
				if (pair.Key != null)
					pair.Key.color = Color.Lerp(pair.Value, _originalColors[pair.Key], t / duration);
			}
			yield return null;
		}
		foreach (var pair in from)
		{
			if (pair.Key != null)
				pair.Key.color = _originalColors[pair.Key];
		}
		_reversing = null;
		onComplete?.Invoke();
	}

	void StopReversing()
	{
		if (_reversing != null)
		{
			StopCoroutine(_reversing);
			_reversing = null;
		}
	}
}
