using System;
using System.Collections.Generic;
using System.IO;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using Momo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The lobby's popups as PopupManager opens them by prefab name.
	[Collection("engine")]
	public class LobbyTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "lobbytests-" + Guid.NewGuid().ToString("N"));

		public LobbyTests()
		{
			EngineHost.Reset();
			EngineHost.DataPath = Path.Combine(root, "data");
			EngineHost.ResourcesRoot = Path.Combine(root, "Resources");
			Directory.CreateDirectory(EngineHost.ResourcesRoot);
		}

		public void Dispose()
		{
			EngineHost.Reset();
			try { Directory.Delete(root, true); } catch (IOException) { }
		}

		[Fact]
		public void PopupOpenedByNameIsBoundThenClosed()
		{
			var manager = PopupManager.Instance;
			manager.Initialize();
			SystemPopupController bound = null;
			bool opened = false, closed = false;

			var popup = manager.OpenPopup<SystemPopupController>("SystemPopupController",
				p => { bound = p; p.SetSystemPopupController("hello"); }, () => opened = true, () => closed = true);
			EngineHost.Step();
			EngineHost.Step();

			Assert.NotNull(popup);
			Assert.Same(popup, bound);
			Assert.True(opened);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("SystemPopupController", manager.CurrentPopupName);
			Assert.Same(popup, manager.GetCurrentPopup<SystemPopupController>());

			manager.CloseCurrentPopup();

			Assert.True(closed);
			Assert.False(manager.ActivatedPopup);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void PopupStackClosesTopFirstAndReusesCreatedPopups()
		{
			var manager = PopupManager.Instance;
			manager.Initialize();
			// The blank prefabs carry no UIPanel; give them the one a real popup prefab has.
			manager.GetController<PopupController>("SystemPopupController", p => p.Panel = p.gameObject.AddComponent<UIPanel>());
			manager.GetController<PopupController>("UIStarBoxRewardPopupController", p => p.Panel = p.gameObject.AddComponent<UIPanel>());
			var lower = manager.OpenPopup<SystemPopupController>("SystemPopupController");
			var upper = manager.OpenPopup<DorroRa.UI.UIRewardPopupController>("UIStarBoxRewardPopupController");
			EngineHost.Step();

			Assert.True(upper.Depth > lower.Depth);
			Assert.True(manager.IsOpenedPopup("SystemPopupController"));
			Assert.Null(manager.GetCurrentPopup<SystemPopupController>());

			manager.CloseCurrentPopup();
			Assert.Same(lower, manager.GetCurrentPopup<SystemPopupController>());
			Assert.False(manager.IsOpenedPopup("UIStarBoxRewardPopupController"));

			manager.CloseAllPopup();
			Assert.False(manager.ActivatedPopup);
			Assert.Same(lower, manager.OpenPopup<SystemPopupController>("SystemPopupController"));
		}

		// The diary's first page shows the collection of the first three zones (its pages are the collections from
		// 310001 on): once the zones are cleared its reward is ready, and taken it is done and not given again.
		[Fact]
		public void ClearedZonesGiveTheirCollectionRewardOnce()
		{
			EngineHost.Reset();
			EngineHost.DataPath = Path.Combine(root, "data");
			_ = Singleton<DatabaseService>.Instance;
			_ = Singleton<MPServiceFacade>.Instance;
			EngineHost.Step();
			Singleton<UserManager>.Instance.InitializeUserManager();
			Assert.True(InGameTests.Wait(MPServiceFacade.Game.Request("InitUserData", new Login { UserID = "diary", LoginType = LoginType.Guest })).IsSuccess);
			DorroRa.Console.ConsoleCommand.RegisterConsoleCommands();
			Player.Consoles.Run("clearStage 30 Gold");
			ZoneDataHelper.UpdateAllZoneCollectionStatus();
			const int firstPage = 310001;
			Assert.Equal(firstPage, ZoneDataHelper.GetCollectionIdByChapterId(1));
			Assert.Equal(ItemRewardState.Reward, ZoneDataHelper.CompletedZoneCollectionRewardState(firstPage));
			var coins = GameService.Inventory[ItemId.Coin].Count;

			var reward = new ZoneCollectionReward { collectionID = firstPage };
			Assert.True(InGameTests.Wait(Singleton<GameService>.Instance.Request<ZoneCollectionReward>("ZoneCollectionReward", reward)).IsSuccess);

			Assert.Equal(coins + 100, GameService.Inventory[ItemId.Coin].Count);
			Assert.Equal(ItemRewardState.Completed, ZoneDataHelper.CompletedZoneCollectionRewardState(firstPage));
			reward = new ZoneCollectionReward { collectionID = firstPage };
			Assert.False(InGameTests.Wait(Singleton<GameService>.Instance.Request<ZoneCollectionReward>("ZoneCollectionReward", reward)).IsSuccess);
			Assert.Equal(coins + 100, GameService.Inventory[ItemId.Coin].Count);
		}

		[Fact]
		public void PopupWithoutPrefabOpensNothing()
		{
			var manager = PopupManager.Instance;
			manager.Initialize();
			bool bound = false;

			var popup = manager.OpenPopup<SystemPopupController>("NoSuchPopup", p => bound = true);

			Assert.Null(popup);
			Assert.False(bound);
			Assert.False(manager.ActivatedPopup);
		}

		// Opens the account selection (as the console's showDataSelection does), one profile for both data.
		static System.Threading.Tasks.Task<AccountSelectionPopupController.eSelectionAccount> OpenAccountSelection()
		{
			EngineHost.ResourcesRoot = null; // the build's resources
			Player.Scenes.Register();
			PopupManager.Instance.Initialize();
			var profile = new DorroRa.Data.UserProfile { stageNo = 3, coinCount = 100, repoItemId = 140001 };
			EngineHost.Step(); // opened from the main loop, whose frames resume the await as in the game
			var choice = AccountSelectionPopupController.OpenPopup(profile, profile);
			EngineHost.Step();
			return choice;
		}

		// Closing the account selection with X answers None and opens no confirm popup.
		[Fact]
		public void AccountSelectionClosedWithXAnswersNone()
		{
			var choice = OpenAccountSelection();

			UICamera.HostClick(GameObject.Find("AccountMappingPopup/XButton"));
			EngineHost.Step();

			Assert.False(PopupManager.Instance.IsOpenedPopup("AccountMappingConfirmPopup"));
			Assert.Equal(AccountSelectionPopupController.eSelectionAccount.None, InGameTests.Wait(choice));
		}

		// Cancelling the confirm popup goes back to the account selection; its next choice, confirmed, is the answer.
		[Fact]
		public void AccountSelectionConfirmCancelledGoesBackToTheSelection()
		{
			var choice = OpenAccountSelection();

			UICamera.HostClick(GameObject.Find("AccountMappingPopup/OKButton"));
			UICamera.HostClick(GameObject.Find("AccountMappingConfirmPopup/noButton"));
			EngineHost.Step();
			Assert.True(PopupManager.Instance.IsOpenedPopup("AccountMappingPopup"));

			UICamera.HostClick(GameObject.Find("AccountMappingPopup/CurrentDataInfoBox"));
			UICamera.HostClick(GameObject.Find("AccountMappingPopup/OKButton"));
			UICamera.HostClick(GameObject.Find("AccountMappingConfirmPopup/okButton"));
			Assert.Equal(AccountSelectionPopupController.eSelectionAccount.CurrentData, InGameTests.Wait(choice));
			Assert.False(PopupManager.Instance.ActivatedPopup);
		}

		// A postcard shown, closed and shown again still has its texts (the console's showPostcard opens it so).
		[Fact]
		public void APostcardShownTwiceKeepsItsTexts()
		{
			EngineHost.ResourcesRoot = null; // the build's resources
			Player.Scenes.Register();
			PopupManager.Instance.Initialize();
			_ = Singleton<DatabaseService>.Instance;
			EngineHost.Step();
			Config.Game.load(null);
			var postcard = Config.Game.PostcardTable.list[0];
			var count = postcard.texts.Count;
			for (int i = 0; i < 2; i++)
			{
				var popup = PopupManager.Instance.OpenPopup<PostcardPopupController>("PostcardTextTypePopupController", p => p.Bind(postcard), null, null, "Prefabs/UI/Popup/");
				EngineHost.Step();
				popup.OnClosePopup();
			}
			Assert.Equal(count, postcard.texts.Count);
		}

		// Each lobby tutorial that the game's code starts has a script that its controller loads and reads.
		[Fact]
		public void EachLobbyTutorialHasAScriptThatLoads()
		{
			EngineHost.ResourcesRoot = null; // the build's resources
			Player.Scenes.Register();
			PopupManager.Instance.Initialize();
			var tutorials = new OutGameTutorialController();
			foreach (TutorialID id in Enum.GetValues(typeof(TutorialID)))
				if (id != TutorialID.None)
					Assert.True(tutorials.Load(id, null), id.ToString());
		}
	}
}
