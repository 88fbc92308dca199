/*
 * Lets the player pick a color-blindness filter mode with four toggles, holding the choice in
 * currFilterMode until it is confirmed. OnOpen loads the active mode and syncs the toggles, each
 * toggle change recomputes the pending mode, and only OnChangesConfirm writes it back to
 * ColorBlindnessFilter.CurrentMode and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorroRa.UI
{
	public class ColorPerceptionPopupController : PopupController
	{
		private ColorBlindnessFilter.FilterMode currFilterMode;

		[UnityEngine.SerializeField]
		private UIToggle noneToggle;

		[UnityEngine.SerializeField]
		private UIToggle tritanopiaToggle;

		[UnityEngine.SerializeField]
		private UIToggle protanopiaToggle;

		[UnityEngine.SerializeField]
		private UIToggle deuteranopiaToggle;

		/// <summary>
		/// Pairs each filter mode with its toggle; this order decides which mode wins if several
		/// toggles read on.
		/// </summary>
		public IEnumerable<Tuple<ColorBlindnessFilter.FilterMode, UIToggle>> Toggles
		{
			get
			{
				yield return new Tuple<ColorBlindnessFilter.FilterMode, UIToggle>(ColorBlindnessFilter.FilterMode.None, noneToggle);
				yield return new Tuple<ColorBlindnessFilter.FilterMode, UIToggle>(ColorBlindnessFilter.FilterMode.Tritanopia, tritanopiaToggle);
				yield return new Tuple<ColorBlindnessFilter.FilterMode, UIToggle>(ColorBlindnessFilter.FilterMode.Protanopia, protanopiaToggle);
				yield return new Tuple<ColorBlindnessFilter.FilterMode, UIToggle>(ColorBlindnessFilter.FilterMode.Deuteranopia, deuteranopiaToggle);
			}
		}

		public override void OnOpen()
		{
			base.OnOpen();

			currFilterMode = ColorBlindnessFilter.CurrentMode;
			foreach (var pair in Toggles)
			{
				pair.Item2.Set(pair.Item1 == currFilterMode, false);
			}
		}

		public void OnSelectToggle()
		{
			// The nullable cast lets FirstOrDefault return null when no toggle is on, so that case
			// falls back to None instead of the enum's default value.
			currFilterMode =
				Toggles.Where(t => t.Item2.value).Select(t => (ColorBlindnessFilter.FilterMode?)t.Item1).FirstOrDefault()
				?? ColorBlindnessFilter.FilterMode.None;
		}

		public void OnChangesConfirm()
		{
			ColorBlindnessFilter.CurrentMode = currFilterMode;
			OnClosePopup();
		}
	}
}
