/*
 * Builds the diary's comic-strip list from the zone and stage tables and switches between that
 * list and a single-strip view. Initialize makes one DiaryToonChapterData per zone and passes the
 * list to UpdateData. UpdateData sizes the chapter rows and gives each row ShowToonImage as its
 * click callback. ShowToonImage loads the strip's popup prefab under toonImageRoot and cross-fades
 * to the image pane through transitView. It also sets the page arrows from the flattened list of
 * available strips, which the arrow handlers step through using currentToonID. Going back to the
 * list through currentView clears the open zone and strip ids.
 */
using static DorroRa.Config;
using static DorroRa.Config.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Momo;
using static Momo.ConstantValues;
using DorroRa.Network;
using UnityEngine;

namespace DorroRa.UI.Diary
{
	public class DiaryToonViewController : DiaryViewControllerBase
	{
		/// <summary>
		/// The two panes this controller cross-fades between; once a transition completes, only the
		/// target pane stays active.
		/// </summary>
		public enum DiaryToonView
		{
			ToonList,
			ToonImage
		}

		[SerializeField] private Transform toonListParent;
		[SerializeField] private UITable episodeTable;
		[SerializeField] private ToonChapterListItem toonChapterListItemSource;
		[SerializeField] private UIWidget toonListView;
		[SerializeField] private UIWidget toonImageView;
		[SerializeField] private Transform toonImageRoot;
		[SerializeField] private UILabel toonViewChapterNo;
		[SerializeField] private UILabel toonViewToonName;
		[SerializeField] private GameObject scrollWindowObj;
		[SerializeField] private MPUIButton leftPageButton;
		[SerializeField] private MPUIButton rightPageButton;
		[SerializeField] private UIScrollView toonListScrollview;

		/// <summary>
		/// Both ids are -1 while no strip is open. ShowToonImage sets them, and setting currentView
		/// to ToonList resets them; the page arrows find their position from currentToonID.
		/// </summary>
		private int currentZoneNo = -1;
		private int currentToonID = -1;
		private GameObject toonImageInst;
		private List<ToonChapterListItem> toonChapterListItemInstances = new List<ToonChapterListItem>();
		/// <summary>
		/// Holds the data from the last UpdateData; its available strips, flattened in chapter
		/// order, give the paging order.
		/// </summary>
		private List<DiaryToonChapterData> toonDataList;
		/// <summary>
		/// Handle of the delayed arrow coroutine; ShowToonImage stops it first so only one timer
		/// runs at a time.
		/// </summary>
		private Coroutine arrowAni;

		/// <summary>
		/// Write-only; it toggles the panes' GameObjects rather than their alpha, so it sets the
		/// final state that a fade ends in.
		/// </summary>
		public DiaryToonView currentView
		{
			set
			{
				if (toonListView != null) toonListView.gameObject.SetActive(value == DiaryToonView.ToonList);
				if (toonImageView != null) toonImageView.gameObject.SetActive(value == DiaryToonView.ToonImage);

				if (value == DiaryToonView.ToonList)
				{
					currentZoneNo = -1;
					currentToonID = -1;
				}
			}
		}

		/// <summary>
		/// Each clone is activated explicitly, and the table is repositioned after every add.
		/// </summary>
		private ToonChapterListItem instantiateToonChapterListItem()
		{
			var ret = Instantiate(toonChapterListItemSource, episodeTable.transform);
			ret.gameObject.SetActive(true);
			toonChapterListItemInstances.Add(ret);
			episodeTable.Reposition();

			return ret;
		}

		/// <summary>
		/// Collects any ToonChapterListItem already under toonListParent into the instance list,
		/// then grows or trims to count. Example: count 5 with 2 found gives 3 new instantiations;
		/// surplus entries are popped from the end and destroyed.
		/// </summary>
		private void setItemInstanceCount(int count)
		{
			for (var ii = 0; ii < toonListParent.childCount; ii++)
			{
				var child = toonListParent.GetChild(ii);
				var spawnedComponent = child.GetComponent<ToonChapterListItem>();
				if (spawnedComponent != null)
				{
					toonChapterListItemInstances.Add(spawnedComponent);
				}
			}

			while (toonChapterListItemInstances.Count < count)
			{
				instantiateToonChapterListItem();
			}

			while (toonChapterListItemInstances.Count > count)
			{
				var removeComponent = toonChapterListItemInstances.PopLast();
				Destroy(removeComponent.gameObject);
			}
		}

