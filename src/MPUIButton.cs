using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's button: a click runs its onPress handlers (set by Initialized) and then NGUI's onClick list.
/// While one button is held down the static lock IsReady is set, so the back key waits for the release.
/// </summary>
public class MPUIButton : UIButton
{
	static MPUIButton s_pressed;

	public static bool IsReady => s_pressed != null;

	public List<EventDelegate> onPress = new List<EventDelegate>();

	/// <summary>The idle animation clip the button plays while shown (empty for none).</summary>
	[SerializeField] string normalAnimation = string.Empty;
	[SerializeField] UILabel label;

	public string NormalAnimation
	{
		get { return normalAnimation; }
		set { normalAnimation = value ?? string.Empty; OnReplay(); }
	}

	/// <summary>Releases the press lock (after a scene change or a network resync).</summary>
	public static void Reset()
	{
		s_pressed = null;
	}

	/// <summary>Makes onClick the only handler of the button.</summary>
	public void Initialized(EventDelegate.Callback onClick)
	{
		onPress.Clear();
		if (onClick != null)
			onPress.Add(new EventDelegate(onClick));
	}

	public void SetText(string text)
	{
		if (label == null)
			label = GetComponentInChildren<UILabel>(true);
		if (label != null)
			label.text = text;
	}

	/// <summary>Plays the idle animation again from its start (or stops it when there is none).</summary>
	public void OnReplay()
	{
		var anim = GetComponent<Animation>();
		if (anim == null)
			return;
		anim.Stop();
		if (!string.IsNullOrEmpty(normalAnimation))
			anim.Play(normalAnimation);
	}

	/// <summary>Runs the button's handlers as a tap would (tutorials tap for the player).</summary>
	public void FakeClickMessage()
	{
		OnClick();
	}

	public void PlayAnimation(string clipName)
	{
		var anim = GetComponent<Animation>();
		if (anim != null)
			anim.Play(clipName);
	}

	public void StopAnimation(string clipName)
	{
		var anim = GetComponent<Animation>();
		if (anim != null)
			anim.Stop(clipName);
	}

	protected override void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			if (isEnabled)
				s_pressed = this;
		}
		else if (s_pressed == this)
		{
			s_pressed = null;
		}
		base.OnPress(isPressed);
	}

	protected override void OnClick()
	{
		if (!isEnabled)
			return;
		EventDelegate.Execute(onPress);
		base.OnClick();
	}

	void OnEnable()
	{
		OnReplay();
	}

	void OnDisable()
	{
		if (s_pressed == this)
			s_pressed = null;
	}
}
