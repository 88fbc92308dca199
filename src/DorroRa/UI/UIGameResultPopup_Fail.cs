/*
 * Shows the popup for a failed stage. Bind stores the retry and lobby callbacks, marks the result
 * animation as running, activates the root object, fills the level and description labels from
 * localization and wires the retry and close buttons. AnimationFinished clears the running flag
 * only once every animation reports done. Closing turns off the common scene's AutoStart before
 * the base close runs.
 */
using DorroRa.Scene;
using DorroRa.Service;
using System;
using UnityEngine;

namespace DorroRa.UI
{
	public class UIGameResultPopup_Fail : GameResultPopupController
	{
		[Serializable]
		private class FailPopupObjects
		{
			public GameObject RootObject;

			public MPUIButton RetryButton;

			public MPUIButton CloseButton;

			public UILabel LevelLabel;

			public UILabel DescLabel;

			public UILabel RetryButtonText;

			public Animation BreakHeartAnim;
		}

		[SerializeField]
		private FailPopupObjects failPopupObjects;

		private void OnDestroy()
		{
			failPopupObjects.RetryButton.onPress.Clear();
			failPopupObjects.CloseButton.onPress.Clear();
		}

		public override void AnimationFinished(string stateName, GameObject target, bool isAllFinished)
		{
			if (isAllFinished)
			{
				IsLookingResultAnimation = false;
			}
		}

		/// <summary>
		/// Bonus levels show only the localized bonus word, with no number. Other levels show the
		/// word plus the number, for example "LEVEL 12" when no translation exists. A null or empty
		/// lookup falls back to the key or to "LEVEL".
		/// </summary>
		private void SetLevel(UILabel label, int level, bool bonusLevel = false)
		{
			string text = null;
			if (bonusLevel)
			{
				text = Momo.Localization.Get("word_bonuslevel");
				if (text.IsNullOrEmpty())
				{
					text = "word_bonuslevel";
				}
			}
			else
			{
				text = Momo.Localization.Get("word_level");
				if (text.IsNullOrEmpty())
				{
					text = "LEVEL";
				}
				text = $"{text} {level}";
			}
			if (label != null)
			{
				label.text = text;
			}
		}

		public override void OnClosePopup()
		{
			if (null != SceneController.Common)
			{
				SceneController.Common.AutoStart = false;
			}
			base.OnClosePopup();
		}

		public void Bind(int stageNo, Action onRetryButton, Action onGoLobby)
		{
			OnGoLobby = onGoLobby;
			OnRetryButton = onRetryButton;
			base.IsLookingResultAnimation = true;
			stageLevel = stageNo;
			failPopupObjects.RootObject.SetActive(true);
			// A stage counts as a bonus level when its number is at least
			// MapManager.BONUS_MIN_LEVEL.
			SetLevel(failPopupObjects.LevelLabel, stageLevel, stageLevel >= MapManager.BONUS_MIN_LEVEL);
			failPopupObjects.RetryButton.Initialized(OnRetryBtn);
			failPopupObjects.CloseButton.Initialized(delegate
			{
				OnClosePopup();
			});
			string descKey = string.Empty;
			string descText = string.Empty;
			// The description key depends on whether the user is in the heart event state. A
			// missing translation shows the key itself.
			descKey = (Singleton<UserManager>.Instance.userData.IsHeartEventState ? "popup_fail_des_3" : "popup_fail_des_2");
			descText = Momo.Localization.Get(descKey);
			if (descText.IsNullOrEmpty())
			{
				descText = descKey;
			}
			if (failPopupObjects.DescLabel != null)
			{
				failPopupObjects.DescLabel.text = descText;
			}
		}
	}
}
