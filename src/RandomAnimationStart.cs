using UnityEngine;

/// <summary>
/// Plays a looping decoration animation from a random point of its clip, so that copies of one
/// decoration don't move in step.
/// </summary>
public class RandomAnimationStart : MonoBehaviour
{
	Animation _animation;
	string _clipName;

	/// <summary>Loads the clip (folder + name) and starts it at a random time after delay seconds.</summary>
	public void SetAnimation(string clipName, float delay, string folder)
	{
		Reset();
		var clip = Resources.Load<AnimationClip>(folder + clipName);
		if (clip == null)
			return;
		_animation = GetComponent<Animation>() ?? gameObject.AddComponent<Animation>();
		_clipName = clip.name;
		clip.wrapMode = WrapMode.Loop;
		_animation.AddClip(clip, _clipName);
		if (delay > 0f)
			Invoke(nameof(PlayFromRandomTime), delay);
		else
			PlayFromRandomTime();
	}

	void PlayFromRandomTime()
	{
		if (_animation == null || _clipName == null)
			return;
		var state = _animation[_clipName];
		_animation.Play(_clipName);
		if (state != null)
			state.normalizedTime = Random.value;
	}

	/// <summary>Stops and forgets the animation.</summary>
	public void Reset()
	{
		CancelInvoke();
		if (_animation != null && _clipName != null)
		{
			_animation.Stop(_clipName);
			_animation.RemoveClip(_clipName);
		}
		_clipName = null;
	}
}
