using UnityEngine;

/// <summary>
/// A tutorial balloon that replays a recorded board move (the map tool's simulation) as a preview;
/// the player can go on once it has been played through once.
/// </summary>
public class TutorialInGameSimulationDialog : TutorialDialog
{
	[SerializeField] UILabel frameLabel;

	public int CurrentFrame { get; private set; }
	public bool IsPlayedOnce { get; private set; }

	public void UpdateFrame(int frame)
	{
		CurrentFrame = frame;
		if (frameLabel != null)
			frameLabel.text = frame.ToString();
	}

	public void OnceComplete()
	{
		IsPlayedOnce = true;
		if (nextMark != null)
			nextMark.SetActive(true);
	}

	public override void Release()
	{
		CurrentFrame = 0;
		IsPlayedOnce = false;
		base.Release();
	}
}
