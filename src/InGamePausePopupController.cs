/*
 * Runs the in-game pause menu. Bind records the stage, saves its input flag and button states, and
 * then turns stage input off. It also shows the map number, or "BONUS" for bonus levels, syncs the
 * sound toggle icons and places the back button over the stage's pause button. The buttons are
 * wired only once the open animation finishes. OnClose restores the saved input flag and button
 * states unless the stage has already finished. Quit opens a confirm popup whose two callbacks
 * both close that popup and this one. The second callback also sends a MissionFail close
 * notification.
 */
using System;
using UnityEngine;

public class InGamePausePopupController : PopupController
{
	[Serializable]
	public class MainPopupObjects
	{
		public UILabel MapIndexLabel;
		public MPUIButton SoundButton;
		public MPUIButton BgmButton;
		public MPUIButton QuitButton;
		public MPUIButton BackButton;

		public GameObject BGMOn;
		public GameObject BGMOff;
		public GameObject SFXOn;
		public GameObject SFXOff;
	}

	public MainPopupObjects MainPopup;

	private Stage stage;
	/// <summary>
	/// Holds the stage's input flag as it was in Bind, so OnClose can put it back.
	/// </summary>
	private bool IsSavedEnableStage = true;

	private void ButtonInitialized()
	{
		MainPopup.BackButton.Initialized(OnClosePopup);
		MainPopup.SoundButton.Initialized(OnSoundButton);
		MainPopup.BgmButton.Initialized(OnBgmButton);
		// The confirm popup is loaded from the given prefab folder, and Bind is called on it only
		// if loading returned an instance.
		MainPopup.QuitButton.Initialized(() => {
			if( null != PopupManager.Instance )
			{
				PopupManager.Instance.OpenPopup<ConfirmQuitPopupController>("ConfirmQuitPopupController", (ConfirmQuitPopupController confirmQuitPopup) => {
					if( null != confirmQuitPopup )
					{
						confirmQuitPopup.Bind(stage, () => {
							confirmQuitPopup.OnClosePopup();
							OnClosePopup();
						}, () => {
							confirmQuitPopup.OnClosePopup();
							OnClosePopup();
							Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnClosePopup, Momo.eInGamePopupType.MissionFail, true);
						});
					}
				}, null, null, "Prefabs/UI/Popup/");
			}
		});
	}

	protected override void OnOpenAnimationFinished(string stateName)
	{
		this.ButtonInitialized();
	}

	protected override void OnClose()
	{
		// Stage must already be set by Bind here. A finished stage keeps input disabled and its
		// buttons as they are.
		if( false == this.stage.isFinished )
		{
			this.stage.inputEnabled = this.IsSavedEnableStage;

			this.stage.InGameUI.RevertAllButtonsState();
		}

		base.OnClose();
	}

	private void OnDestroy()
	{
		this.MainPopup.SoundButton.onPress.Clear();
		this.MainPopup.BgmButton.onPress.Clear();
		this.MainPopup.QuitButton.onPress.Clear();
		this.MainPopup.BackButton.onPress.Clear();
	}

	public void Bind(Stage stage)
	{
		this.stage = stage;

		// The flag is saved before input is turned off below; otherwise OnClose would restore
		// false.
		this.IsSavedEnableStage = stage.inputEnabled;

		stage.InGameUI.SavedAllButtonsState();

		stage.inputEnabled = false;

		string mapIndexString = stage.mapIndex.ToString();
		// Any map index at or above BONUS_MIN_LEVEL shows "BONUS" instead of its number.
		if (stage.mapIndex >= MapManager.BONUS_MIN_LEVEL)
		{
			mapIndexString = "BONUS";
		}
		this.MainPopup.MapIndexLabel.text = mapIndexString;

		RefreshVolumeButtonSprites();

		SetBackButtonPosition(stage.InGameUI.GetScreenPositionFromPauseButton());
	}

	private void SetBackButtonPosition(Vector3 targetScreenPos)
	{
		// The pause button's screen position is turned into world space through the panel's anchor
		// camera, so the back button lands on the spot where the pause button sits.
		MainPopup.BackButton.transform.position = this.Panel.anchorCamera.ScreenToWorldPoint(targetScreenPos);
	}

	private void OnSoundButton()
	{
		Momo.Settings.ToggleSoundMute();

		RefreshVolumeButtonSprites();
	}

	private void OnBgmButton()
	{
		Momo.Settings.ToggleBgmMute();

		RefreshVolumeButtonSprites();
	}

	private void RefreshVolumeButtonSprites()
	{
		// Each on/off pair is set to opposite states, so exactly one icon of each pair is visible
		// after every toggle.
		this.MainPopup.SFXOn.SetActive(false == Momo.Settings.SoundMute);
		this.MainPopup.SFXOff.SetActive(Momo.Settings.SoundMute);

		this.MainPopup.BGMOn.SetActive(false == Momo.Settings.BgmMute);
		this.MainPopup.BGMOff.SetActive(Momo.Settings.BgmMute);
	}
}
