/*
 * Strip button that shows its number and switches between its available and locked objects.
 * OnClick passes the stored number to OnClicked, if a handler is set.
 */
using UnityEngine;

namespace DorroRa.UI.Diary
{
	public class ToonListItem : MonoBehaviour
	{
		[SerializeField] private GameObject available;
		[SerializeField] private GameObject locked;
		[SerializeField] private UILabel toonNoLabel;

		private int toonNo;
		public System.Action<int> OnClicked;

		public bool Available
		{
			set
			{
				if (available != null)
					available.SetActive(value);

				if (locked != null)
					locked.SetActive(!value);
			}
		}

		public int ToonNo
		{
			set
			{
				toonNo = value;
				if (toonNoLabel != null)
					toonNoLabel.text = value.ToString();
			}
		}

		public void OnClick()
		{
			if (OnClicked == null) return;
			OnClicked(toonNo);
		}
	}
}