		public void Initialize()
		{
			var gameInfoTable = GameInfoTableFactory.Instance.CreateGameInfoTable("Story", true);

			List<DiaryToonChapterData> list = new List<DiaryToonChapterData>();

			// Every zone produces a chapter, even one without story stages, so the row count
			// equals the zone count.
			foreach (var zone in ZoneTable.list)
			{
				int zoneNo = ZoneDataHelper.ZoneIdToZoneNo(zone.type);

				DiaryToonChapterData zoneData = new DiaryToonChapterData();

				zoneData.ChapterNo = zoneNo;
				// The key is zero-padded to three digits, so zone 7 reads "story_zone_007".
				zoneData.ChapterName = Localization.Get("story_zone_" + zoneNo.ToString("D3"));
				zoneData.ToonDataList = new List<DiaryToonData>();

				// Numbering restarts at 1 for each zone and advances only for positive story ids.
				// Example: stage ids [12, 0] then [15] give #1 for 12 and #2 for 15.
				int toonNo = 1;
				var searchStageList = zone.stages.Where(s => s.has_story());

				foreach (var stage in searchStageList)
				{
					// Bonus stages add no strips and use up no numbers.
					if (stage.is_bonus_stage())
						continue;

					for (int ii = 0; ii < stage.story_ids.Count; ii++)
					{
						int stageNo = StageDataHelper.StageIdToStageNo(stage.id);

						if (stage.story_ids[ii] > 0)
						{
							// IsAvailable depends only on the stage, so all strips of one stage
							// share the same lock state.
							zoneData.ToonDataList.Add(new DiaryToonData
							{
								ToonNo = toonNo,
								ChapterNo = zoneNo,
								IsAvailable = StageDataHelper.IsUnlockStoryCut(stageNo),
								ToonID = stage.story_ids[ii]
							});
							toonNo++;
						}
					}
				}
				list.Add(zoneData);
			}

			UpdateData(list);
			var popupController = GetComponentInParent<PopupController>();
			if (popupController != null)
			{
				// Applies the current depth at once, then subscribes so later depth changes reach
				// every panel too.
				PopupCtrl_onDepthChanged(popupController.Depth);
				popupController.onDepthChanged += PopupCtrl_onDepthChanged;
			}

			leftPageButton.Initialized(OnClickLeftPageButton);
			rightPageButton.Initialized(OnClickRightPageButton);
		}

		public override void Show()
		{
			base.Show();
			// If the image pane was left open, fades back to the list; otherwise just resets the
			// list's scroll position.
			if (toonImageView.gameObject.activeSelf)
			{
				ShowToonListView();
			}
			else
			{
				toonListScrollview.ResetPosition();
			}
		}

		private void PopupCtrl_onDepthChanged(int depth)
		{
			// The true argument includes inactive children, so the hidden pane's panels also get
			// the depth.
			var uiPanels = GetComponentsInChildren<UIPanel>(true);
			foreach (var uiPanel in uiPanels)
			{
				uiPanel.depth = depth;
			}
		}

		/// <summary>
		/// Row ii shows datas[ii]; rows beyond datas.Count are destroyed by setItemInstanceCount.
		/// </summary>
		public void UpdateData(List<DiaryToonChapterData> datas)
		{
			setItemInstanceCount(datas.Count);

			for (int ii = 0; ii < datas.Count; ii++)
			{
				// ii > 2 leaves the separator off the first three rows and shows it from the
				// fourth onward.
				toonChapterListItemInstances[ii].ShowSeparator = ii > 2;
				toonChapterListItemInstances[ii].ChapterNo = datas[ii].ChapterNo;
				toonChapterListItemInstances[ii].ChapterName = datas[ii].ChapterName;
				toonChapterListItemInstances[ii].UpdateData(datas[ii].ToonDataList, ShowToonImage);
			}

			episodeTable.Reposition();

			// Stored for ShowToonImage and the arrow handlers, which rebuild their paging list
			// from it.
			toonDataList = datas;
		}

