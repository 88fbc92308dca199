// The lobby's screens and their parts, as the lobby scene and the popup prefabs wired them in the editor (see
// Scenes.cs for the wiring helpers): the garage and diary buttons, the garage, the diary, the postcards, the mini
// map, the planets' travel, the bonus stage's button and the settings' popups. Each gets only what its code looks
// up or binds, its buttons wired to the controllers' own handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using DorroRa.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	public static partial class Scenes
	{
		// A lobby button with a locked and an unlocked look: the unlocked object's click passes no lock icon, the
		// locked one's passes itself (the handler then shows the tool-tip of the level that unlocks it, below the
		// button). `unlocked` is the scene's own button that stands as the unlocked object, if any.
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
			var tooltip = Build<UIInGameToolTip>("ToolTip", button.transform, 1);
			tooltip.descText = Child(tooltip.transform, "descText").AddComponent<UILabel>();
			tooltip.gameObject.SetActive(false);
		}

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
		// mount and remove buttons with their colliders, and a prefab of each vehicle of the list, in id order.
		static void GaragePopup(GameObject go)
		{
			var view = (GarageViewController)Get(go.GetComponent<GaragePopupController>(), "garageViewController");
			var scroll = (UIScrollView)Get(view, "scrollView");
			if (scroll.GetComponent<UIPanel>() == null)
				scroll.gameObject.AddComponent<UIPanel>();
			scroll.movement = UIScrollView.Movement.Vertical;
			var wrap = (UIWrapContent)Get(view, "wrapContent");
			wrap.transform.SetParent(scroll.transform, false);
			wrap.itemSize = 200;
			for (int i = 0; i < 3; i++)
			{
				var row = Build<GarageItemGroup>("Row" + i, wrap.transform, 0);
				Set(row, "items", Enumerable.Range(0, GarageItemGroup.GARAGE_LINE_COUNT).Select(n => Build<GarageItem>("Item" + n, row.transform, 1)).ToArray());
			}
			foreach (var name in new[] { "getOnButton", "removeButton" })
			{
				var button = (Component)Get(view, name);
				if (button.GetComponent<BoxCollider>() == null)
					button.gameObject.AddComponent<BoxCollider>();
			}
			Set(view, "transportPrefabs", DorroRa.Config.Game.CarTable.list.Select(c => c.id).Where(id => id != (int)DorroRa.ItemId.VehicleDefault).OrderBy(id => id)
				.Select(id => Resources.Load<TransportController>(Momo.ConstantValues.Path.GetTransportPrefabPath(id))).ToArray());
		}

		// The vehicle reward popup (the lobby shows it on entry while a vehicle is won and not yet taken, the
		// stage after a clear): its OK button, which takes the reward, as the other popups of a stage have theirs.
		static void TransportRewardPopup(GameObject go)
		{
			PopupParts(go);
			PrefabButton(Child(go.transform, "OkButton"), go.GetComponent<TransportRewardPopupController>().OnClosePopup);
		}

		// Puts the parts named by fields of the component under the object of another of its fields.
		static void Under(Component owner, string parent, params string[] parts)
		{
			var to = (GameObject)Get(owner, parent);
			foreach (var part in parts)
				(Get(owner, part) is GameObject go ? go.transform : ((Component)Get(owner, part)).transform).SetParent(to.transform, false);
		}

		// ---- the mini map ----

		// The mini map: a vertical scroll view whose wrap content holds the planet rows it reuses (one more than
		// the zones, for the coming-soon row), each with the friends' and the player's marker (the slot it copies).
		static void MiniMapPopup(GameObject go)
		{
			var map = go.GetComponent<MiniMapPopupController>();
			var scroll = (UIScrollView)Get(map, "scrollView");
			if (scroll.GetComponent<UIPanel>() == null)
				scroll.gameObject.AddComponent<UIPanel>();
			scroll.movement = UIScrollView.Movement.Vertical;
			var wrap = (UIWrapContent)Get(map, "wrapcontent");
			wrap.transform.SetParent(scroll.transform, false);
			wrap.itemSize = 300;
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
	}
}
