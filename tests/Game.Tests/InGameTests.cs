using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using Momo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A stage played through the game's own classes as StageControl joins them: the Game scene's
	// root objects built as a scene builder would, a small map dictionary, swaps fed as pointer drags.
	[Collection("engine")]
	public class InGameTests : IDisposable
	{
		const Category Y = Category.Yellow, Br = Category.Brown, G = Category.Green, Bl = Category.Blue, W = Category.White;

		// Three columns of rows 1..4 with an entrance above each column (row 5). No line of three
		// anywhere; swapping (0,3) with its south-east neighbour (1,3) makes yellow (0,1)-(0,3).
		static readonly Category[][] Board =
		{
			new[] { Y, Y, Bl, G },
			new[] { Br, G, Y, W },
			new[] { W, Bl, Br, Y },
		};

		readonly string dataPath = Path.Combine(Path.GetTempPath(), "ingametests-" + Guid.NewGuid().ToString("N"));
		Stage stage;

		public void Dispose()
		{
			EngineHost.Reset();
		}

		static Dictionary<string, object> Cell(int x, int y, string state, Category? jewel = null)
		{
			var cell = new Dictionary<string, object> { ["x"] = (long)x, ["y"] = (long)y, ["state"] = state };
			if (jewel.HasValue)
				cell["jewel"] = new Dictionary<string, object> { ["category"] = jewel.Value.ToString(), ["equipment"] = "None" };
			return cell;
		}

		static Dictionary<string, object> Map(int turns, int goalScore, Dictionary<string, object> missions = null)
		{
			var holds = new List<object>();
			for (int x = 0; x < Board.Length; x++)
			{
				for (int y = 0; y < Board[x].Length; y++)
					holds.Add(Cell(x, y + 1, "Normal", Board[x][y]));
				holds.Add(Cell(x, Board[x].Length + 1, "Entrance"));
			}
			return new Dictionary<string, object>
			{
				["turn"] = (long)turns,
				["maxCategory"] = 5L,
				["baseHolds"] = holds,
				["clearCondition"] = new Dictionary<string, object>
				{
					["scores"] = new List<object> { (long)goalScore, (long)goalScore, (long)goalScore },
					["missions"] = missions ?? new Dictionary<string, object> { ["GoalScore"] = new Dictionary<string, object> { ["score"] = (long)goalScore } },
				},
			};
		}

		// The Game scene's root objects as the start's scene builder makes them, then the stage started as
		// SceneController.ReadyToInGame and the loading screen start it.
		void Play(Dictionary<string, object> map, int stageNo = 0)
		{
			EngineHost.Reset();
			EngineHost.DataPath = dataPath;
			if (stageNo > 0)
				Enter(stageNo);
			// What SceneController does before it loads the Game scene.
			DelegationWorker.Reset();
			NotiCenter.Instance.Reset();
			EngineHost.RegisterScene("Game", () => stage = Player.Scenes.BuildStage());
			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
			EngineHost.Step();
			var control = StageControl.instance;
			control.SkipMissionPopup = true;
			control.mapIndex = 1;
			stage.Data.InGameMapData = map;
			control.turnInitializer = Convert.ToInt32(map["turn"]);

			for (int i = 0; i < 600 && !control._isLoaded; i++)
				EngineHost.Step();
			Assert.True(control._isLoaded);

			NotiCenter.Instance.Notify(NotiCenter.eNotification.OnGameStart);
			control.PlayGame(true);
			Settle();
		}

		// A player on this device (the local data as the login saves it) who enters the stage as the start popup
		// does: the PlayStage request, its sequence kept for the stage's result.
		void Enter(int stageNo)
		{
			_ = Singleton<DatabaseService>.Instance;
			_ = Singleton<MPServiceFacade>.Instance;
			EngineHost.Step();
			Singleton<UserManager>.Instance.InitializeUserManager();
			Assert.True(Wait(MPServiceFacade.Game.Request("InitUserData", new Login { UserID = "ingame", LoginType = LoginType.Guest })).IsSuccess);
			hearts = ItemDataHelper.GetItemCount(ItemId.Heart);
			var play = Wait(MPServiceFacade.Game.Request("PlayStage", new PlayStage { StageNo = stageNo, UsingBoosterItemIds = new List<ItemId>() }));
			Assert.True(play.IsSuccess, play.Code.ToString());
			Singleton<UserManager>.Instance.userData.GameSequence = play.GetContents<PlayStage>().ResultData.PlaySeq;
		}

		int hearts;

		internal static T Wait<T>(Task<T> task)
		{
			for (int i = 0; i < 600 && !task.IsCompleted; i++)
				EngineHost.Step();
			Assert.True(task.IsCompleted, "timed out");
			return task.Result;
		}

		static T Popup<T>() where T : Component
		{
			var popup = UnityEngine.Object.FindObjectOfType<T>();
			return popup != null && popup.gameObject.activeInHierarchy ? popup : null;
		}

		// Frames until the board is idle again.
		void Settle()
		{
			for (int i = 0; i < 600; i++)
			{
				EngineHost.Step();
				if (!stage.isBusyWithoutInputEnabled)
					return;
			}
		}

		Jewel At(int x, int y) => stage.GetBaseHold(x, y).jewel;

		void Drag(int x0, int y0, int x1, int y1)
		{
			Vector3 from = stage.GetBaseHold(x0, y0).transform.position, to = stage.GetBaseHold(x1, y1).transform.position;
			Input.HostPointer(from, true);
			EngineHost.Step();
			Input.HostPointer(to, true);
			EngineHost.Step();
			Input.HostPointer(to, false);
			EngineHost.Step();
			Settle();
		}

		[Fact]
		public void SwapThatMatchesClearsItAndTheColumnFallsAndRefills()
		{
			Play(Map(20, 100000));
			var green = At(0, 4);
			stage.ReserveBlockColor(0, Br);
			stage.ReserveBlockColor(0, W);
			stage.ReserveBlockColor(0, Br);

			Drag(0, 3, 1, 3);

			Assert.Equal(19, stage.turn);
			Assert.Same(green, At(0, 1));
			Assert.Equal(new[] { G, Br, W, Br }, new[] { At(0, 1).category, At(0, 2).category, At(0, 3).category, At(0, 4).category });
			for (int y = 1; y <= 4; y++)
			{
				Assert.Equal(Movement.None, At(0, y).movement);
				Assert.Equal(Vector3.zero, At(0, y).transform.localPosition);
			}
			Assert.Equal(Bl, At(1, 3).category);
			Assert.Null(stage.GetBaseHold(0, 5).jewel);
			Assert.True(Scoreboard.instance.Score > 0);
		}

		[Fact]
		public void SwapThatMakesNoMatchSwapsBackAndCostsNoTurn()
		{
			Play(Map(20, 100000));
			var left = At(0, 1);
			var right = At(1, 1);

			Drag(0, 1, 1, 1);

			Assert.Same(left, At(0, 1));
			Assert.Same(right, At(1, 1));
			Assert.Equal(20, stage.turn);
			Assert.Equal(0, Scoreboard.instance.Score);
		}

		[Fact]
		public void StagePlayedToItsGoalScoreIsSavedClearedWithItsGradeAndScore()
		{
			Play(Map(20, 50), stageNo: 1);
			stage.ReserveBlockColor(0, Br);
			stage.ReserveBlockColor(0, W);
			stage.ReserveBlockColor(0, Br);

			Drag(0, 3, 1, 3);
			for (int i = 0; i < 3000 && Popup<DorroRa.UI.UIGameResultPopup_Success>() == null; i++)
				EngineHost.Step();

			Assert.NotNull(Popup<DorroRa.UI.UIGameResultPopup_Success>());
			Assert.True(Scoreboard.instance.IsAchieved());
			Assert.True(stage.isFinished);
			Assert.Equal(0, stage.turn);
			var saved = DorroRa.Repository.Data.player.GetStageData(1);
			Assert.Equal(Scoreboard.instance.Score, saved.score);
			Assert.Equal((int)StageClearGrade.Gold, saved.clear_medal);
		}

		// A block-clear stage: the cleared jewels fly to the mission board, whose count reaching zero lets the clear go on.
		[Fact]
		public void BlockClearStageEndsClearedOnceItsBlocksAreCleared()
		{
			var yellows = new List<object> { new Dictionary<string, object> { ["threshold"] = 3L, ["category"] = "Yellow" } };
			Play(Map(20, 50, new Dictionary<string, object> { ["BlockClear"] = yellows }), stageNo: 1);
			stage.ReserveBlockColor(0, Br);
			stage.ReserveBlockColor(0, W);
			stage.ReserveBlockColor(0, Br);

			Drag(0, 3, 1, 3);

			Assert.NotNull(StepUntil<DorroRa.UI.UIGameResultPopup_Success>());
			Assert.True(stage.isFinished);
			Assert.True(DorroRa.Repository.Data.player.GetStageData(1).clear_medal > 0);
		}

		// A button of a popup, found by the name of the field that holds it, pressed as a tap does.
		static void Press(Component popup, string button)
		{
			var target = popup.GetComponentsInChildren<Transform>(true).First(t => t.name == button).gameObject;
			UICamera.HostClick(target);
			EngineHost.Step();
		}

		static T StepUntil<T>(int frames = 3000) where T : Component
		{
			for (int i = 0; i < frames && Popup<T>() == null; i++)
				EngineHost.Step();
			return Popup<T>();
		}

		[Fact]
		public void ItemUsedWithStockRemovesItsTargetAndCountsOneDown()
		{
			Play(Map(20, 100000), stageNo: 1);
			var added = Wait(MPServiceFacade.Game.Request("AddItem", new ItemChange { Item = new DorroRa.Data.Item(ItemId.InGameRayGun, 1), StageNo = 1 }));
			Assert.True(added.IsSuccess);
			int stock = ItemDataHelper.GetItemCount(ItemId.InGameRayGun);
			var above = At(0, 2);
			stage.ReserveBlockColor(0, Br);

			// The HUD's Momo Punch with stock, then a tap on the target and the popup's confirm.
			var ui = StageControl.instance.InGameUI;
			StageControl.instance.UseItem(ItemId.InGameRayGun, ui.ReadyToMomoPunch, ui.ProcessToMomoPunchRequest);
			Vector3 at = stage.GetBaseHold(0, 1).transform.position;
			Input.HostPointer(at, true);
			EngineHost.Step();
			Input.HostPointer(at, false);
			EngineHost.Step();
			Press(Popup<InGameItemUsePopup>(), "confirmButton");
			for (int i = 0; i < 600 && StageControl.instance.IsUsingItem; i++)
				EngineHost.Step();
			Settle();

			// The jewel at (0,1) is gone: the column fell a cell onto its place and refilled from the entrance.
			Assert.False(StageControl.instance.IsUsingItem);
			Assert.Same(above, At(0, 1));
			Assert.Equal(new[] { Y, Bl, G }, new[] { At(0, 1).category, At(0, 2).category, At(0, 3).category });
			Assert.Equal(Br, At(0, 4).category);
			Assert.Equal(stock - 1, ItemDataHelper.GetItemCount(ItemId.InGameRayGun));
		}

		// A tap on a locked item shows the tooltip of its unlock level; once its balloon hides, the tooltip popup closes.
		[Fact]
		public void LockedItemsTooltipShowsItsUnlockLevelAndClosesWhenItHides()
		{
			Play(Map(20, 100000), stageNo: 1);

			var samBomb = StageControl.instance.InGameUI.GetComponentsInChildren<tk2dUIItem>(true).First(b => b.name == "SamBomb");
			samBomb.SimulateClick();
			EngineHost.Step();
			var tips = Popup<InGameToolTipPopupController>();
			Assert.Equal("LV. 17", tips.GetComponentsInChildren<UILabel>().First(l => l.name == "descText").text);
			for (int i = 0; i < 300 && Popup<InGameToolTipPopupController>() != null; i++)
				EngineHost.Step();

			Assert.Null(Popup<InGameToolTipPopupController>());
			Assert.False(PopupManager.Instance.ActivatedPopup);
		}

		// Two tutorials in turn in the Game scene (the garage's on a first clear, then the star chest's): each shows its
		// line, though the first one's end closed the dialog.
		[Fact]
		public void TutorialsInTurnEachShowTheirLine()
		{
			Play(Map(20, 100000), stageNo: 1);
			var tutorials = new OutGameTutorialController();

			foreach (var (id, line) in new[] { (TutorialID.Garage_Ingame, "vehicle_unlock"), (TutorialID.OpenStarChest, "tutorial_starchest_1") })
			{
				Assert.True(tutorials.IsTutorial(id, TutorialType.ClearStage_InGame));
				EngineHost.Step();
				var shown = TutorialPopup.Object.normalDialog.GetComponentsInChildren<UILabel>().Single(l => l.name == "textLabel");
				Assert.Equal(Momo.Localization.Get(line), shown.text);
				for (int i = 0; i < 600 && OutGameTutorialController.IsProcessing; i++)
					EngineHost.Step();
				Assert.False(OutGameTutorialController.IsProcessing);
			}
		}

		// The line star picked in the start popup: the stage's booster event throws its specials onto the board and ends.
		[Fact]
		public void LineStarBoosterThrowsItsSpecialsOntoTheBoardAndTheStageGoesOn()
		{
			Play(Map(20, 100000), stageNo: 1);
			Singleton<UserManager>.Instance.userData.EquipBoosters(new[] { ItemId.BoosterLineStar });
			bool done = false;

			StageControl.instance.ActivateEquippedBoosts(stage, () => done = true);
			for (int i = 0; i < 600 && !done; i++)
				EngineHost.Step();

			Assert.True(done);
			var specials = Enumerable.Range(0, Board.Length).SelectMany(x => Enumerable.Range(1, Board[x].Length).Select(y => At(x, y).hyperCategory))
				.Where(h => h != HyperCategory.Normal).ToList();
			Assert.Contains(HyperCategory.TargetBall, specials);
			Assert.Equal(2, specials.Count);
		}

		// A bomb swapped onto a rocket bursts three lines: each of the two specials counts once for the mission, and
		// neither stays on the board.
		[Fact]
		public void BombSwappedOntoARocketCountsEachSpecialOnceForTheMission()
		{
			var specials = new List<object>
			{
				new Dictionary<string, object> { ["threshold"] = 1L, ["category"] = "BoomBall" },
				new Dictionary<string, object> { ["threshold"] = 2L, ["category"] = "Four" },
			};
			var map = Map(20, 100000, new Dictionary<string, object> { ["HyperClear"] = specials });
			foreach (Dictionary<string, object> cell in (List<object>)map["baseHolds"])
				if ((long)cell["y"] == 1 && (long)cell["x"] < 2 && cell["jewel"] is Dictionary<string, object> jewel)
				{
					jewel["equipment"] = "Hyper";
					jewel["hyperCategory"] = (long)cell["x"] == 0 ? "BoomBall" : "FourVrt";
				}
			Play(map);
			// The two specials clear the whole board; refills that make no line or square make no new special.
			for (int x = 0; x < Board.Length; x++)
				foreach (var color in x == 1 ? new[] { G, W, G, W } : new[] { Y, Bl, Y, Bl })
					stage.ReserveBlockColor(x, color);

			Drag(0, 1, 1, 1);

			Assert.Equal(new[] { 0, 1 }, Scoreboard.instance.GetMission<HyperClear>().objectives.Select(o => o.count));
			Assert.All(Enumerable.Range(0, Board.Length).SelectMany(x => Enumerable.Range(1, Board[x].Length).Select(y => At(x, y))),
				j => Assert.Equal(HyperCategory.Normal, j.hyperCategory));
		}

		[Fact]
		public void StageOutOfMovesOffersTheContinueAndGivenUpIsSavedFailedAndCostsAHeart()
		{
			Play(Map(1, 100000), stageNo: 1);
			stage.ReserveBlockColor(0, Br);
			stage.ReserveBlockColor(0, W);
			stage.ReserveBlockColor(0, Br);

			Drag(0, 3, 1, 3);
			var offer = StepUntil<ContinuePopupController>();
			Assert.NotNull(offer);
			Assert.Equal(0, stage.turn);
			Press(offer, "CloseButton");
			var confirm = StepUntil<ConfirmQuitPopupController>();
			Assert.NotNull(confirm);
			Press(confirm, "ExitButton");

			Assert.NotNull(StepUntil<DorroRa.UI.UIGameResultPopup_Fail>());
			var saved = DorroRa.Repository.Data.player.GetStageData(1);
			Assert.Equal(1, saved.failed_count);
			Assert.Equal(0, saved.clear_medal);
			Assert.Equal(hearts - 1, ItemDataHelper.GetItemCount(ItemId.Heart));
		}

		// Each stage that the config sets, the bonus ones too, has its map (MapData, counted in its info file),
		// with the config's star scores.
		[Fact]
		public void EachConfiguredStageHasItsMapWithTheConfigsStarScores()
		{
			EngineHost.Reset();
			EngineHost.DataPath = dataPath;
			_ = Singleton<DatabaseService>.Instance;
			EngineHost.Step();
			Config.Game.load(null);
			var maps = new MapManager();
			foreach (var desc in Config.Game.ZoneTable.list.SelectMany(z => z.stages))
			{
				var map = maps.GetStage(StageDataHelper.StageIdToStageNo(desc.type) - 1);
				Assert.True(map != null, desc.type.ToString());
				Assert.Equal(new long[] { desc.star1, desc.star2, desc.star3 }, ((List<object>)map.MissionTable()["scores"]).Select(Convert.ToInt64));
			}
		}
	}
}
