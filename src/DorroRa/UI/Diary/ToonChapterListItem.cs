/*
 * One chapter row of the diary list. It shows the chapter number and name, an optional separator,
 * and a grid of strip buttons sized to the chapter's strips. UpdateData reuses or trims the button
 * pool, then wires each button's click to pass the chapter number, strip id and strip number to
 * the given callback.
 */
using System.Collections.Generic;
using UnityEngine;
using DorroRa;

namespace DorroRa.UI.Diary
{
	public class ToonChapterListItem : MonoBehaviour
	{
		[SerializeField] private UILabel chapterNoLabel;
		[SerializeField] private UILabel chapterNameLabel;
		[SerializeField] private UIGrid toonListContent;
		[SerializeField] private ToonListItem toonListItemSource;
		[SerializeField] private GameObject separator;

		/// <summary>
		/// The click closures read this field when clicked, not when wired, so they use the last
		/// value set through ChapterNo.
		/// </summary>
		private int chapterNo;
		private List<ToonListItem> toonListItemInstances = new List<ToonListItem>();

		public int ChapterNo
		{
			set
			{
				chapterNo = value;
				if (chapterNoLabel != null)
					chapterNoLabel.text = value.ToString();
			}
		}

		public string ChapterName
		{
			set
			{
				if (chapterNameLabel != null)
					chapterNameLabel.text = value;
			}
		}

		public bool ShowSeparator
		{
			set
			{
				if (separator != null)
				{
					separator.SetActive(value);
				}
			}
		}

		private ToonListItem instantiateToonListItem()
		{
			var ret = Instantiate(toonListItemSource, toonListContent.transform);
			ret.gameObject.SetActive(true);
			toonListItemInstances.Add(ret);
			toonListContent.Reposition();

			return ret;
		}

		/// <summary>
		/// Surviving items are reused; extras are popped from the end and destroyed.
		/// </summary>
		private void setItemInstanceCount(int count)
		{
			while (toonListItemInstances.Count < count)
			{
				instantiateToonListItem();
			}

			while (toonListItemInstances.Count > count)
			{
				var removeComponent = toonListItemInstances.PopLast();
				Destroy(removeComponent.gameObject);
			}
		}

		public void UpdateData(List<DiaryToonData> datas, System.Action<int, int, int> onToonClick = null)
		{
			setItemInstanceCount(datas.Count);

			for (int ii = 0; ii < datas.Count; ii++)
			{
				// Copied to a local so each closure captures its own id rather than the shared
				// loop variable.
				var toonId = datas[ii].ToonID;
				toonListItemInstances[ii].ToonNo = datas[ii].ToonNo;
				toonListItemInstances[ii].Available = datas[ii].IsAvailable;
				// The toonNo argument comes from the button's own stored number.
				toonListItemInstances[ii].OnClicked = toonNo =>
				{
					if (onToonClick != null) onToonClick(chapterNo, toonId, toonNo);
				};
			}

			toonListContent.Reposition();
		}
	}
}
