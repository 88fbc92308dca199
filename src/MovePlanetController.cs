using UnityEngine;

/// <summary>
/// The rig of the trip between planets: Momo's rocket leaving (Out), arriving (In), taking off from a
/// cleared planet (Rocket), the vehicle landing (LandingTransport) and waiting (Idle). Each state is an
/// animation clip of the rig named after it; PlayAnimation returns its length so callers can wait it out.
/// </summary>
public class MovePlanetController : MonoBehaviour
{
	public enum eAnimationState { In, Out, Rocket, LandingTransport, Idle }

	[SerializeField] Animation _animation;
	[SerializeField] UIPanel _panel;

	Transform _homeParent;
	Vector3 _homePosition;
	bool _homeSaved;

	public eAnimationState State { get; private set; } = eAnimationState.Idle;

	public float PlayAnimation(eAnimationState state)
	{
		State = state;
		if (_animation == null)
			return 0f;
		string clipName = state.ToString();
		_animation.Stop();
		_animation.Play(clipName);
		var clipState = _animation[clipName];
		return clipState != null ? clipState.length : 0f;
	}

	public void ChangePanelDepth(int depth)
	{
		if (_panel != null)
			_panel.depth = depth;
	}

	/// <summary>Puts the rig under a planet's anchor (keeping its world place, or at the anchor).</summary>
	public void SetPosition(Transform parent, bool keepWorldPosition)
	{
		if (!_homeSaved)
		{
			_homeParent = transform.parent;
			_homePosition = transform.localPosition;
			_homeSaved = true;
		}
		transform.SetParent(parent, keepWorldPosition);
		if (!keepWorldPosition)
			transform.localPosition = Vector3.zero;
	}

	/// <summary>Brings the rig back to where it sat before SetPosition.</summary>
	public void ResetPosition()
	{
		if (!_homeSaved)
			return;
		transform.SetParent(_homeParent, false);
		transform.localPosition = _homePosition;
	}

	public void ResetState()
	{
		if (_animation != null)
			_animation.Stop();
		State = eAnimationState.Idle;
	}
}
