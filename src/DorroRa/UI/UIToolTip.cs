using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>A tool-tip balloon: a tap shows it for a few seconds, a second tap hides it.</summary>
	public class UIToolTip : MonoBehaviour
	{
		[SerializeField] GameObject balloon;
		[SerializeField] float showSeconds = 2f;

		GameObject Target => balloon != null ? balloon : gameObject;

		public void OnToggle()
		{
			CancelInvoke(nameof(Hide));
			bool show = !(balloon != null && balloon.activeSelf);
			if (show)
			{
				Target.SetActive(true);
				Invoke(nameof(Hide), showSeconds);
			}
			else
			{
				Hide();
			}
		}

		void Hide()
		{
			if (balloon != null)
				balloon.SetActive(false);
		}
	}
}
