/*
 * Fills one page of five constellation items. The zone id is pageIndex * 5 + slot + 1, so page 2,
 * slot 0 gives zone 11. Slots whose zone has no chapter info are hidden; the others are renamed to
 * their zone id and updated.
 */
using System;
using UnityEngine;

using Momo;
using DorroRa;
using DorroRa.Data;

public class ConstellationItemControl : MonoBehaviour
{
	[SerializeField]
	private ConstellationItem[] constellationItemList = null;

    public int pageIndex { get; private set; }

    public void UpdateData(int index, Action onOpenStartPopup = null, Action onCloseStartPopup = null)
	{
        this.pageIndex = index;

		// The count is fixed at five, so constellationItemList needs at least five entries.
		for(int i = 0; i < 5; i++)
		{
			int zoneId = index * 5 + i + 1;
			ChapterInfoData chapterInfo = ChapterDataManager.Instance.GetChapterInfo(zoneId);

			if(chapterInfo != null)
			{
				constellationItemList[i].gameObject.SetActive(true);
				constellationItemList[i].gameObject.name = zoneId.ToString();
                constellationItemList[i].UpdateData(chapterInfo, onOpenStartPopup, onCloseStartPopup);
            }
			else
			{
				constellationItemList[i].gameObject.SetActive(false);
			}
		}
	}
}