		/// <summary>
		/// At start, both panes are activated, the target is set to alpha 0 and the other to 1, and
		/// then onStart runs. Over time seconds the target fades in while the other fades out. On
		/// completion, currentView hides the other pane before onComplete runs.
		/// </summary>
		private void transitView(DiaryToonView toView, float time = 0.2f, Action onStart = null, Action onComplete = null)
		{
			LeanTween.value(0, 1, time).setOnStart(() =>
			{
				if (toonListView != null) toonListView.gameObject.SetActive(true);
				if (toonImageView != null) toonImageView.gameObject.SetActive(true);

				toonListView.alpha = (toView == DiaryToonView.ToonList ? 0 : 1);
				toonImageView.alpha = (toView == DiaryToonView.ToonImage ? 0 : 1);

				if (onStart != null) onStart();
			}).setOnUpdate(delegate (float v)
			{
				toonListView.alpha = toView == DiaryToonView.ToonList ? v : (1 - v);
				toonImageView.alpha = toView == DiaryToonView.ToonImage ? v : (1 - v);
			}).setOnComplete(() =>
			{
				// Setting currentView to ToonList here also clears currentZoneNo and
				// currentToonID.
				currentView = toView;
				if (onComplete != null) onComplete();
			});
		}

		public void ShowToonListView()
		{
			transitView(DiaryToonView.ToonList);
		}

		/// <summary>
		/// Reached from row clicks and from both page arrows.
		/// </summary>
		public void ShowToonImage(int chapterNo, int toonId, int toonNo)
		{
			if (null != this.arrowAni)
			{
				StopCoroutine(this.arrowAni);
				this.arrowAni = null;
			}

			// The query is deferred, so First and Last below each re-enumerate the chapters in
			// order and keep only available strips.
			var usableList = toonDataList.SelectMany(d => d.ToonDataList).Where(t => t.IsAvailable);

			// The previous strip is destroyed so that only one instance sits under toonImageRoot.
			if (toonImageInst != null)
			{
				Destroy(toonImageInst);
			}

			toonViewChapterNo.text = chapterNo.ToString();
			toonViewToonName.text = string.Format("{0} #{1}", Localization.Get("story_zone_" + chapterNo.ToString("D3")), toonNo);
			currentZoneNo = chapterNo;
			currentToonID = toonId;

			// The left arrow is hidden on the first available strip and the right arrow on the
			// last. Example: available ids [3, 5, 9] with toonId 9 shows left and hides right.
			leftPageButton.gameObject.SetActive(usableList.First().ToonID != toonId);
			// isMaxToonID is true when toonId is not the last available strip, that is, when a
			// next page exists.
			bool isMaxToonID = (usableList.Last().ToonID != toonId);
			rightPageButton.gameObject.SetActive(isMaxToonID);
			if (isMaxToonID)
			{
				UISprite sprite = rightPageButton.GetComponent<UISprite>();
				sprite.spriteName = "diary_toon_next_arrow";
				sprite.MakePixelPerfect();
				rightPageButton.StopAnimation("Diary_Reward_Arrow");
				// Resets the right arrow to its still sprite and restarts the ten-second timer for
				// each strip shown.
				arrowAni = StartCoroutine(StartChcekArrowAnimation());
			}

			// From the list, the popup is created in the fade's onStart so it appears as the image
			// pane fades in. When paging inside the image pane, it is created immediately.
			if (toonListView.gameObject.activeSelf)
			{
				transitView(DiaryToonView.ToonImage, 0.2f,
					() => { CreateStoryPopup(Name.StoryPrefabName(toonId)); });
			}
			else
			{
				CreateStoryPopup(Name.StoryPrefabName(toonId));
			}

			// Sent on every open, including opens through the page arrows.
			Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("UX Comics View_Times", null, null, AppEventParam.New("DataId", toonId));
		}

