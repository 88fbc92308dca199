// Stand-in for NGUI (Tasharen Entertainment), global namespace: buttons, toggles, input fields, progress
// bars and sliders, the popup list, the typewriter effect, animated alpha and sprite animation. Each keeps
// the state the game sets and reads back, and runs its EventDelegate lists when NGUI would: a button's
// onClick on a click, a toggle's onChange when its value changes, an input's onSubmit on the host's typed
// line, a bar's onChange when its value changes, the typewriter's onFinished when the text is out.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public GameObject tweenTarget;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;
	bool mEnabled = true;

	// Off when the component is disabled, or when its collider (if any) is.
	public virtual bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			var col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			var col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
		}
	}

	// The sprite of the tween target (this object when there is none) shows it while the button is on.
	public string normalSprite
	{
		get => mNormalSprite;
		set
		{
			mNormalSprite = value;
			GameObject target = tweenTarget != null ? tweenTarget : gameObject;
			var sprite = target.GetComponent<UISprite>();
			if (sprite != null && isEnabled)
				sprite.spriteName = value;
		}
	}

	protected virtual void OnPress(bool isPressed) { }

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();
	public static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	// Before Start the value is the starting state; after it, a toggle of a group cannot be turned off
	// by setting its value unless the group may have none on.
	public bool value
	{
		get => mStarted ? mIsActive : startsActive;
		set
		{
			if (!mStarted)
				startsActive = value;
			else if (group == 0 || value || optionCanBeNone)
				Set(value, true);
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (var toggle in list)
			if (toggle != null && toggle.group == group && toggle.value)
				return toggle;
		return null;
	}

	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	protected void Start()
	{
		if (mStarted)
			return;
		mStarted = true;
		mIsActive = startsActive;
		ShowState();
	}

	protected void OnClick()
	{
		if (enabled)
			value = !value;
	}

	// Turning one toggle of a group on turns the others of that group off. onChange runs for each toggle
	// that changed, with UIToggle.current set to it, unless it changed within another toggle's onChange.
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			ShowState();
			return;
		}
		if (mIsActive == state)
			return;
		if (group != 0 && state)
			foreach (var other in list)
				if (other != null && other != this && other.group == group)
					other.Set(false, notify);
		mIsActive = state;
		ShowState();
		if (notify && current == null)
		{
			UIToggle before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}

	void ShowState()
	{
		if (activeSprite != null)
			activeSprite.alpha = mIsActive ? 1f : 0f;
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText;

	// The label shows the value, or the label's first text when the value is empty.
	public string value
	{
		get => mValue;
		set
		{
			value = value ?? "";
			if (mDefaultText == null && label != null)
				mDefaultText = label.text;
			if (mValue == value)
				return;
			mValue = value;
			if (label != null)
				label.text = mValue.Length > 0 ? mValue : mDefaultText ?? "";
			UIInput before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}

	public void Submit()
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = before; }
	}

	// Host entry: the keyboard types the text into the input field on the object, then submits it.
	// Ignored when UI events are off or the object has no active input field.
	public static void HostType(GameObject go, string text)
	{
		if (UICamera.ignoreAllEvents || go == null || !go.activeInHierarchy)
			return;
		var input = go.GetComponent<UIInput>();
		if (input == null || !input.enabled)
			return;
		UICamera.selectedObject = go;
		input.value = text;
		input.Submit();
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;
	float mAlpha = 1f;

	// With steps, the value snaps to the nearest of numberOfSteps evenly spaced values.
	public float value
	{
		get => numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue;
		set => Set(value, true);
	}

	// The alpha of the bar's widget (the bar's own when it has none).
	public float alpha
	{
		get { var w = GetComponent<UIWidget>(); return w != null ? w.alpha : mAlpha; }
		set { mAlpha = value; var w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; }
	}

	public void Set(float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val)
			return;
		float before = value;
		mValue = val;
		if (notify && before != value && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIPopupList : MonoBehaviour { }

// Shows the label's text one character at a time, then runs onFinished.
public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public float delayOnPeriod;
	public float delayOnNewLine;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel mLabel;
	string mFullText = "";
	int mOffset;
	float mNextChar;
	bool mReset = true;
	bool mActive;

	public bool isActive => mActive;

	protected void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	// Starts typing the label's current text again; with finishCurrent, the text being typed is first
	// completed (and onFinished run).
	public void ResetToBeginning(bool finishCurrent = true)
	{
		if (finishCurrent)
			Finish();
		mReset = true;
		mActive = true;
		Update();
	}

	public void Finish()
	{
		if (!mActive)
			return;
		mActive = false;
		if (!mReset && mLabel != null)
		{
			mOffset = mFullText.Length;
			mLabel.text = mFullText;
		}
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
	}

	protected void Update()
	{
		if (!mActive)
			return;
		if (mReset)
		{
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel != null ? mLabel.text : "";
			mOffset = 0;
			mNextChar = 0f;
			mReset = false;
		}
		if (mLabel == null)
		{
			Finish();
			return;
		}
		float now = RealTime.time;
		while (mOffset < mFullText.Length && mNextChar <= now)
		{
			char c = mFullText[mOffset++];
			float delay = 1f / Mathf.Max(charsPerSecond, 1);
			if (c == '.' || c == '!' || c == '?')
				delay += delayOnPeriod;
			else if (c == '\n')
				delay += delayOnNewLine;
			mNextChar = mNextChar == 0f ? now + delay : mNextChar + delay;
		}
		mLabel.text = mFullText.Substring(0, mOffset);
		if (mOffset >= mFullText.Length)
			Finish();
	}
}

// Applies its alpha to the widget and the panel on its object every frame (an animation drives it).
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	protected void OnEnable() { LateUpdate(); }

	protected void LateUpdate()
	{
		var widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.alpha = alpha;
		var panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.alpha = alpha;
	}
}

// Plays the sprites of the atlas whose names start with the prefix, in name order, on the sprite of its
// object.
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;
	protected UISprite mSprite;
	protected float mDelta;
	protected int mIndex;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames => mSpriteNames.Count;
	public int framesPerSecond { get => mFPS; set => mFPS = value; }
	public bool loop { get => mLoop; set => mLoop = value; }
	public bool isPlaying => mActive;
	public int frameIndex { get => mIndex; set => mIndex = value; }

	public string namePrefix
	{
		get => mPrefix;
		set
		{
			if (mPrefix == value)
				return;
			mPrefix = value ?? "";
			RebuildSpriteList();
		}
	}

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0)
			return;
		mDelta += Mathf.Min(1f, RealTime.deltaTime);
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive)
				ShowFrame();
		}
	}

	void ShowFrame()
	{
		if (mSprite == null || mIndex < 0 || mIndex >= mSpriteNames.Count)
			return;
		mSprite.spriteName = mSpriteNames[mIndex];
		if (mSnap)
			mSprite.MakePixelPerfect();
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null)
			return;
		foreach (var s in mSprite.atlas.spriteList)
			if (s != null && (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix)))
				mSpriteNames.Add(s.name);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	public void Play() { mActive = true; }
	public void Pause() { mActive = false; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		ShowFrame();
	}
}
