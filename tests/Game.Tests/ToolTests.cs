using System;
using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The developer tools as the start builds their scenes (MapTool, LobbyMapTool), and the debug consoles.
	[Collection("engine")]
	public class ToolTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "tooltests-" + Guid.NewGuid().ToString("N"));
		readonly string cwd = Directory.GetCurrentDirectory();

		public ToolTests()
		{
			Start();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Directory.SetCurrentDirectory(cwd);
			try { Directory.Delete(root, true); } catch (IOException) { }
		}

		// A new run of the start on the same folders.
		void Start()
		{
			EngineHost.Reset();
			EngineHost.DataPath = Path.Combine(root, "data");
			Scenes.Register();
		}

		static void Click(string name) => UICamera.HostClick(GameObject.Find(name));

		[Fact]
		public void MapEditorSavesMapAndReadsItBack()
		{
			OpenMapTool();
			Click("Btn_AddMap");
			UIInput.HostType(GameObject.Find("_inputNickName"), "Tiny");
			Click("SettingTab");
			UIInput.HostType(GameObject.Find("_inputPlayTurn"), "20");
			Click("_saveButton");
			Assert.True(File.Exists(Path.Combine(root, "data", "InGameMapData", "mapdata_1.txt")));
			// The maps' summary numbers the levels from 1, as the map files.
			Assert.Contains("{\"level\":1,\"turn\":20", File.ReadAllText(Path.Combine(root, "data", "InGameMapData", "UnifiedMapInfo.txt")));

			Start();
			var tool = OpenMapTool();
			Click("_loadButton");

			Assert.Equal("Tiny", tool._titleLabel.text);
			Assert.Equal("Turn : 20", tool._selectMapTurn.text);
			Assert.Equal(20L, Convert.ToInt64(tool.GetCurrentMapData()["turn"]));
		}

		[Fact]
		public void MissionTabTicksReachTheSavedMap()
		{
			OpenMapTool();
			Click("Btn_AddMap");
			Click("MissionTab");
			EngineHost.Step(); // the tab's toggles start
			UIInput.HostType(GameObject.Find("_inputScore2"), "300");
			UIInput.HostType(GameObject.Find("_inputScore1"), "200");
			UIInput.HostType(GameObject.Find("_inputScore0"), "100");
			Click("Tap_Set_Mission/GoalScore");
			Click("Tap_Set_Mission/IceClear");
			Click("Tap_Set_Mission/JellyClear");
			Click("Tap_Set_Mission/JellyClear"); // unticked again
			Click("_saveButton");

			var map = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(File.ReadAllText(Path.Combine(root, "data", "InGameMapData", "mapdata_1.txt")));
			var condition = (Dictionary<string, object>)((Dictionary<string, object>)map["stage"])["clearCondition"];
			Assert.Equal(new object[] { 100L, 200L, 300L }, (List<object>)condition["scores"]);
			Assert.Equal(new[] { "GoalScore", "IceClear" }, ((Dictionary<string, object>)condition["missions"]).Keys);
		}

		// A map removed from the middle takes its file along: the later maps each move up a file.
		[Fact]
		public void RemovedMapsFileGoesAndLaterMapsMoveUp()
		{
			OpenMapTool();
			var device = new Device();
			foreach (var line in new[] { "click Btn_AddMap", "click Btn_AddMap", "click Btn_AddMap", "click Btn_AddMap",
				"type _inputNickName#1 A", "type _inputNickName#2 B", "type _inputNickName#3 C", "type _inputNickName#4 D", "click _saveButton" })
				device.Run(line);
			Start();
			OpenMapTool();
			Click("_loadButton");
			device.Run("click Btn_RemoveMap#2");
			Click("_saveButton");

			var files = Directory.GetFiles(Path.Combine(root, "data", "InGameMapData"), "mapdata_*.txt");
			Array.Sort(files);
			Assert.Equal(new[] { "A", "C", "D" }, Array.ConvertAll(files, f =>
				(string)DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(File.ReadAllText(f))["nick"]));
		}

		static MapInfoTool OpenMapTool()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("MapTool");
			EngineHost.Step();
			var tool = UnityEngine.Object.FindObjectOfType<MapInfoTool>();
			// The tool starts once the Game scene it loads over itself has its stage ready.
			for (int i = 0; i < 1000 && tool._controls == null; i++)
				EngineHost.Step();
			Assert.NotNull(tool._controls);
			return tool;
		}

		[Fact]
		public void ConstellationEditorSavesPickedImageForTheLobby()
		{
			var resources = Path.Combine(root, "project", "Resources", "LobbyMapData");
			Directory.CreateDirectory(resources);
			File.Copy(Path.Combine(EngineHost.ResourcesRoot, "LobbyMapData", "lobbymapdata.json"), Path.Combine(resources, "lobbymapdata.json"));
			File.Copy(Path.Combine(EngineHost.ResourcesRoot, "LobbyMapData", "constellationmapdata.json"), Path.Combine(resources, "constellationmapdata.json"));
			EngineHost.ResourcesRoot = Path.GetDirectoryName(resources);
			// The project's constellation art, which the editor's image picker lists.
			Directory.CreateDirectory(Path.Combine(root, "data", "LobbyMapData", "Constellation"));
			File.WriteAllText(Path.Combine(root, "data", "LobbyMapData", "Constellation", "0002_Cup_white.png"), "");
			UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyMapTool");
			EngineHost.Step();
			EngineHost.Step();

			Click("ConstellationButton");
			Click("1/Button to Load");
			Click("ConstellationButtons/ImageTab");
			Click("0002_Cup_white");
			Click("SaveButton");
			Click("OKButton");

			Start();
			EngineHost.ResourcesRoot = Path.GetDirectoryName(resources);
			var constellations = new ConstellationInfoDataList();
			constellations.Read();
			Assert.True(constellations.GetConstellationInfoData(1, out var first));
			Assert.Equal("0002_Cup", first._constellationTexture);
			Assert.Equal(15, first._starDataList.Count);
		}

		// A star selected in the constellation editor stays selected when its row scrolls on to other stars.
		[Fact]
		public void ConstellationStarStaysSelectedWhenItsRowScrollsOn()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyMapTool");
			EngineHost.Step();
			EngineHost.Step();
			Click("ConstellationButton");
			Click("1/Button to Load");
			var controller = Singleton<ConstellationMapController>.Instance;
			var star = controller.starController.LargerStarObjects[0];

			Click("Star0/_tgStar");
			Assert.True(controller.IsSelectObject(star));
			// As a drag up the list by four rows: its first rows wrap round to the stars after the last shown.
			GameObject.Find("InfoScrollView").GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, 240f, 0f));
			Assert.Equal("6", GameObject.Find("Star0/_ipStagePos").GetComponent<UIInput>().value);

			Assert.True(controller.IsSelectObject(star));
		}

		[Fact]
		public void LobbyMapEditorSavesMovedPlanetForTheLobby()
		{
			var resources = Path.Combine(root, "project", "Resources", "LobbyMapData");
			Directory.CreateDirectory(resources);
			File.Copy(Path.Combine(EngineHost.ResourcesRoot, "LobbyMapData", "lobbymapdata.json"), Path.Combine(resources, "lobbymapdata.json"));
			File.Copy(Path.Combine(EngineHost.ResourcesRoot, "LobbyMapData", "constellationmapdata.json"), Path.Combine(resources, "constellationmapdata.json"));
			EngineHost.ResourcesRoot = Path.GetDirectoryName(resources);
			UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyMapTool");
			EngineHost.Step();
			EngineHost.Step();

			Click("2/Button to Up");
			Click("OKButton");
			Click("SaveButton");
			Click("OKButton");

			Start();
			EngineHost.ResourcesRoot = Path.GetDirectoryName(resources);
			var chapters = new ChapterInfoDataList();
			chapters.Read();
			Assert.True(chapters.GetChapterInfoData(1, out var first));
			Assert.True(chapters.GetChapterInfoData(2, out var second));
			Assert.Equal(("Candy Desert", "Dream Meadow"), (first.ChapterTitle, second.ChapterTitle));
		}

		// The lobby map's save keeps a decoration where the editor put it.
		[Fact]
		public void ASavedDecorationKeepsItsPosition()
		{
			var chapter = new ChapterInfoData(1);
			chapter.DecoDataList.Add(new DecoInfoData { Position = new Vector3(12.34f, -5.67f, 0f) });

			var read = new ChapterInfoData((Dictionary<string, object>)chapter.WriteChapter()).DecoDataList[0].Position;

			Assert.Equal((12.34f, -5.67f), (read.x, read.y));
		}

		[Fact]
		public void ConsoleLinesReachTheirConsoles()
		{
			DorroRa.Console.ConsoleCommand.RegisterConsoleCommands();
			Momo.Localization.Reset(); // reads this run's settings, as a new run's first use does
			PlayerPrefs.SetInt("TutorialStep", 3);

			Consoles.Run("delete_all_pref");
			Assert.False(PlayerPrefs.HasKey("TutorialStep"));

			// The game's own handler ignores a name that is no language, and saves a supported one.
			Consoles.Run("changeLanguage Klingon");
			Assert.False(PlayerPrefs.HasKey(Momo.Localization.PreferenceKey));
			Consoles.Run("changeLanguage English");
			Assert.Equal("English", PlayerPrefs.GetString(Momo.Localization.PreferenceKey));
		}
	}
}
