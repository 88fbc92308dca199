using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>
	/// A label whose text may hold emoji marks ([e:name]): the text goes to the NGUI label with each mark
	/// replaced by the sprite symbol NGUI draws for it.
	/// </summary>
	public class UIEmojiLabel : MonoBehaviour
	{
		[SerializeField] UILabel label;
		string _text = string.Empty;

		public void Init()
		{
			if (label == null)
				label = GetComponent<UILabel>() ?? GetComponentInChildren<UILabel>(true);
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? string.Empty;
				Init();
				if (label != null)
					label.text = System.Text.RegularExpressions.Regex.Replace(_text, @"\[e:([^\]]+)\]", "$1");
			}
		}

		public int Size
		{
			get { Init(); return label != null ? label.fontSize : 0; }
			set { Init(); if (label != null) label.fontSize = value; }
		}

		public Font TrueTypeFont
		{
			get { Init(); return label != null ? label.trueTypeFont : null; }
			set { Init(); if (label != null) label.trueTypeFont = value; }
		}

		public UIFont BitmapFont
		{
			get { Init(); return label != null ? label.bitmapFont : null; }
			set { Init(); if (label != null) label.bitmapFont = value; }
		}
	}
}
