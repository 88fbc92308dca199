using System;
using UnityEngine;

/// <summary>
/// The tutorial's speech balloon: Talk shows a localized line at a place; the player taps the balloon's
/// button to go on, which WaitUntilTouchDialogSkip waits for.
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	[SerializeField] protected UILabel textLabel;
	[SerializeField] protected MPUIButton skipButton;
	[SerializeField] protected GameObject nextMark;

	bool _skipClicked;

	protected virtual void Awake()
	{
		if (skipButton != null)
			skipButton.Initialized(OnSkipButton);
	}

	/// <summary>Shows the line of stringKey at pos; finished marks the last line of the talk.</summary>
	public virtual void Talk(string stringKey, Vector3 pos, bool finished)
	{
		_skipClicked = false;
		gameObject.SetActive(true);
		transform.localPosition = pos;
		if (textLabel != null)
			textLabel.text = Momo.Localization.Get(stringKey);
		if (nextMark != null)
			nextMark.SetActive(!finished);
	}

	public virtual void Open(Action onNext)
	{
		_skipClicked = false;
		gameObject.SetActive(true);
		onNext?.Invoke();
	}

	public virtual void Closed(Action onNext)
	{
		gameObject.SetActive(false);
		onNext?.Invoke();
	}

	/// <summary>Back to the closed, empty state (the tutorial ended).</summary>
	public virtual void Release()
	{
		_skipClicked = false;
		if (textLabel != null)
			textLabel.text = string.Empty;
		gameObject.SetActive(false);
	}

	public bool IsSkipButtonClick()
	{
		return _skipClicked;
	}

	protected void OnSkipButton()
	{
		_skipClicked = true;
	}
}