		/// <summary>
		/// After ten seconds on one strip, swaps the right arrow's sprite and plays its animation,
		/// unless ShowToonImage stops it first.
		/// </summary>
		private IEnumerator StartChcekArrowAnimation()
		{
			yield return new WaitForSeconds(10);

			UISprite sprite = rightPageButton.GetComponent<UISprite>();
			sprite.spriteName = "diary_star_next_arrow_on";
			sprite.MakePixelPerfect();
			rightPageButton.PlayAnimation("Diary_Reward_Arrow");
		}

		/// <summary>
		/// If the prefab doesn't load, the error is logged and nothing is created, so the image
		/// pane stays empty.
		/// </summary>
		private void CreateStoryPopup(string imgName)
		{
			var toonPopupPrefab = Resources.Load<GameObject>(Path.GetStoryPopupPath(imgName));

			if (toonPopupPrefab == null)
			{
				Logger.LogError("[DiaryToonViewController/ShowToonImage] Failed to load resource. path : " + Path.GetStoryPopupPath(imgName));
				return;
			}

			toonImageInst = Instantiate(toonPopupPrefab);
			if (toonImageInst != null)
			{
				// After reparenting, local position and scale are reset so the popup sits at the
				// root's origin at unit size.
				toonImageInst.transform.parent = toonImageRoot;
				toonImageInst.transform.localPosition = Vector3.zero;
				toonImageInst.transform.localScale = Vector3.one;
				toonImageInst.SetActive(true);

				var storyController = toonImageInst.GetComponent<StoryPopupController>();

				if (storyController != null)
				{
					// The scale is set on the shared root rather than the instance: 0.55 for intro
					// popups and 0.7 for others.
					if (storyController.IsIntro)
					{
						toonImageRoot.localScale = new Vector3(0.55f, 0.55f, 1f);
					}
					else
					{
						toonImageRoot.localScale = new Vector3(0.7f, 0.7f, 1f);
					}

					storyController.CloseEnabled = false;
					storyController.Depth = GetComponentInParent<PopupController>().Depth;
					storyController.SetStoryPopupInToonView();
				}
			}
		}

		/// <summary>
		/// Steps back one entry in the flattened available list. Example: [3, 5, 9] with current 9
		/// gives index 2 - 1 = 1, which opens strip 5. On the first entry the arrow is hidden
		/// instead.
		/// </summary>
		private void OnClickLeftPageButton()
		{
			var usableList = toonDataList.SelectMany(d => d.ToonDataList).Where(t => t.IsAvailable).ToList();
			var toonInfo = usableList.First();
			if (toonInfo.ToonID == currentToonID)
			{
				leftPageButton.gameObject.SetActive(false);
				return;
			}

			var info = usableList.FindIndex((d) => d.ToonID == currentToonID) - 1;
			ShowToonImage(usableList[info].ChapterNo, usableList[info].ToonID, usableList[info].ToonNo);

		}

		/// <summary>
		/// The mirror of the left handler: it steps to index + 1, or hides the arrow when already
		/// on the last available strip.
		/// </summary>
		private void OnClickRightPageButton()
		{
			var usableList = toonDataList.SelectMany(d => d.ToonDataList).Where(t => t.IsAvailable).ToList();
			var toonInfo = usableList.Last();
			if (toonInfo.ToonID == currentToonID)
			{
				rightPageButton.gameObject.SetActive(false);
				return;
			}

			var info = usableList.FindIndex((d) => d.ToonID == currentToonID) + 1;
			ShowToonImage(usableList[info].ChapterNo, usableList[info].ToonID, usableList[info].ToonNo);
		}

		public override void OnStartFlipAnimation(bool isShow, int aniFramesCount)
		{
			base.OnStartFlipAnimation(isShow, aniFramesCount);

			// The scroll window is hidden while a page flip animates and is shown again when the
			// flip finishes.
			scrollWindowObj.SetActive(false);
		}

		public override void OnFinishedFlipAnimation()
		{
			base.OnFinishedFlipAnimation();

			scrollWindowObj.SetActive(true);
		}
	}
}
