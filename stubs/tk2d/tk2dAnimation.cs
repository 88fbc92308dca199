// Stand-in for 2D Toolkit (tk2d, Unikron Software): sprite animation clips, libraries and the sprite
// animator. Playing is kept as state and advanced on the engine's player loop: a clip plays for its
// length (frames / fps), shows its frames' sprites when they name one, and a clip that does not loop
// then stops and calls AnimationCompleted. The clip libraries are editor assets that are not rebuilt,
// so a clip name a library does not hold gets a blank clip of one second that plays once.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;

	public float Duration => fps > 0 && frames != null ? frames.Length / fps : 0f;

	internal static tk2dSpriteAnimationClip Blank(string name)
	{
		return new tk2dSpriteAnimationClip { name = name, fps = 1.0f, wrapMode = WrapMode.Once, frames = new[] { new tk2dSpriteAnimationFrame { spriteId = -1 } } };
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>
	/// A name that no clip holds makes this stub add a blank one-second clip that plays once, and
	/// return it, where tk2d returns null.
	/// </summary>
	public tk2dSpriteAnimationClip GetClipByName(string name) => Find(ref clips, name);

	public tk2dSpriteAnimationClip GetClipById(int id) => clips != null && id >= 0 && id < clips.Length ? clips[id] : null;

	internal static tk2dSpriteAnimationClip Find(ref tk2dSpriteAnimationClip[] clips, string name)
	{
		if (name == null)
			return null;
		clips ??= new tk2dSpriteAnimationClip[0];
		foreach (var c in clips)
			if (c != null && c.name == name)
				return c;
		var blank = tk2dSpriteAnimationClip.Blank(name);
		Array.Resize(ref clips, clips.Length + 1);
		clips[clips.Length - 1] = blank;
		return blank;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;
	[SerializeField] int defaultClipId;
	[NonSerialized] tk2dSpriteAnimationClip[] ownClips; // clips of an animator that has no library
	[NonSerialized] tk2dSpriteAnimationClip currentClip;
	[NonSerialized] bool playing;
	[NonSerialized] float clipTime;
	[NonSerialized] tk2dBaseSprite sprite;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
	public int DefaultClipId { get { return defaultClipId; } set { defaultClipId = value; } }
	public tk2dSpriteAnimationClip DefaultClip => library != null ? library.GetClipById(defaultClipId) : (ownClips != null && defaultClipId >= 0 && defaultClipId < ownClips.Length ? ownClips[defaultClipId] : null);
	public tk2dSpriteAnimationClip CurrentClip => currentClip;
	public bool Playing => playing;
	public float ClipTimeSeconds => clipTime;
	public float ClipFps => currentClip != null ? currentClip.fps : 0f;

	public tk2dBaseSprite Sprite
	{
		get { if (sprite == null) sprite = GetComponent<tk2dBaseSprite>(); return sprite; }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name) => library != null ? library.GetClipByName(name) : tk2dSpriteAnimation.Find(ref ownClips, name);

	public bool IsPlaying(string name) => playing && currentClip != null && currentClip.name == name;
	public bool IsPlaying(tk2dSpriteAnimationClip clip) => playing && currentClip != null && currentClip == clip;

	public void Play() { Play(currentClip ?? DefaultClip ?? GetClipByName("")); }
	public void Play(string name) { Play(GetClipByName(name)); }

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null)
			return;
		currentClip = clip;
		clipTime = 0f;
		ShowFrame(0);
		playing = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single;
	}

	public void PlayFrom(string name, float clipStartTime)
	{
		Play(name);
		clipTime = clipStartTime;
	}

	public void Stop() { playing = false; }

	public void StopAndResetFrame()
	{
		if (currentClip != null)
			ShowFrame(0);
		Stop();
	}

	internal override void EngineUpdate()
	{
		if (!playing || currentClip == null)
			return;
		var clip = currentClip;
		clipTime += Time.deltaTime;
		int count = clip.frames != null ? clip.frames.Length : 0;
		int frame = (int)(clipTime * clip.fps);
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Once:
				if (clipTime >= clip.Duration)
				{
					ShowFrame(count - 1);
					playing = false;
					AnimationCompleted?.Invoke(this, clip);
					return;
				}
				ShowFrame(frame);
				break;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
				int start = Math.Clamp(clip.loopStart, 0, Math.Max(0, count - 1));
				ShowFrame(frame < count ? frame : start + (frame - start) % Math.Max(1, count - start));
				break;
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
				int period = Math.Max(1, 2 * count - 2);
				int f = frame % period;
				ShowFrame(f < count ? f : period - f);
				break;
			default:
				ShowFrame(count > 0 ? frame % count : 0);
				break;
		}
	}

	void ShowFrame(int index)
	{
		var frames = currentClip.frames;
		if (frames == null || frames.Length == 0)
			return;
		var frame = frames[Math.Clamp(index, 0, frames.Length - 1)];
		if (frame != null && frame.spriteId >= 0 && Sprite != null)
		{
			if (frame.spriteCollection != null)
				Sprite.SetSprite(frame.spriteCollection, frame.spriteId);
			else
				Sprite.SetSprite(frame.spriteId);
		}
	}
}
