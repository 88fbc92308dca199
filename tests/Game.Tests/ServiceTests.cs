using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's services as MPServiceFacade joins them, against the game server's stand-in.
	[Collection("engine")]
	public class ServiceTests : IDisposable
	{
		readonly Process server;
		readonly string serverUrl;
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "servicetests-" + Guid.NewGuid().ToString("N"));

		public ServiceTests()
		{
			// A server built elsewhere (GAME_SERVER_DLL), else the project's own build, else dotnet run.
			var dll = Environment.GetEnvironmentVariable("GAME_SERVER_DLL");
			var root = AppContext.BaseDirectory;
			string project = null;
			if (string.IsNullOrEmpty(dll))
			{
				while (!Directory.Exists(Path.Combine(root, "stubs", "GameServer"))) root = Path.GetDirectoryName(root);
				project = Path.Combine(root, "stubs", "GameServer");
				if (Directory.Exists(Path.Combine(project, "bin")))
					dll = Directory.GetFiles(Path.Combine(project, "bin"), "GameServer.dll", SearchOption.AllDirectories).FirstOrDefault();
			}
			// The sign-in and billing stand-in's members (and payments), which the server stand-in reads too.
			Environment.SetEnvironmentVariable("GAME_ACCOUNTS_FILE", dataPath + "-accounts.json");
			var start = new ProcessStartInfo("dotnet", dll != null ? $"\"{dll}\" --port 0" : $"run --project \"{project}\" -- --port 0")
			{ RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = root };
			server = Process.Start(start);
			var first = server.StandardOutput.ReadLine();
			serverUrl = first.Split(' ').First(w => w.StartsWith("http://"));
			Task.Run(() => { while (server.StandardOutput.ReadLine() != null) { } });
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		}

		public void Dispose()
		{
			try { server.Kill(true); } catch (Exception) { }
			EngineHost.Reset();
			// No Facebook sign-in outlives its test.
			Environment.SetEnvironmentVariable("FB_LOCAL_USER", null);
			Facebook.Unity.FB.LogOut();
		}

		// A fresh start of the game on the same device: the engine, then the services as the scene holds them.
		void Boot()
		{
			EngineHost.Reset();
			// A new process: the repository's revision contexts start empty, as on a device.
			Repository.revision_context.Clear();
			EngineHost.DataPath = dataPath;
			_ = Singleton<DatabaseService>.Instance;
			_ = Singleton<MPServiceFacade>.Instance;
			EngineHost.Step();
			EngineHost.Step();
			// As the intro scene does before it logs in.
			Singleton<UserManager>.Instance.InitializeUserManager();
		}

		static T Wait<T>(Task<T> task)
		{
			WaitUntil(() => task.IsCompleted);
			return task.Result;
		}

		static void WaitUntil(Func<bool> done)
		{
			var until = DateTime.Now.AddSeconds(30);
			// Frames paced in real time, as on a device: the game's request timeouts count game time.
			while (!done() && DateTime.Now < until) { EngineHost.Step(); Thread.Sleep((int)(EngineHost.FrameStep * 1000)); }
			Assert.True(done(), "timed out");
		}

		string ServerState()
		{
			using (var http = new HttpClient())
				return http.GetStringAsync(serverUrl.Substring(0, serverUrl.IndexOf("/v1_0/")) + "/admin/state").Result;
		}

		MPServiceResult GuestLogin()
		{
			return Wait(MPServiceFacade.Instance.Request("login", new Login { LoginType = LoginType.Guest }));
		}

		[Fact]
		public void GuestLoginCreatesThePlayerAndTheServerSession()
		{
			Boot();
			var result = GuestLogin();

			Assert.True(result.IsSuccess, result.Code.ToString());
			var userId = MPServiceFacade.Platform.UserID;
			Assert.False(string.IsNullOrEmpty(userId));
			Assert.Equal(userId, Repository.Data.player.user_id);
			Assert.True(NetworkService.Instance.IsSessionValid);
			Assert.Contains(userId, ServerState());
		}

		[Fact]
		public void ASavedResultIsSyncedUpAndReadBackAfterARestart()
		{
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			var stageNo = 1;
			var play = Wait(MPServiceFacade.Game.Request("PlayStage", new PlayStage { StageNo = stageNo, UsingBoosterItemIds = new System.Collections.Generic.List<ItemId>() }));
			Assert.True(play.IsSuccess, play.Code.ToString());
			var clear = Wait(MPServiceFacade.Game.Request("ClearStage", new ClearStage { GameSeq = play.GetContents<PlayStage>().ResultData.PlaySeq, Score = 4321 }));
			Assert.True(clear.IsSuccess, clear.Code.ToString());
			Assert.True(Wait(MPServiceFacade.Network.Request("SyncZoneAndStages", new DataSync())).IsSuccess);

			Boot();
			Assert.True(GuestLogin().IsSuccess);
			Assert.Equal(4321, Repository.Data.player.GetStageData(stageNo).score);
			var status = Wait(MPServiceFacade.Network.Request("getPlayStatus"));
			Assert.True(status.IsSuccess);
			Assert.Equal(stageNo, status.GetContents<PlayStatus>().StageNo);
		}

		[Fact]
		public void AHeartChangedBeforeARestartIsSyncedUpAtTheNextLogin()
		{
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			var hearts = GameService.Inventory[ItemId.Heart].Count;
			// As the console or the heart shop changes the hearts, saved at the frame's end; the player quits before a sync.
			Assert.True(Wait(MPServiceFacade.Game.Request("AddItem", new ItemChange { Item = new DorroRa.Data.Item(ItemId.Heart, -2) })).IsSuccess);
			// The refill timer starts, as a stage's start sets it when it takes the hearts below the cap (a new player's is
			// unset, so the next half-second tick would refill them before the next login's sync, and the test failed so).
			GameDataHelper.GetActiveContext().last_heart_updated = DateTime.Now;
			EngineHost.Step();

			Boot();
			Assert.True(GuestLogin().IsSuccess);
			var heart = Newtonsoft.Json.Linq.JObject.Parse(ServerState())["Users"][MPServiceFacade.Platform.UserID]["Items"]["Records"]["110001"]["Data"];
			Assert.Equal(hearts - 2, (int)heart["itemFreeCount"] + (int)heart["itemChargeCount"]);
		}

		// A later config replaces the tables: a shop goods record it no longer holds is gone.
		[Fact]
		public void AGoodsRecordLeftOutOfALaterConfigIsGone()
		{
			Boot();
			var config = Newtonsoft.Json.Linq.JObject.Parse(Resources.Load<TextAsset>("GameData/config").text);
			var shop = (Newtonsoft.Json.Linq.JArray)config["shop"];
			var gone = (int)shop[shop.Count - 1]["type"];
			Config.load(config.ToString());
			shop[shop.Count - 1].Remove();

			Config.load(config.ToString());

			Assert.Null(Config.Game.GoodsTable.find(gone));
			Config.load(Resources.Load<TextAsset>("GameData/config").text);
		}

		[Fact]
		public void AnUnpaidPurchaseAddsNoCoins()
		{
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			var catalog = Wait(new UnityEditorPlatformService().UpdatePurchasableItemList());
			Toast.Gamebase.Gamebase.Purchase.SetItemCatalog(catalog.purchasableItems);
			var coin = catalog.Find("gg_gb_10479_coin1");
			var before = GameService.Inventory[ItemId.Coin].Count;

			var result = Wait(MPServiceFacade.Instance.Request("purchaseCoin", new PurchaseCoin { ProductId = coin.marketItemId, MarketItemSeq = coin.itemSeq }));

			Assert.False(result.IsSuccess);
			Assert.Equal(MPServiceResultCode.PurchaseCoinFailed, result.Code);
			Assert.Equal(before, GameService.Inventory[ItemId.Coin].Count);
			var sync = Wait(MPServiceFacade.Network.Request("SyncItemInven", new DataSync { ForceToServer = true }));
			Assert.True(sync.IsSuccess);
			Assert.Equal(before, GameService.Inventory[ItemId.Coin].Count);
		}

		[Fact]
		public void APaidPurchaseIsConfirmedByTheServerAndAddsTheCoins()
		{
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			Toast.Gamebase.Gamebase.Purchase.SetItemCatalog(Wait(new UnityEditorPlatformService().UpdatePurchasableItemList()).purchasableItems);
			// The coin shop as the game opens it: the server's products with the store's prices.
			var shop = Wait(MPServiceFacade.Instance.Request("queryCoinShopItemList", "{}"));
			Assert.True(shop.IsSuccess, shop.Code.ToString());
			var coin = shop.GetContents<CoinShop>().ResultData.CoinProduct.First(p => p.ProductId == "gg_gb_10479_coin1");
			var before = GameService.Inventory[ItemId.Coin].Count;
			Toast.Gamebase.Gamebase.Purchase.TestSetNextPurchasePaid();

			// As GoldShopItem.OnBuyBtn asks for it.
			var result = Wait(MPServiceFacade.Instance.Request("purchaseCoin", new PurchaseCoin { ProductId = coin.ProductId, MarketItemSeq = coin.iapInfo.ItemSeq }));

			Assert.True(result.IsSuccess, result.Code.ToString());
			Assert.Contains(result.GetContents<PurchaseCoin>().PurchasedProducts, p => p.ProductId == coin.ProductId);
			Assert.Equal(before + coin.Count, GameService.Inventory[ItemId.Coin].Count);
			var purchase = Newtonsoft.Json.Linq.JObject.Parse(ServerState())["Users"][MPServiceFacade.Platform.UserID]["Purchases"].Single();
			Assert.True((bool)purchase["Paid"] && (long)purchase["ConfirmDate"] > 0);
		}

		// Facebook connected in the settings stays signed in on the device: the next start logs in with it, as the
		// same player.
		[Fact]
		public void AFacebookSignInFromTheSettingsIsKeptAtTheNextStart()
		{
			Environment.SetEnvironmentVariable("FB_LOCAL_USER", "1001:Alice");
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			var userId = MPServiceFacade.Platform.UserID;
			// As the settings' Facebook button connects it.
			Assert.True(Wait(MPServiceFacade.Instance.Request("connectFB", new Login { LoginType = LoginType.Facebook })).IsSuccess);

			// The next start as player/ runs it, until Intro has logged in; the SDK (initialized already in this process)
			// starts again from its token store, as CorpLogo's FB.Init does on the device.
			EngineHost.Reset();
			Repository.revision_context.Clear();
			EngineHost.DataPath = dataPath;
			Facebook.Unity.FB.Init();
			Player.Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene("CorpLogo");
			WaitUntil(() => DorroRa.Scene.SceneController.Intro?.Status == IntroStatus.ConnectingGameServer);

			Assert.Equal(userId, MPServiceFacade.Platform.UserID);
			// Signed in still, as the friends query (UserData.RefreshFacebookConnection) asks.
			Assert.True(Facebook.Unity.FB.IsLoggedIn);
		}

		[Fact]
		public void AnAcceptedGiftMailAddsItsItemsAndLeavesTheMailbox()
		{
			Boot();
			Assert.True(GuestLogin().IsSuccess);
			using (var http = new HttpClient())
				http.PostAsync(serverUrl.Substring(0, serverUrl.IndexOf("/v1_0/")) + "/admin/giftMail?userNo=" + MPServiceFacade.Platform.UserID + "&itemId=100001&freeCount=50", null).Result.EnsureSuccessStatusCode();
			// As the lobby asks for its mail, and MailboxItem.OnButton accepts one.
			Assert.True(Wait(MPServiceFacade.Instance.Request("syncMailList", "{}")).IsSuccess);
			var mail = Assert.Single(GameService.MailBox.List);
			var before = GameService.Inventory[ItemId.Coin].Count;

			var result = Wait(MPServiceFacade.Instance.Request("receiveMail", new ReceiveMail { Guid = mail.id }));

			Assert.True(result.IsSuccess, result.Code.ToString());
			Assert.Equal(before + 50, GameService.Inventory[ItemId.Coin].Count);
			Assert.Empty(GameService.MailBox.List);
			// Accepted again, it is refused and adds nothing.
			Assert.False(Wait(MPServiceFacade.Instance.Request("receiveMail", new ReceiveMail { Guid = mail.id })).IsSuccess);
			Assert.Equal(before + 50, GameService.Inventory[ItemId.Coin].Count);
		}
	}
}
