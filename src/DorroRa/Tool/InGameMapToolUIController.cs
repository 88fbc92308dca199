/*
 * Drives the in-game map tool's UI. Lifecycle and option calls pass to the menu control, and each
 * is skipped when that control is unassigned. LoadGameScene and LoadCompleteGameScene bracket a
 * scene load by swapping the tool root for the loading root and back. Setting values are read from
 * and written to the menu's Setting tab. A game-speed scroll bar is mapped onto the stage's time
 * scale.
 */
using UniRx;
using UnityEngine;

namespace DorroRa.Tool
{
	public class InGameMapToolUIController : MonoBehaviour
	{
		public GameObject _toolRootObject;
		public GameObject loadingRoot;
		public UIMapToolMenuControl uiMenuControl;

		public UILabel _infoLabelBeforeStart;

		// description
		public GameObject DescriptionRoot;
		public UILabel _firstDescLabel;
		public UILabel _secondDescLabel;

		public string version;
		public UILabel label_Version;

		public UILabel Label_GameSpeed;
		/// <summary>
		/// These slow-motion scales fill the last steps of the speed scroll bar, after the
		/// whole-number speeds.
		/// </summary>
		private float[] debugSpeed = new float[]{ 0.5f, 0.1f };

		[HideInInspector]
		public bool showEvent_FinishByMissionComplete = false;

		[ContextMenu("UpdateVersion")]
		public void UpdateVersion()
		{
	        // Stamps the label with the date and time of the call, followed by the version text.
	        label_Version.text = string.Format("{0} {1}[{2}]", System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToShortTimeString(), version);
		}

		public void Init(StageControl control)
		{
			if (uiMenuControl != null)
			{
				uiMenuControl.Init(control);
			}
		}

		public void SubmitAll()
		{
			if (uiMenuControl != null)
				uiMenuControl.SubmitAll();
		}

		public void AllContentsClosed()
		{
			if (uiMenuControl != null)
				uiMenuControl.AllContentsClosed();
		}

        public  void InitOptions()
        {
            if (uiMenuControl != null)
                uiMenuControl.InitOptions();
        }

        public void RefreshOptions()
        {
            if (uiMenuControl != null)
                uiMenuControl.RefreshOptions();
        }

		public void SetLabelBeforStart(string text)
		{
			if (_infoLabelBeforeStart != null)
			{
				_infoLabelBeforeStart.gameObject.SetActive(true);
				_infoLabelBeforeStart.text = text;
			}
		}

		public void LoadGameScene()
		{
			SetLabelBeforStart("Loading GAME scene...");
			
			if (loadingRoot != null)
				loadingRoot.SetActive(true);

			if (_toolRootObject != null)
				_toolRootObject.SetActive(false);
		}


        /// <summary>
        /// Reverses LoadGameScene and also hides the info label that SetLabelBeforStart showed.
        /// </summary>
        public void LoadCompleteGameScene()
		{
			if (_toolRootObject != null)
				_toolRootObject.SetActive(true);

			if (loadingRoot != null)
				loadingRoot.SetActive(false);

			if (_infoLabelBeforeStart != null)
				_infoLabelBeforeStart.gameObject.SetActive(false);
		}
		
		public void SetDescLabel(string first, string second)
		{
			if (_firstDescLabel != null)
				_firstDescLabel.text = first;
			if (_secondDescLabel != null)
				_secondDescLabel.text = second;
			if (DescriptionRoot != null)
				DescriptionRoot.SetActive(false == CSharpExtension.IsNullOrEmpty(first) || false == CSharpExtension.IsNullOrEmpty(second));
		}

		public void SetEventOffset(int value)
		{
			// If the Setting tab is missing or has another type, the cast yields null and the
			// write is skipped.
			var settingContents = uiMenuControl.Get(UIMapToolMenuControl.MenuType.Tap_Set_Setting) as UIMapToolMenuContents_Setting;
			if (settingContents != null)
				settingContents.EventOffset = value;
		}

		public int GetEventOffset()
		{
			var settingContents = uiMenuControl.Get(UIMapToolMenuControl.MenuType.Tap_Set_Setting) as UIMapToolMenuContents_Setting;
			// Falls back to 0 when the Setting tab is missing.
			return settingContents == null ? 0 : settingContents.EventOffset;
		}

		public string GetBonusRate()
		{
			var settingContents = uiMenuControl.Get(UIMapToolMenuControl.MenuType.Tap_Set_Setting) as UIMapToolMenuContents_Setting;
			return settingContents == null ? string.Empty : settingContents._inputBonusRate.value;
		}

		public void OnGameSpeedScrollBarValueChanged(float value, int numberOfSteps)
		{
			// Turns the bar value into a step index: with 5 steps, 0.6 / 0.2 gives 3.
			int integeredSpeed = (int)(value / (1f / numberOfSteps));

			// Steps below this boundary give whole-number speeds, and the steps from it on use
			// debugSpeed.
			int DebuggingBoundaryIndex = numberOfSteps - debugSpeed.Length;
			// With 5 steps the boundary is 3. Steps 0 to 2 give speeds 1 to 3, step 3 gives 0.5,
			// and step 4 gives 0.1. A bar value of 1 reaches step 5, which the clamp keeps at 0.1.
			float setingTimeScale = integeredSpeed < DebuggingBoundaryIndex ? System.Convert.ToSingle(integeredSpeed + 1) : debugSpeed[Mathf.Min(integeredSpeed - DebuggingBoundaryIndex, debugSpeed.Length - 1)];

			StageControl.instance._stage.TimeScale = setingTimeScale;

			Label_GameSpeed.text = setingTimeScale.ToString();
		}

		public void ShowEvent_FinishByMissionComplete(bool show)
		{
			// Only stores the flag here; nothing in this class acts on it.
			this.showEvent_FinishByMissionComplete = show;
		}
	}
}
