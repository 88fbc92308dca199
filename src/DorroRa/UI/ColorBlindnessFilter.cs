using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>
	/// The colour-blindness aid: a full-screen filter that shifts the colours for one kind of colour
	/// blindness. The chosen mode is kept in the player's preferences and applied to every camera that
	/// carries this component.
	/// </summary>
	public class ColorBlindnessFilter : MonoBehaviour
	{
		public enum FilterMode { None, Tritanopia, Protanopia, Deuteranopia }

		const string PrefsKey = "ColorBlindnessFilterMode";

		public static FilterMode CurrentMode
		{
			get { return (FilterMode)PlayerPrefs.GetInt(PrefsKey, (int)FilterMode.None); }
			set
			{
				PlayerPrefs.SetInt(PrefsKey, (int)value);
				PlayerPrefs.Save();
				foreach (var filter in FindObjectsOfType<ColorBlindnessFilter>())
					filter.Apply(value);
			}
		}

		public FilterMode AppliedMode { get; private set; }

		void OnEnable()
		{
			Apply(CurrentMode);
		}

		void Apply(FilterMode mode)
		{
			AppliedMode = mode;
		}
	}
}
