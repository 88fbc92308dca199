// The developer tools' scenes: the stage-map editor (MapTool: MapInfoTool, which loads the Game scene over
// itself) and the lobby-map editor (LobbyMapTool: LobbyMapInfoTool with the lobby, constellation and in-game
// background editors). Each builder makes the scene's root objects with the tool's own components and what
// their serialized fields ask for (see Scenes.cs for the wiring helpers).
using System;
using System.IO;
using System.Reflection;
using DorroRa.Tool;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterTools()
		{
			EngineHost.RegisterScene("MapTool", MapTool);
			EngineHost.RegisterScene("LobbyMapTool", LobbyMapTool);
			EngineHost.PrefabBuilders["UISimulationNodeListItem"] = SimulationNodeRow;
			EngineHost.PrefabComponentNames["InGameBg"] = nameof(InGameBgController);
			EngineHost.PrefabBuilders["InGameBg"] = InGameBgPrefab;
			EngineHost.PrefabBuilders["LobbyMapImage"] = LobbyMapImagePrefab;
		}

		// The tools read and write paths relative to the working directory, which in the editor is the Unity
		// project's root: here the folder GAME_TOOL_PATH names, else the data folder, so that nothing they
		// write lands in the repository. (The resources folder is found first, from where the start runs.)
		public static string EnterToolRoot()
		{
			string resources = EngineHost.ResourcesRoot;
			string root = Environment.GetEnvironmentVariable("GAME_TOOL_PATH");
			if (string.IsNullOrEmpty(root))
				root = EngineHost.DataPath;
			root = Path.GetFullPath(root);
			Directory.CreateDirectory(root);
			Directory.SetCurrentDirectory(root);
			EngineHost.ResourcesRoot = resources;
			return root;
		}

		// ---- the stage-map editor ----

		static void MapTool()
		{
			EnterToolRoot();
			var tool = Child(null, "MapInfoTool").AddComponent<MapInfoTool>();

			// The tool's panel: the menu with its tabs, each tab named as its MenuType.
			var ui = Build<InGameMapToolUIController>("uiController", tool.transform, 0);
			var menu = Build<UIMapToolMenuControl>("uiMenuControl", ui.transform, 1);
			Build<UIMapToolMenuContents_Setting>("Tap_Set_Setting", menu.ContentsRoot.transform, 2);
			var mission = Build<UIMapToolMenuContents_Mission>("Tap_Set_Mission", menu.ContentsRoot.transform, 1);
			for (int i = 0; i < mission._inputScore.Length; i++)
				mission._inputScore[i] = Child(mission.transform, "_inputScore" + i).AddComponent<UIInput>();
			MissionCells(mission);
			SimulationTab(menu.ContentsRoot.transform);
			ui.uiMenuControl = menu;
			Fill(ui, ui.gameObject, 1, 0);
			// The menu's tab toggles, each opening the tab of its name.
			var tabs = Child(ui.transform, "Tabs").transform;
			foreach (var tab in new[] { "Tap_Set_Setting", "Tap_Set_Mission", "Tap_Set_Tutorial" })
				Button(tabs, tab.Replace("Tap_Set_", "") + "Tab", () => menu.OnSelectedMenu(true, tab));
			tool.uiController = ui;

			// The map list: a clipped scroll view making its rows from the list-item prefab.
			var list = Build<UIOptimizeScrollView>("_dragPanelForStage", tool.transform, 1);
			var panel = list.gameObject.AddComponent<UIPanel>();
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			panel.baseClipRegion = new Vector4(0f, 0f, 300f, 400f);
			list.Arrangement = UIOptimizeScrollView.EArrangement.Vertical;
			list.LineCount = 1;
			list.CellWidth = 300f;
			list.CellHeight = 60f;
			list.TemplatePrefab = MapListItemPrefab();
			tool._dragPanelForStage = list;

			// The rest as the scene had it; the StageControl is the Game scene's, found when it loads.
			Fill(tool, tool.gameObject, 1, 0);
			Object.DestroyImmediate(tool._controls.gameObject);
			tool._controls = null;
		}

		// The mission tab's cells, one per mission type (named as it): its toggle (on the cell, so that a click
		// ticks it) telling the tab of the change, and its count fields, as many as the cell's code reads.
		static void MissionCells(UIMapToolMenuContents_Mission mission)
		{
			var cells = new[] { (MissionType.GoalScore, 0), (MissionType.BlockClear, 7), (MissionType.IceClear, 0), (MissionType.JellyClear, 0),
				(MissionType.StoneClear, 0), (MissionType.EggClear, 3), (MissionType.JewelryClear, 1), (MissionType.ThiefClear, 3),
				(MissionType.TornadoClear, 1), (MissionType.HyperClear, 11) };
			foreach (var (type, inputs) in cells)
			{
				var go = Child(mission.transform, type.ToString());
				var cell = (UIMapToolMissionContents)go.AddComponent(typeof(UIMapToolMissionContents).Assembly.GetType("DorroRa.Tool.UIMapToolMissionContents_" + type));
				cell.MT = type;
				cell.inputList = new UIInput[inputs];
				for (int i = 0; i < inputs; i++)
					cell.inputList[i] = Child(go.transform, "inputList" + i).AddComponent<UIInput>();
				var toggle = go.AddComponent<UIToggle>();
				toggle.activeSprite = Child(go.transform, "Checkmark").AddComponent<UISprite>();
				EventDelegate.Add(toggle.onChange, () => mission.OnChangeMissionType(cell, toggle.value));
			}
		}

		// The simulation (tutorial) tab: its buttons, the step list (a clipped scroll view making its rows from
		// the row prefab) and the reserved-colour slots over the board. The preview (a second board of its own,
		// StageForSimulation) is left blank.
		static void SimulationTab(Transform contents)
		{
			var tab = Build<DorroRa.Tool.UIMapToolMenucontents_Tutorial>("Tap_Set_Tutorial", contents, 1);
			var nodes = tab.nodeListPanel;
			Fill(nodes, nodes.gameObject, 1, 0);
			var list = nodes.nodeListScrollView;
			var panel = list.gameObject.AddComponent<UIPanel>();
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			panel.baseClipRegion = new Vector4(0f, 0f, 300f, 400f);
			list.Arrangement = UIOptimizeScrollView.EArrangement.Vertical;
			list.LineCount = 1;
			list.CellWidth = 300f;
			list.CellHeight = 80f;
			list.TemplatePrefab = Prefab("Prefabs/Tool/UISimulationNodeListItem");
			list.verticalScrollBar = Child(nodes.transform, "verticalScrollBar").AddComponent<UIProgressBar>();
			nodes.reservedSlotContainer.ReservedBlockSlotPrefab = Resources.Load<DorroRa.Tool.UIReservedBlockSlot>("Prefabs/Tool/UIReservedBlockSlot");
		}

		// A row of the step list: its info panel per step type (found by the type's name), each submitting its
		// duration; the type popup's options (a disabled popup, the start row's, opens none); and the row named
		// by the number it shows (Node1, Node2...), so that the device can tell the rows apart.
		static void SimulationNodeRow(GameObject go)
		{
			var row = go.GetComponent<DorroRa.Tool.UISimulationNodeListItem>();
			var wait = Build<DorroRa.Tool.UISimulationNodeInfo_Wait>("Wait", row.InfoRoot.transform, 1);
			var swap = Build<DorroRa.Tool.UISimulationNodeInfo_Swap>("Swap", row.InfoRoot.transform, 2);
			foreach (DorroRa.Tool.UISimulationNodeInfo info in new DorroRa.Tool.UISimulationNodeInfo[] { wait, swap })
				info.gameObject.AddComponent<InputSubmit>().Set((UIInput)Get(info, "input_duration"), info, nameof(info.OnSubmitDuration));
			foreach (var type in new[] { DorroRa.InGame.SimulationNodeType.Wait, DorroRa.InGame.SimulationNodeType.Swap })
			{
				var option = Child(row.popup_EditType.transform, type.ToString()).AddComponent<PopupOption>();
				option.popup = row.popup_EditType;
				option.row = row;
			}
			go.AddComponent<NodeRow>().label = row.Label_index;
		}

		class PopupOption : MonoBehaviour
		{
			public UIPopupList popup;
			public DorroRa.Tool.UISimulationNodeListItem row;

			void Awake() => UIEventListener.Get(gameObject).onClick += _ => { if (popup.enabled) row.OnChangeType(name); };
		}

		class NodeRow : MonoBehaviour
		{
			public UILabel label;

			void LateUpdate() => name = "Node" + label.text;
		}

		// A row of the map list, its index and nickname fields submitting to the row as the prefab wired them.
		static GameObject MapListItemPrefab()
		{
			var prefab = Prefab("Prefabs/Tool/GameMapListItem");
			if (prefab.GetComponent<InputSubmit>() == null)
			{
				var item = prefab.GetComponent<GameMapListItem>();
				prefab.AddComponent<InputSubmit>().Set((UIInput)Get(item, "_inputIndex"), item, nameof(GameMapListItem.OnSubmitIndex));
				prefab.AddComponent<InputSubmit>().Set((UIInput)Get(item, "_inputNickName"), item, nameof(GameMapListItem.OnChangeNickName));
			}
			return prefab;
		}

		// ---- the lobby-map editor ----

		static void LobbyMapTool()
		{
			// The image picker lists the art folders under LobbyMapData/ of the project root (the art is not
			// in the repository: the folders are there, empty).
			EnterToolRoot();
			foreach (var folder in new[] { "Background", "Crater", "Planet", "MinimapDeco", "MinimapPlanet", "Constellation", "Animations/PlanetDeco" })
				Directory.CreateDirectory(Path.Combine("LobbyMapData", folder));

			var camera = Child(null, "UICamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			// The game's tables (read by DatabaseService.Start, Config.load) and the lobby's texture cache, as the
			// game's scenes hold them.
			Root<DorroRa.Service.DatabaseService>("DatabaseService");
			Root<DorroRa.TextureCache>("TextureCache");

			// The planet the editors work on, as in the lobby.
			var view = ChapterListView(null);
			var chapters = Build<ChapterManager>("ChapterManager", null, 0);
			Set(chapters, "chapterListView", view);
			Set(chapters, "decoPrefab", Prefab("Prefabs/Lobby/DecoUIObject"));
			Set(chapters, "stagePrefab", Prefab("Prefabs/Lobby/StageUIObject"));
			Set(chapters, "largerStarPrefab", Prefab("Prefabs/Lobby/LargerStarObject"));
			Set(chapters, "smallerStarPrefab", Prefab("Prefabs/Lobby/SmallerStarObject"));
			Set(chapters, "facebookFriendPrefab", Prefab("Prefabs/Lobby/FacebookFriendSlot"));

			var tool = Child(null, "LobbyMapInfoTool").AddComponent<LobbyMapInfoTool>();
			var lobbyMap = LobbyMapEditor(tool.transform);
			Set(tool, "_lobbyMapTool", lobbyMap);
			Set(tool, "_constellationMapTool", ConstellationEditor(tool.transform));
			Set(tool, "_inGameBgTool", InGameBgEditor(tool.transform));

			// The list of chapters (or constellations): rows with their buttons, each asking the tool.
			var scroll = Build<UIScrollView>("listScrollView", tool.transform, 0);
			scroll.gameObject.AddComponent<UIPanel>();
			var wrap = Build<UIWrapContent>("ListWrapContent", scroll.transform, 0);
			wrap.itemSize = 60;
			for (int i = 0; i < 5; i++)
			{
				var row = Build<LobbyMapListObject>("Row" + i, wrap.transform, 1);
				Button(row.transform, "Button to Up", row.OnUpArrowButtonClicked);
				Button(row.transform, "Button to Down", row.OnDownArrowButtonClicked);
				Button(row.transform, "Button to Load", row.OnLoadBtn);
				Button(row.transform, "Button to Delete", row.OnDeleteBtn);
			}
			Set(tool, "listScrollView", scroll);
			Set(tool, "_wrapcontentList", wrap);
			Fill(tool, tool.gameObject, 1, 0);

			// The tool's top buttons.
			var buttons = Child(tool.transform, "Buttons").transform;
			Button(buttons, "ChapterButton", tool.OnChapterBtn);
			Button(buttons, "ConstellationButton", tool.OnConstellationBtn);
			Button(buttons, "InGameButton", tool.OnInGameBtn);
			Button(buttons, "NewButton", tool.OnNewBtn);
			Button(buttons, "LoadButton", tool.OnLoadBtn);
			Button(buttons, "SaveButton", tool.OnSaveBtn);
		}

		// The lobby editor's panel: its four info panels (Info, Image, Text, Animation in that order), the lists
		// it fills, and its buttons.
		static LobbyMapController LobbyMapEditor(Transform parent)
		{
			var editor = Build<LobbyMapController>("LobbyMapTool", parent, 1);
			var panels = new GameObject[4];
			string[] names = { "Info", "Image", "Text", "Animation" };
			for (int i = 0; i < panels.Length; i++)
				panels[i] = Child(editor.transform, "Panel" + names[i]);
			Set(editor, "_infoObjects_Lobby", panels);
			Set(editor, "_imagePrefab", Prefab("Prefabs/Tool/LobbyMapImage"));
			Set(editor, "_btnPrefab", Prefab("Prefabs/Tool/LobbyMapBtn"));
			var info = (UIWrapContent)Get(editor, "_wrapContentInfo");
			for (int i = 0; i < 5; i++)
				Build<LobbyMapInfo>("Info" + i, info.transform, 1);
			var files = (UIWrapContent)Get(editor, "_wrapcontentAnimFilename");
			for (int i = 0; i < 5; i++)
			{
				var row = Child(files.transform, "AnimFile" + i);
				row.AddComponent<UIToggle>();
				Child(row.transform, "Checkmark").AddComponent<UISprite>();
				Child(row.transform, "Filename").AddComponent<UILabel>();
			}
			var buttons = Child(editor.transform, "LobbyButtons").transform;
			Button(buttons, "SetButton", editor.OnSetBtn);
			Button(buttons, "LobbySaveButton", editor.OnSaveBtn);
			Button(buttons, "CloseButton", editor.OnCloseClick);
			Button(buttons, "InfoTab", editor.OnInfoBtn_Lobby);
			Button(buttons, "ImageTab", editor.OnImageBtn_Lobby);
			Button(buttons, "TextTab", editor.OnTextBtn_Lobby);
			Button(buttons, "AnimationTab", editor.OnAnimationBtn_Lobby);
			return editor;
		}

		// The constellation editor's panel: the constellation it draws (StarController with its parts), its two
		// info panels (Info, Image in that order), the star rows, the image picker and its buttons.
		static ConstellationMapController ConstellationEditor(Transform parent)
		{
			var editor = Build<ConstellationMapController>("ConstellationMapTool", parent, 2);
			var panels = new[] { Child(editor.transform, "PanelInfo"), Child(editor.transform, "PanelImage") };
			Set(editor, "_infoObjects_Constellation", panels);
			// The star rows: a vertical scroll view's wrap content, each row's toggle selecting its star and its
			// node fields handing their values to the row as they change.
			var scroll = Build<UIScrollView>("InfoScrollView", panels[0].transform, 0);
			var info = WrapContent(scroll, (UIWrapContent)Get(editor, "_wrapContentInfo_Constellation"), UIScrollView.Movement.Vertical, 60);
			for (int i = 0; i < 5; i++)
			{
				var row = Build<LobbyMapInfo_Constellation>("Star" + i, info.transform, 1);
				((UISprite)Get(row, "_spStar")).gameObject.AddComponent<UIButton>();
				EventDelegate.Add(((UIToggle)Get(row, "_tgStar")).onChange, row.OnSelectToggle);
				EventDelegate.Add(((UIInput)Get(row, "_ipStagePos")).onChange, row.OnChangeStagePos);
				EventDelegate.Add(((UIInput)Get(row, "_ipPrev")).onChange, row.OnChangePrev);
				EventDelegate.Add(((UIInput)Get(row, "inputNextID")).onChange, row.OnChangeNext);
			}
			// The image picker: the images found by the search field's text.
			Set(editor, "_imagePrefab", Prefab("Prefabs/Tool/LobbyMapImage"));
			((Component)Get(editor, "_imageGrid")).transform.SetParent(panels[1].transform, false);
			var search = (UIInput)Get(editor, "_ipImageFilename");
			search.transform.SetParent(panels[1].transform, false);
			EventDelegate.Add(search.onChange, editor.OnValueChangeImageFilenameSearch);
			var buttons = Child(editor.transform, "ConstellationButtons").transform;
			Button(buttons, "SetButton", editor.OnSetBtn);
			Button(buttons, "CloseButton", editor.OnCloseClick);
			Button(buttons, "InfoTab", editor.OnInfoBtn_Constellation);
			Button(buttons, "ImageTab", editor.OnImageBtn_Constellation);
			return editor;
		}

		// The in-game background editor's panel: the InGameBg prefab it shows, the image picker, the font colour
		// fields and its buttons.
		static InGameBgToolController InGameBgEditor(Transform parent)
		{
			var go = Child(parent, "InGameBgTool");
			var editor = go.AddComponent<InGameBgToolController>();
			editor.ImagePrefab = Prefab("Prefabs/Tool/LobbyMapImage");
			editor.InGameBgObject = Prefab("Prefabs/InGame/InGameBg");
			Fill(editor, go, 1, 0);
			var buttons = Child(go.transform, "InGameButtons").transform;
			Button(buttons, "SetButton", editor.OnSet);
			Button(buttons, "CloseButton", editor.OnClose);
			return editor;
		}

		// The in-game background prefab: InGameBgController with its sprites, and the camera that shows them.
		static void InGameBgPrefab(GameObject go)
		{
			var camera = Child(go.transform, "tk2dCamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<tk2dCamera>();
		}

		// An image of the editors' pickers: its toggle's check mark, and a click picking it.
		static void LobbyMapImagePrefab(GameObject go)
		{
			var toggle = (UIToggle)Get(go.GetComponent<LobbyMapImage>(), "_tgSelect");
			toggle.activeSprite = Child(toggle.transform, "Checkmark").AddComponent<UISprite>();
			go.AddComponent<ImageClick>();
		}

		class ImageClick : MonoBehaviour
		{
			void Awake() => UIEventListener.Get(gameObject).onClick += _ => GetComponent<LobbyMapImage>().OnSelectTexture();
		}

		// An input's submit calling a method of a component by name, as the editor's serialized event
		// (target, method) does; being a component of the prefab, it follows the row when the list copies it.
		class InputSubmit : MonoBehaviour
		{
			public UIInput input;
			public MonoBehaviour target;
			public string method;

			public void Set(UIInput input, MonoBehaviour target, string method)
			{
				this.input = input;
				this.target = target;
				this.method = method;
			}

			void Awake()
			{
				var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				EventDelegate.Add(input.onSubmit, () => m.Invoke(target, null));
			}
		}
	}
}
