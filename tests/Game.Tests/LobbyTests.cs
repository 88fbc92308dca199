using System;
using System.Collections.Generic;
using System.IO;
using Momo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The lobby's popups as PopupManager opens them by prefab name, and the lobby-map editor's save.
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

		[Fact]
		public void LobbyMapEditorSaveReadsBackEqual()
		{
			var chapter = new ChapterInfoData(new Dictionary<string, object>
			{
				["version"] = 1L, ["chapterId"] = 1L, ["chapterIdColor"] = "ffffff", ["chapterTitle"] = "planet_1",
				["chapterTitleColor"] = "ff0000", ["maxStageColor"] = "00ff00", ["backgroundTexture"] = "bg_Blue",
				["planetTexture"] = "planet_01",
			});
			chapter.ChapterTitlePosition = new Vector3(12f, -40.5f, 0f);
			chapter.ConstellationId = 3;
			chapter.DecoDataList.Add(new DecoInfoData { StagePos = 2, Position = new Vector3(5f, 6.5f, 0f), AtlasName = "deco", SpriteName = "tree", Depth = 70, Color = "a0a0a0", Alpha = 0.5f });
			var chapters = new ChapterInfoDataList();
			chapters.SetChapterInfoData(chapter);
			chapters.Write();

			var constellation = new ConstellationInfoData(new Dictionary<string, object> { ["version"] = 1L, ["constellationId"] = 3L });
			constellation.titlePosition = new Vector3(1f, 2f, 0f);
			constellation._starDataList.Add(new StarInfoData(new Dictionary<string, object> { ["version"] = 1L, ["stagePos"] = 7L, ["position"] = "(3.5, 4, 0)", ["next"] = 8L }));
			var constellations = new ConstellationInfoDataList();
			constellations.SetConstellationInfoData(constellation);
			constellations.Write();

			EngineHost.Reset(); // forgets the text assets loaded so far, as a new run would
			EngineHost.ResourcesRoot = Path.Combine(root, "Resources");
			var readChapters = new ChapterInfoDataList();
			readChapters.Read();
			var readConstellations = new ConstellationInfoDataList();
			readConstellations.Read();

			Assert.True(readChapters.GetChapterInfoData(1, out var c));
			Assert.Equal("planet_1", c.ChapterTitle);
			Assert.Equal("bg_Blue", c.BackgroundTexture);
			Assert.Equal(chapter.ChapterTitlePosition, c.ChapterTitlePosition);
			Assert.Equal(3, c.ConstellationId);
			var deco = Assert.Single(c.DecoDataList);
			Assert.Equal((2, new Vector3(5f, 6.5f, 0f), "tree", 70, "a0a0a0", 0.5f), (deco.StagePos, deco.Position, deco.SpriteName, deco.Depth, deco.Color, deco.Alpha));

			Assert.True(readConstellations.GetConstellationInfoData(3, out var k));
			Assert.Equal(new Vector3(1f, 2f, 0f), k.titlePosition);
			var star = Assert.Single(k._starDataList);
			Assert.Equal((7, new Vector3(3.5f, 4f, 0f), 8), (star.NodeID, star.Position, star.NextNodeID));
		}
	}
}
