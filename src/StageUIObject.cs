using DorroRa;
using UnityEngine;

/// <summary>
/// A stage button on a planet: the stage number, the medal won there and a story mark while the
/// stage's story is still unseen.
/// </summary>
public class StageUIObject : MonoBehaviour
{
	[SerializeField] UILabel stageLabel;
	[SerializeField] UISprite medalSprite;
	[SerializeField] GameObject storyMarker;

	public int StageNo { get; private set; }
	public StageClearGrade Medal { get; private set; }

	public void SetStage(int stageNo, StageClearGrade medal)
	{
		StageNo = stageNo;
		if (stageLabel != null)
			stageLabel.text = stageNo.ToString();
		SetMedal(medal);
		UpdateStoryMarkerVisibility();
	}

	public void SetMedal(StageClearGrade medal)
	{
		Medal = medal;
		if (medalSprite != null)
			medalSprite.spriteName = "medal_" + medal.ToString().ToLowerInvariant();
	}

	public void UpdateStoryMarkerVisibility()
	{
		if (storyMarker != null)
			storyMarker.SetActive(StageDataHelper.IsStoryStage(StageNo) && !StageDataHelper.HasStoryWatched(StageNo));
	}
}
