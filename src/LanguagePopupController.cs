/*
 * Lets the player pick one of seven languages. _Start wires each language button to
 * OnSelectionLanguage with its SystemLanguage, wires the close button, lays out the button grid
 * and then calls the base start. Bind reads the current localization language and highlights it. A
 * selection changes the localization language first and then updates the highlight. Every language
 * has a selected and an unselected object, always switched to opposite states.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LanguagePopupController : PopupController
{
	[Serializable]
	public class LanguageSettingObjects
	{
		public MPUIButton koreanButton;
		public MPUIButton englishButton;
		public MPUIButton spanishButton;
		public MPUIButton francaisButton;
		public MPUIButton portugueseButton;
		public MPUIButton thaiButton;
		public MPUIButton indonesianButton;

		public GameObject koreanSelected;
		public GameObject koreanUnselected;

		public GameObject englishSelected;
		public GameObject englishUnselected;

		public GameObject spanishSelected;
		public GameObject spanishUnselected;

		public GameObject francaisSelected;
		public GameObject francaisUnselected;

		public GameObject portugueseSelected;
		public GameObject portugueseUnselected;

		public GameObject thaiSelected;
		public GameObject thaiUnselected;

		public GameObject indonesianSelected;
		public GameObject indonesianUnselected;
	}

	[SerializeField]
	private LanguageSettingObjects	languageObjects;

	[SerializeField]
	private MPUIButton closeButton;

	[SerializeField]
	private UIGrid _buttonGrid;

	/// <summary>
	/// A lazy iterator that pairs each language with its selected marker. It reads languageObjects
	/// afresh on every enumeration.
	/// </summary>
	private IEnumerable<Tuple<SystemLanguage, GameObject>> _selectedLanguages
	{
		get
		{
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Korean, this.languageObjects.koreanSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.English, this.languageObjects.englishSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Spanish, this.languageObjects.spanishSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.French, this.languageObjects.francaisSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Portuguese, this.languageObjects.portugueseSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Thai, this.languageObjects.thaiSelected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Indonesian, this.languageObjects.indonesianSelected);
		}
	}

	/// <summary>
	/// Lists the same seven languages in the same order as _selectedLanguages, each paired with its
	/// unselected marker.
	/// </summary>
	private IEnumerable<Tuple<SystemLanguage, GameObject>> _unselectedLanguages
	{
		get
		{
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Korean, this.languageObjects.koreanUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.English, this.languageObjects.englishUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Spanish, this.languageObjects.spanishUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.French, this.languageObjects.francaisUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Portuguese, this.languageObjects.portugueseUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Thai, this.languageObjects.thaiUnselected);
			yield return new Tuple<SystemLanguage, GameObject>(SystemLanguage.Indonesian, this.languageObjects.indonesianUnselected);
		}
	}

	private MPUIButton selectedLanguageButton;

	/// <summary>
	/// Clears every handler wired in _Start when the popup object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		this.closeButton.onPress.Clear();
		this.languageObjects.englishButton.onPress.Clear();
		this.languageObjects.francaisButton.onPress.Clear();
		this.languageObjects.portugueseButton.onPress.Clear();
		this.languageObjects.spanishButton.onPress.Clear();
		this.languageObjects.thaiButton.onPress.Clear();
		this.languageObjects.indonesianButton.onPress.Clear();
		this.languageObjects.koreanButton.onPress.Clear();
	}

	public override void _Start()
	{
		this.closeButton.Initialized(this.OnClosePopup);

		this.languageObjects.englishButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.English);
			});

		this.languageObjects.francaisButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.French);
			});

		this.languageObjects.portugueseButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.Portuguese);
			});

		this.languageObjects.spanishButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.Spanish);
			});

		this.languageObjects.thaiButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.Thai);
			});

		this.languageObjects.indonesianButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.Indonesian);
			});


		this.languageObjects.koreanButton.Initialized(() =>
			{
				this.OnSelectionLanguage(SystemLanguage.Korean);
			});
		// The grid is repositioned after all buttons are set up and before the base start runs.
		_buttonGrid.Reposition();


		base._Start();
	}

	public void Bind()
	{
		var currentLanguage = Momo.Localization.GetSelectedLanguage();

		this.CheckSelectedLanguage(currentLanguage);
	}

	public override void OnClosePopup()
	{
		base.OnClosePopup();
	}

	private void OnOkButton()
	{
		this.OnClosePopup();
	}

	private void OnSelectionLanguage(SystemLanguage selectedLanguage)
	{
		// The localization change comes before the highlight update, so the highlight follows the
		// language actually chosen.
		Momo.Localization.ChangeLanguage(selectedLanguage);

		this.CheckSelectedLanguage(selectedLanguage);
	}

	/// <summary>
	/// For a language outside the seven, such as German, every selected marker turns off and every
	/// unselected marker turns on.
	/// </summary>
	private void CheckSelectedLanguage(SystemLanguage language)
	{
		foreach (var lan in this._selectedLanguages)
		{
			lan.Item2.SetActive(lan.Item1 == language);
		}

		foreach (var lan in this._unselectedLanguages)
		{
			lan.Item2.SetActive(lan.Item1 != language);
		}
	}
}
