/*
 * Applies localized text, fonts and per-language position and size to a configured list of UI
 * objects. Awake fills every entry once and registers LocalizeToTextObjects with Localization, so
 * it reruns whenever the language changes. The action returned by that registration is kept and
 * invoked in OnDestroy to undo it. Each LocalizeInfo pairs a GameObject with a string key, an
 * optional fallback text and a list of per-language transforms. LocalizeToTextObject reapplies one
 * entry, optionally with a new key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Momo
{
	[Serializable]
	public class TextLocalizer : MonoBehaviour
	{
		/// <summary>
		/// Holds the unregistration action returned by Localization.AddObserverToChangeLanguage; it
		/// stays null until Awake runs.
		/// </summary>
		private Action _cancelToObservingRefreshCommand;

		[SerializeField]
		public List<LocalizeInfo> LocalizeInfoList = new List<LocalizeInfo>();

		[Serializable]
		public class LocalizeTransform
		{
			[SerializeField]
			public SystemLanguage Language = SystemLanguage.English;
			[SerializeField]
			public Vector3 Position = Vector3.zero;
			[SerializeField]
			public Vector2 Interval = Vector3.zero;
			[SerializeField]
			public int FontSize = 20;
		}

		[Serializable]
		public class LocalizeInfo
		{
			public eLocalizedTextObjectType	UI_Type;
			public eLocalizedTextSizeType	Size_Type;
			public GameObject	TextObject;
			public string		StringKey = string.Empty;
			public string		FallbackText = string.Empty;

			[SerializeField]
			public List<LocalizeTransform> TransformList = new List<LocalizeTransform>();


			/// <summary>
			/// テキストサイズ調整
			/// </summary>
			/// <param name="selectedLanguage"></param>
			public void AdjustTextObjectTransform(SystemLanguage selectedLanguage)
			{
				// The first English entry serves as the fallback transform. When several entries
				// share a language, the earlier one wins. Example: with the list [Japanese,
				// English] and French selected, the English entry is applied.
				LocalizeTransform defaultData = null;
				foreach (LocalizeTransform data in TransformList) {
					if (data.Language == SystemLanguage.English) {
						defaultData = data;
						break;
					}
				}

				bool isSet = false;
				foreach (LocalizeTransform data in TransformList) {
					if (data.Language == selectedLanguage) {
						SetTransformLocalizing(data);
						isSet = true;
						break;
					}
				}

				// デフォルトをセット
				if (!isSet) {
					if (defaultData != null) {
						SetTransformLocalizing(defaultData);
					} else {
						Logger.LogError("[TextLocalizer/AdjustTextObjectTransform]not found default transform");
					}
				}
			}

			/// <summary>
			/// A UILabel takes priority over a UIEmojiLabel. FontSize is used as a scale only when
			/// neither exists, so the default 20 would scale the object to (20, 20, 1).
			/// </summary>
			private void SetTransformLocalizing(LocalizeTransform info)
			{
				TextObject.transform.localPosition = info.Position;

				// ラべルのフォントサイズ幅を変更
				UILabel label = TextObject.GetComponent<UILabel>();
				var emojilabel = TextObject.GetComponent<DorroRa.UI.UIEmojiLabel>();
				if (label != null) {
					label.fontSize = info.FontSize;
					// Interval components are floored, so 1.7 gives spacing 1 and -0.5 gives -1.
					label.spacingX = Mathf.FloorToInt(info.Interval.x);
					label.spacingY = Mathf.FloorToInt(info.Interval.y);
				} else if( emojilabel != null) {
					emojilabel.Size = info.FontSize;
				} else {
					// LabelがなければTransformのスケールを変更にする
					TextObject.transform.localScale = new Vector3(info.FontSize, info.FontSize, 1f);
				}
			}
		}

		private void Awake()
		{
			// 文字列をテキスト情報に当てはめる
			LocalizeToTextObjects();

			// 言語変更した時文字を再反映させる
			_cancelToObservingRefreshCommand = Localization.AddObserverToChangeLanguage(LocalizeToTextObjects);
		}

		private void OnDestroy()
		{
			// Skipped when Awake never ran, since the field is only set there.
			if (_cancelToObservingRefreshCommand != null) {
				_cancelToObservingRefreshCommand();
			}
		}

		/// <summary>
		/// Linear search that returns the first entry whose TextObject equals the argument, or null
		/// when none does.
		/// </summary>
		private LocalizeInfo GetLocalizeObject(GameObject textObject)
		{
			for (int i = 0; i < LocalizeInfoList.Count; ++i) {
				LocalizeInfo info = LocalizeInfoList[i];
				if (textObject == info.TextObject) {
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// 指定したテキストオブジェクトにローカライズする
		/// </summary>
		/// <param name="textObject"></param>
		/// <param name="stringKey"></param>
		public void LocalizeToTextObject(GameObject textObject, string stringKey)
		{
			var info = GetLocalizeObject(textObject);
			if (info != null) {
				// Reached only when the matched entry's field is empty, which requires the
				// argument itself to compare equal to null.
				if (null == info.TextObject) {
					Logger.LogError("[TextLocalizer]Empty UI Object field detected - " + info.StringKey + ", " + base.gameObject.name);
					return;
				}

				string localizeStr = String.Empty;
				if (!stringKey.IsNullOrEmpty()) {

					// The new key is stored in the entry, so later refreshes on language change
					// keep using it. An empty key leaves the text unchanged but still reapplies
					// the font and transform.
					info.StringKey = stringKey;

					// With a fallback configured, a missing key shows the fallback. Without one,
					// Localization.Get decides what a missing key yields.
					if (!string.IsNullOrEmpty(info.FallbackText)) {
						if (Localization.HasKey(info.StringKey)) {
							localizeStr = Localization.Get(info.StringKey);
						} else {
							localizeStr = info.FallbackText;
						}
					} else {
						localizeStr = Localization.Get(info.StringKey);
					}

				}

				// テキストOBJ取得
				switch (info.UI_Type) {
				case eLocalizedTextObjectType.NGUI:
					var uiLabel = info.TextObject.GetComponent<UILabel>();
					if (uiLabel != null) {
						// フォント設定
						Localization.ApplyLocalizedFont(uiLabel, info.Size_Type);

						// 設定を言語に合わせて調整
						info.AdjustTextObjectTransform(Localization.GetSelectedLanguage());


						// 文字列代入
						if (!localizeStr.IsNullOrEmpty()) {
							uiLabel.text = localizeStr;
						}
					}

					// Both label kinds are checked independently, so an object carrying both gets
					// the font and transform applied once for each.
					var emojiLabel= info.TextObject.GetComponent<DorroRa.UI.UIEmojiLabel>();
					if( emojiLabel!= null) {
						// フォント設定
						Localization.ApplyLocalizedFont(emojiLabel, info.Size_Type);
						
						// 設定を言語に合わせて調整
						info.AdjustTextObjectTransform(Localization.GetSelectedLanguage());
						
						// 文字列代入
						if (!localizeStr.IsNullOrEmpty()) {
							emojiLabel.Text = localizeStr;
						}
					}
					break;

				// Unsupported and unknown types only log an error and change nothing.
				case eLocalizedTextObjectType.tk2D:
					Logger.LogError("[TextLocalizer]tk2d text not supported - " + info.StringKey + ", " + info.TextObject.name);
					break;
					
				default:
					Logger.LogError("[TextLocalizer]Unknown Text Object - " + info.StringKey + ", " + info.TextObject.name);
					break;
				}
			}
		}

		/// <summary>
		/// 言語に文字をセットする
		/// </summary>
		public void LocalizeToTextObjects()
		{
			// Same per-entry logic as LocalizeToTextObject, but driven by each entry's stored key.
			// Entries with an empty TextObject are logged and skipped, so the rest are still
			// processed.
			for (int i = 0; i < LocalizeInfoList.Count; ++i) {
				LocalizeInfo info = LocalizeInfoList[i];
				if (null == info.TextObject) {
					Logger.LogError("[TextLocalizer]Empty UI Object field detected - " + info.StringKey + ", " + base.gameObject.name);
					continue;
				}

				// 文章
				string localizeStr = String.Empty;
				if (!info.StringKey.IsNullOrEmpty()) {
					if (!string.IsNullOrEmpty(info.FallbackText)) {
						if (Localization.HasKey(info.StringKey)) {
							localizeStr = Localization.Get(info.StringKey);
						} else {
							localizeStr = info.FallbackText;
						}
					} else {
						localizeStr = Localization.Get(info.StringKey);
					}

				}


				// テキストOBJ取得
				switch (info.UI_Type) {
				case eLocalizedTextObjectType.NGUI:
					UILabel uiLabel = info.TextObject.GetComponent<UILabel>();
					if (null != uiLabel) {
						// フォント設定
						Localization.ApplyLocalizedFont(uiLabel, info.Size_Type);

						// 設定を言語に合わせて調整
						info.AdjustTextObjectTransform(Localization.GetSelectedLanguage());


						// 文字列代入
						if (!localizeStr.IsNullOrEmpty()) {
							uiLabel.text = localizeStr;
						}
					}

					var emojiLabel= info.TextObject.GetComponent<DorroRa.UI.UIEmojiLabel>();
					if( emojiLabel!= null) {
						// フォント設定
						Localization.ApplyLocalizedFont(emojiLabel, info.Size_Type);
						
						// 設定を言語に合わせて調整
						info.AdjustTextObjectTransform(Localization.GetSelectedLanguage());
						
						// 文字列代入
						if (!localizeStr.IsNullOrEmpty()) {
							emojiLabel.Text = localizeStr;
						}
					}

					break;

				case eLocalizedTextObjectType.tk2D:
					Logger.LogError("[TextLocalizer]tk2d text not supported - " + info.StringKey + ", " + info.TextObject.name);
					break;

				default:
					Logger.LogError("[TextLocalizer]Unknown Text Object - " + info.StringKey + ", " + info.TextObject.name);
					break;
				}

			}
		}
	}
}
