// The lobby's screens and their parts, as the lobby scene and the popup prefabs wired them in the editor (see
// Scenes.cs for the wiring helpers): the garage and diary buttons, the garage, the diary, the postcards, the mini
// map, the planets' travel, the bonus stage's button and the settings' popups. Each gets only what its code looks
// up or binds, its buttons wired to the controllers' own handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using DorroRa;
using DorroRa.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	public static partial class Scenes
	{
		// A lobby button with a locked and an unlocked look: the unlocked object's click passes no lock icon, the
		// locked one's passes itself (the handler then shows the tool-tip of the level that unlocks it, below the
		// button, its balloon hidden again after a while). `unlocked` is the scene's own button that stands as the
		// unlocked object, if any.
		static void LobbyButton(UILobbyButton button, GameObject unlocked, Action<GameObject> onClick)
		{
			if (unlocked != null)
			{
				Object.DestroyImmediate(button.UnLockObject);
				unlocked.name = "UnLockObject";
				unlocked.transform.SetParent(button.transform, false);
				button.UnLockObject = unlocked;
			}
			Button(button.UnLockObject, () => onClick(null));
			Button(button.LockObject, () => onClick(button.LockObject));
			ToolTip(button.transform, "ToolTip").gameObject.SetActive(false);
		}

		// Puts the parts named by fields of the component under the object of another of its fields.
		static void Under(Component owner, string parent, params string[] parts)
		{
			var to = TransformOf(Get(owner, parent));
			foreach (var part in parts)
				TransformOf(Get(owner, part)).SetParent(to, false);
		}

		static Transform TransformOf(object part) => part is GameObject go ? go.transform : ((Component)part).transform;

		// A planet of the lobby map: its text localizer's entry for the planet's name (the zone's name, written anew
		// on each refresh), the panel and animation of its Momo object (the travel draws over it by its depth), and
		// its constellation's button, which opens the bonus stage.
		static void PlanetParts(ChapterController planet)
		{
			var localizer = planet.gameObject.AddComponent<Momo.TextLocalizer>();
			var name = (UILabel)Get(planet, "nameText");
			var entry = new Momo.TextLocalizer.LocalizeInfo { UI_Type = Momo.eLocalizedTextObjectType.NGUI, TextObject = name.gameObject };
			entry.TransformList.Add(new Momo.TextLocalizer.LocalizeTransform { Language = SystemLanguage.English, Position = name.transform.localPosition, FontSize = name.fontSize });
			localizer.LocalizeInfoList.Add(entry);
			var momo = (UIMomoObject)Get(planet, "momoObjects");
			momo.gameObject.AddComponent<UIPanel>();
			momo.momoParent.gameObject.AddComponent<Animation>();
			var star = (StarController)Get(planet, "starController");
			PrefabButton(((Component)Get(star, "_constellationButton")).gameObject, star.OnConstellationButtonClicked);
		}

		// ---- the garage ----

		// The garage: the vehicle list (a vertical scroll view whose wrap content holds rows of three slots), the
		// chosen vehicle's info, the mount and remove buttons with their colliders, and a prefab of each vehicle of
		// the list, in id order.
		static void GaragePopup(GameObject go)
		{
			var view = (GarageViewController)Get(go.GetComponent<GaragePopupController>(), "garageViewController");
			var scroll = (UIScrollView)Get(view, "scrollView");
			var wrap = WrapContent(scroll, (UIWrapContent)Get(view, "wrapContent"), UIScrollView.Movement.Vertical, 200);
			for (int i = 0; i < 3; i++)
			{
				var row = Build<GarageItemGroup>("Row" + i, wrap.transform, 0);
				Set(row, "items", Enumerable.Range(0, GarageItemGroup.GARAGE_LINE_COUNT).Select(n => Build<GarageItem>("Item" + n, row.transform, 1)).ToArray());
			}
			// The chosen vehicle's info, which the guide replaces while none is chosen.
			Under(view, "selectedInfoObject", "lbName", "lbSkillDesc", "lbAchievementDesc", "achievementCompletedObject", "achievementProgressBar");
			Under(view, "achievementProgressBar", "lbAchievementProgressValue");
			foreach (var name in new[] { "getOnButton", "removeButton" })
			{
				var button = (Component)Get(view, name);
				if (button.GetComponent<BoxCollider>() == null)
					button.gameObject.AddComponent<BoxCollider>();
			}
			Set(view, "transportPrefabs", DorroRa.Config.Game.CarTable.list.Select(c => c.id).Where(id => id != (int)DorroRa.ItemId.VehicleDefault).OrderBy(id => id)
				.Select(id => Resources.Load<TransportController>(Momo.ConstantValues.Path.GetTransportPrefabPath(id))).ToArray());
		}

		// The garage's help: a vertical list of rows that it reuses, each a name and an icon with the grid of its
		// small icons (the first one the pattern of the others); its entries (the inspector's) are the vehicles'
		// skills, each named by its skill's key.
		static void GarageInfoPopup(GameObject go)
		{
			var popup = go.GetComponent<GarageInfoPopupController>();
			var scroll = (UIScrollView)Get(popup, "scrollView");
			var wrap = WrapContent(scroll, (UIWrapContent)Get(popup, "wrapContent"), UIScrollView.Movement.Vertical, 120);
			for (int i = 0; i < 5; i++)
			{
				var row = Build<GarageInfoItem>("Row" + i, wrap.transform, 1);
				Child(((Component)Get(row, "smallIconGrid")).transform, "SmallIcon").AddComponent<UISprite>();
			}
			Set(popup, "datas", Enum.GetValues(typeof(DorroRa.BuffId)).Cast<DorroRa.BuffId>().Select(b => b.BuffSkillStringValue())
				.Select(skill => new GarageInfoPopupController.InfoData { stringKey = "vehicle_skill_alarm_" + skill, iconName = "icon_skill_" + skill, smallIcons = new string[0] }).ToArray());
		}

		// The vehicle reward popup (the lobby shows it on entry while a vehicle is won and not yet taken, the
		// stage after a clear): its OK button, which takes the reward, as the other popups of a stage have theirs.
		static void TransportRewardPopup(GameObject go)
		{
			PopupParts(go);
			PrefabButton(Child(go.transform, "OkButton"), go.GetComponent<TransportRewardPopupController>().OnClosePopup);
		}

		// ---- the mini map ----

		// The mini map: a vertical scroll view whose wrap content holds the planet rows it reuses (one more than
		// the zones, for the coming-soon row), each with the friends' and the player's marker (the slot it copies).
		static void MiniMapPopup(GameObject go)
		{
			var map = go.GetComponent<MiniMapPopupController>();
			var scroll = (UIScrollView)Get(map, "scrollView");
			var wrap = WrapContent(scroll, (UIWrapContent)Get(map, "wrapcontent"), UIScrollView.Movement.Vertical, 300);
			for (int i = 0; i < 5; i++)
			{
				var row = Build<MiniMapItem>("Row" + i, wrap.transform, 2);
				// A planet row shows either its lock (the stage range and the stars to get) or its progress.
				Under(row, "planetObject", "titleLabel", "planetTexture", "decoTexture", "stageInfoLabel", "lockObject", "progressObject", "moveButton");
				Under(row, "lockObject", "lockStageInfoLabel", "lockStageCountLabel");
				Under(row, "progressObject", "progressValueLabel", "progressSlider");
				var friends = (MiniMapFriendInfo)Get(row, "friendInfo");
				Object.DestroyImmediate((GameObject)Get(friends, "slotItem"));
				var slot = Build<MiniMapFriendSlot>("slotItem", friends.transform, 2);
				slot.gameObject.SetActive(false);
				Set(friends, "slotItem", slot.gameObject);
			}
		}

		// ---- the diary ----

		// The diary: the panel on its root (its pages draw over it by its depth), its two tabs' toggles (the star and
		// story pages), and the star page's constellation pages: a horizontal scroll view whose wrap content, centred
		// on a page, holds the pages it reuses, five constellations a page, each drawn by its StarController (as the
		// lobby's planets and the constellation editor have it), whose button opens the zone's bonus stage. The page
		// arrows show their sprites.
		static void DiaryPopup(GameObject go)
		{
			var diary = go.GetComponent<DiaryPopupController>();
			go.AddComponent<UIPanel>();
			foreach (var tab in new[] { "starPageButton", "toonPageButton" })
				((Component)Get(diary, tab)).gameObject.AddComponent<UIToggle>();
			var star = diary.StarViewController;
			// The page's own look (its reward, the soundtrack it plays, its constellations), which the play mode hides.
			Under(star, "baseModeObj", "rewardButton", "rewardProgress", "lbRewardProgressValue", "spCompleted", "rewardedObj", "playButton", "listButton",
				"lbPlayName", "spPlayIcon", "scrollView", "leftPageButton", "rightPageButton");
			var scroll = (UIScrollView)Get(star, "scrollView");
			var wrap = WrapContent(scroll, (UIWrapContent)Get(star, "wrapContent"), UIScrollView.Movement.Horizontal, 700);
			Object.DestroyImmediate(((Component)Get(star, "centerOnChild")).gameObject);
			Set(star, "centerOnChild", wrap.gameObject.AddComponent<UICenterOnChild>());
			for (int i = 0; i < 3; i++)
			{
				var page = Build<ConstellationItemControl>("Page" + i, wrap.transform, 0);
				var items = new ConstellationItem[DiaryStarViewController.itemGroupCount];
				for (int n = 0; n < items.Length; n++)
				{
					items[n] = Build<ConstellationItem>("Constellation" + n, page.transform, 2);
					var starController = (StarController)Get(items[n], "_starController");
					PrefabButton(((Component)Get(starController, "_constellationButton")).gameObject, starController.OnConstellationButtonClicked);
				}
				Set(page, "constellationItemList", items);
			}
			// The soundtrack's play mode: the constellations that turn while it plays, and the colour-adjusting
			// materials of its bottom menu (the sprite's through its atlas).
			var play = (SoundTrackPlayModeController)Get(star, "playModeController");
			Set(play, "itemMusics", Enumerable.Range(0, 3).Select(n => Build<ConstellationItemMusic>("ConstellationMusic" + n, play.transform, 1)).ToArray());
			var atlas = Child(play.transform, "BottomAtlas").AddComponent<UIAtlas>();
			atlas.spriteMaterial = new Material(Shader.Find("HSBC"));
			((UISprite)Get(play, "bottomSprite")).atlas = atlas;
			((UITexture)Get(play, "bottomTexture")).material = new Material(Shader.Find("HSBC"));
			// The story page is copied from its prefab into the popup when first shown.
			var toon = (Component)Get(diary, "toonViewControllerPrefab");
			toon.gameObject.SetActive(false);
			((Component)Get(toon, "toonChapterListItemSource")).gameObject.SetActive(false);
			foreach (var arrow in new[] { "leftPageButton", "rightPageButton" })
			{
				var button = (Component)Get(star, arrow);
				if (button.GetComponent<UISprite>() == null)
					button.gameObject.AddComponent<UISprite>();
			}
		}

		// The soundtrack list: a vertical scroll view, with the scroll bar that it moves to the chosen track, whose
		// wrap content holds the track rows it reuses, each a toggle of the soundtrack group with its check button.
		static void SoundTrackPopup(GameObject go)
		{
			var popup = go.GetComponent<SoundTrackPopupController>();
			var scroll = (UIScrollView)Get(popup, "scrollView");
			scroll.verticalScrollBar = Child(go.transform, "verticalScrollBar").AddComponent<UIProgressBar>();
			var wrap = WrapContent(scroll, (UIWrapContent)Get(popup, "wrapcontent"), UIScrollView.Movement.Vertical, 100);
			for (int i = 0; i < 4; i++)
			{
				var row = Build<SoundTrackItem>("Track" + i, wrap.transform, 1);
				((UIToggle)Get(row, "toggle")).group = (int)ToggleGroup.SoundTrackList;
			}
		}

		// The zone collection's reward popup: its reward slots (an icon and a count each) in the grid.
		static void ZoneCollectionRewardPopup(GameObject go)
		{
			var popup = go.GetComponent<ZoneCollectionRewardPopupController>();
			var grid = (UIGrid)Get(popup, "grid");
			var slots = (Array)Get(popup, "rewardItems");
			var slotType = slots.GetType().GetElementType();
			slots = Array.CreateInstance(slotType, 3);
			for (int i = 0; i < slots.Length; i++)
			{
				object slot = Activator.CreateInstance(slotType);
				var obj = Child(grid.transform, "RewardItem" + i);
				slotType.GetField("obj").SetValue(slot, obj);
				slotType.GetField("texture").SetValue(slot, Child(obj.transform, "texture").AddComponent<UITexture>());
				slotType.GetField("count").SetValue(slot, Child(obj.transform, "count").AddComponent<UILabel>());
				slots.SetValue(slot, i);
			}
			Set(popup, "rewardItems", slots);
		}

		// ---- the postcards ----

		// A postcard: its open animation, whose clip tells the popup when it has ended (the text-type card then
		// shows its first text), and its OK button, hidden under its own parent until a touch (the last text) shows
		// it. The text-type card types its texts into its label, a touch finishing or starting the next one, with
		// the next-page mark shown meanwhile.
		static void PostcardPopup(GameObject go)
		{
			var postcard = go.GetComponent<PostcardPopupController>();
			go.AddComponent<UIPanel>();
			var animation = go.AddComponent<Animation>();
			var clip = new AnimationClip { name = "Postcard_Open" };
			clip.AddEvent(new AnimationEvent { time = 1f, functionName = nameof(PostcardPopupController.OnAnimationFinished) });
			animation.AddClip(clip, clip.name);
			var open = new PopupController.AnimationState { stateName = "open" };
			open.AddTemplateAtHead();
			var template = open.GetTemplate(0);
			template._prefab = go;
			template._isActive = true;
			template._animationList = new[] { animation };
			template.clipName = clip.name;
			template._isClipLength = true;
			((List<PopupController.AnimationState>)Get(postcard, "_stateList")).Add(open);
			var ok = (MPUIButton)Get(postcard, "okButton");
			if (!(postcard is PostcardTextTypePopupController text))
			{
				ok.gameObject.SetActive(false);
				return;
			}
			var okRoot = Child(go.transform, "OkButtonRoot");
			ok.transform.SetParent(okRoot.transform, false);
			okRoot.SetActive(false);
			var label = (UILabel)Get(text, "lbDesc");
			Object.DestroyImmediate(((Component)Get(text, "typewriter")).gameObject);
			Set(text, "typewriter", label.gameObject.AddComponent<TypewriterEffect>());
			label.gameObject.SetActive(false);
		}

		// ---- the settings' popups ----

		// How to play: the tips it pages through (the loading tips' images), its previous, next and close buttons.
		static void HowToPlayPopup(GameObject go)
		{
			var popup = go.GetComponent<HowToPlayPopupController>();
			var tips = (List<string>)Get(popup, "imgResourceNames");
			tips.Clear();
			tips.AddRange(new[] { "LoadingTip_Stage1", "LoadingTip_Game", "LoadingTip_Lobby" });
			PrefabButton(Child(go.transform, "PrevButton"), popup.OnPrevButton);
			PrefabButton(Child(go.transform, "NextButton"), popup.OnNextButton);
			PrefabButton(Child(go.transform, "CloseButton"), popup.OnClosePopup);
		}

		// The colour filter: its four toggles, one group, each change noting the choice; the confirm button saves it.
		static void ColorPerceptionPopup(GameObject go)
		{
			var popup = go.GetComponent<ColorPerceptionPopupController>();
			foreach (var (_, toggle) in popup.Toggles)
			{
				toggle.group = (int)ToggleGroup.ColorPerceptionList;
				toggle.onChange.Add(new EventDelegate(popup.OnSelectToggle));
			}
			PrefabButton(Child(go.transform, "ConfirmButton"), popup.OnChangesConfirm);
			PrefabButton(Child(go.transform, "CloseButton"), popup.OnClosePopup);
		}

		// The help popup: the button that writes to the support by e-mail, and its close button.
		static void CSPopup(GameObject go)
		{
			var popup = go.GetComponent<CSPopupController>();
			PrefabButton(Child(go.transform, "EmailButton"), popup.OnEmailClicked);
			PrefabButton(Child(go.transform, "CloseButton"), popup.OnClosePopup);
		}

		// The system popup shows its OK (and X) row: the yes/no row stays hidden until a caller asks for it.
		static void SystemPopup(GameObject go) => go.GetComponent<SystemPopupController>().YesOrNoButtonsRoot.SetActive(false);
	}
}
