using System;
using DorroRa.Scene;
using UnityEngine;

/// <summary>
/// The buttons in the middle of a planet: play the next stage, travel to the next planet once this one
/// is done, or "coming soon" when no planet follows. The planet's ChapterController hands in the actions.
/// </summary>
public class PlayButtons : MonoBehaviour
{
	[SerializeField] MPUIButton playButton;
	[SerializeField] MPUIButton nextChapterButton;
	[SerializeField] MPUIButton commingSoonButton;
	[SerializeField] TutorialArrow playButtonFinger;
	[SerializeField] float startPopupOpenDelay;

	public Action OnPlayButtonClicked;
	public Action OnNextChapterButtonClicked;
	public Action OnCommingSoonButtonClicked;

	public TutorialArrow PlayButtonFinger => playButtonFinger;

	/// <summary>Seconds the lobby waits after the play button's effect before opening the start popup.</summary>
	public float StartPopupOpenDelay => startPopupOpenDelay;

	void Awake()
	{
		if (playButton != null) playButton.Initialized(() => OnPlayButtonClicked?.Invoke());
		if (nextChapterButton != null) nextChapterButton.Initialized(() => OnNextChapterButtonClicked?.Invoke());
		if (commingSoonButton != null) commingSoonButton.Initialized(() => OnCommingSoonButtonClicked?.Invoke());
	}

	/// <summary>Shows the one button that fits the planet's state.</summary>
	public void UpdateButtonStatus()
	{
		var chapter = GetComponentInParent<ChapterController>();
		var status = chapter != null ? chapter.ChapterStatus : ZoneStatus.Locked;
		var common = SceneController.Common;
		bool finished = status == ZoneStatus.Completed || status == ZoneStatus.Cleared;
		bool hasNext = finished && UserManager.Instance.HasNextZone(chapter.GetChapterInfoData.ChapterId);

		SetActive(playButton, !finished && status != ZoneStatus.Locked && common != null && common.ActivedPlayButton);
		SetActive(nextChapterButton, hasNext && common != null && common.NextPlanetAvailable);
		SetActive(commingSoonButton, finished && !hasNext);
	}

	static void SetActive(MPUIButton button, bool active)
	{
		if (button != null && button.gameObject.activeSelf != active)
			button.gameObject.SetActive(active);
	}
}
