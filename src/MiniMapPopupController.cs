/*
 * Shows a scrolling minimap of chapters through a wrap content helper that renders each reused
 * entry by index. Bind resets the last chosen chapter, creates the helper once, and starts
 * RefreshMap. RefreshMap sizes the list and picks a start index near the user's current zone.
 * Choosing a chapter navigates the chapter list there and closes the popup.
 */
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Data;
using UnityEngine;

public class MiniMapPopupController : PopupController
{
	[SerializeField]
	private UIScrollView scrollView = null;
	[SerializeField]
	private UIWrapContent wrapcontent = null;
	[SerializeField]
	private MPUIButton moveCurrentPosButton = null;
	[SerializeField]
	private MPUIButton closeButton = null;

	private UIWrapContentHelper wrapcontentHelper = null;
	private int currentPlanetID = 0;

	[SerializeField]
	private Color color = Color.white;

	public override void _Start()
	{
		base._Start();
		moveCurrentPosButton.Initialized(OnClickCurrentPos);
		closeButton.Initialized(OnClosePopup);
	}

	public void Bind()
	{
		// Because this is reset to 0, the first choice after each opening always goes through.
		currentPlanetID = 0;

		if (wrapcontentHelper == null)
		{
			wrapcontentHelper = UIWrapContentHelper.Create(wrapcontent);
			wrapcontentHelper.OnRenderEvent = OnRenderItemWrapContent;
		}

		StartCoroutine(RefreshMap());
	}

	private System.Collections.IEnumerator RefreshMap()
	{
		// The list is set up after one fixed update instead of during Bind.
		yield return new WaitForFixedUpdate();

		// One extra slot past ZoneCount is always rendered. The render callback shows it as coming
		// soon.
		int maxCount = Singleton<UserManager>.Instance.ZoneCount + 1;

		// The start index begins two chapters before the current zone, is capped at LastZoneNo -
		// 4, and drops to 0 below 2. Current zone 3 gives 1, which becomes 0. Current zone 12 with
		// last zone 12 gives 10, which is capped to 8.
		int index = Singleton<UserManager>.Instance.userData.CurrentZoneNo - 2;

		if (index > Singleton<UserManager>.Instance.LastZoneNo - 4)
		{
			index = Singleton<UserManager>.Instance.LastZoneNo - 4;
		}
		else if (index < 2)
		{
			index = 0;
		}

		scrollView.DisableSpring();
		wrapcontentHelper.BeforeShowTween(maxCount, true, index);
	}

	private void OnRenderItemWrapContent(GameObject go, int idx)
	{
		// Wrap indices are 0-based and chapter ids are 1-based.
		var chapterId = idx + 1;
		var item = go.GetComponent<MiniMapItem>();
		if (null != item)
		{
			var data = ChapterDataManager.Instance.GetChapterInfo(chapterId);
			// An entry shows coming soon when its chapter data is missing or its index reaches
			// ZoneCount.
			if (data != null && idx < Singleton<UserManager>.Instance.ZoneCount)
			{
				item.name = chapterId.ToString();
                item.UpdateItem(data, id => { OnClickMoveButton(id);  });
            }
			else
			{
                item.SetComingSoon();
            }
		}
	}

	private void OnClickCurrentPos()
	{
		OnClickMoveButton(Singleton<UserManager>.Instance.userData.CurrentZoneNo );
	}

	private void OnClickMoveButton(int chapterId)
	{
		// Choosing the same chapter again does nothing, so the sound and navigation run once per
		// chapter for each opening.
		if (currentPlanetID == chapterId)
		{
			return;
		}

		currentPlanetID = chapterId;

		AudioController.Play(AudioNames.Lobby.MoveChapter);
		Singleton<ChapterManager>.Instance.GetChapterListView.SetNaviChapter(chapterId);

		OnClosePopup();
	}
}
