/*
 * Drives an in-editor map tool. It loads the "Game" scene additively, keeps an ordered list of map
 * entries for the current game mode, and lets the user add, remove, reorder, rename, select, play,
 * save and capture them. Maps come from per-index JSON text files under InGameMapData plus a
 * per-mode binary file of version numbers. Saving writes changed entries back, deletes surplus
 * trailing files and rewrites the version and summary files. Start must finish loading the game
 * scene before Init runs, since nearly every step goes through the StageControl it finds.
 * _curMapIndex is the shared selection state, with -1 meaning no map is selected.
 */
using MiniJSON;
using Momo;
using Persistentable;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using ConstantValues = Momo.ConstantValues;
using Random = UnityEngine.Random;

public class MapInfoTool : MonoBehaviour
{
    /// <summary>
    /// Supplies simulation text for saving; SaveGameMapInfo calls it only in Tutorial mode and
    /// stores a non-empty result under the "simulation" key of the map data.
    /// </summary>
    public System.Func<string> onGetFuncSimulationJsonData;

    public DorroRa.Tool.InGameMapToolUIController uiController;

    public StageControl _controls;

    public UILabel _titleLabel;
    public UILabel _villageLabel;
    public UILabel _selectMapIndex;
    public UILabel _selectMapTurn;
    public UILabel _selectMapScore;
    public UILabel _modeLabel;
    public UILabel _backgroundLabel;

    public UILabel _systemDescLabel;
    public GameObject _systemDesc;

    public GameObject _gameMapItem;
    public GameObject _backgroundItem;

    public GameObject _toolTipItem;

    public UIScrollView _scrollForBackground;
    public UIScrollView _scrollForTooltip;
    public UIOptimizeScrollView _dragPanelForStage;
    public UIGrid _dragPanelForBackground;
    public UIGrid _dragPanelForTooltip;

    private float _heightScores;
    private const float _heightMission = 80f;

    public GameObject _village;

    public GameObject _viewSelectBackground;
    public GameObject _viewSetGameProperties;
    public GameObject viewSetTransport;

    public MapToolDialog _maptoolDialog;


    /// <summary>
    /// Assigned in Awake; the scene-load callback in LoadGameScene stores the found StageControl
    /// through this reference.
    /// </summary>
    public static MapInfoTool instance { get; private set; }

    /// <summary>
    /// Position in _lstGameMap of the map loaded on the stage, or -1 when none is loaded.
    /// LoadMapData sets it, InitGameMap and RemoveGameMapInfo reset it, and SelectGameMap compares
    /// against it to skip reloading the same map.
    /// </summary>
    public int _curMapIndex = -1;
    
    /// <summary>
    /// Serialized caps exposed through properties for other components; no method of this class
    /// reads them.
    /// </summary>
    [SerializeField]
    private int _maxBlockCount = 200;
    public int maxBlockCount
    {
        get { return _maxBlockCount; }
        set { _maxBlockCount = value; }
    }
    [SerializeField]
    private int _maxCupCakeCount = 200;
    public int maxCupCakeCount
    {
        get { return _maxCupCakeCount; }
        set { _maxCupCakeCount = value; }
    }
    [SerializeField]
    private int _maxHyperCount = 200;
    public int maxHyperCount
    {
        get { return _maxHyperCount; }
        set { _maxHyperCount = value; }
    }

    [SerializeField]
    private int _maxBossHP = 100;
    public int maxBossHP
    {
        get { return _maxBossHP; }
        set { _maxBossHP = value; }
    }


    public UIInput inputTargetCount ;
    public UIInput inputSkillActiveMaxGauge;

    #region słot button

    public UISprite playButtonSprite;
    public GameObject _playButton;
    public GameObject _saveButton;
    public GameObject _loadButton;
    public GameObject _modeButton;
    public GameObject Btn_AddMap;
    public GameObject Btn_ScreenShot;


    private bool _playToggle = false;
    /// <summary>
    /// Switches the UI between edit state (false) and play state (true). It does not start or stop
    /// play itself; PlayGame does that work and then assigns this property last.
    /// </summary>
    public bool playToggle
    {
        get { return _playToggle; }
        set
        {
            _playToggle = value;

            if(_playToggle == true)
            {
                playButtonSprite.spriteName = "Star_btn_stop";
            }
            else
            {
                playButtonSprite.spriteName = "Star_btn_play";
            }

            // Resizes the sprite to the native size of the newly assigned sprite name.
            playButtonSprite.MakePixelPerfect();

            // The stage is in preview (editing) mode exactly when play is off.
            _controls._stage.preView = !_playToggle;

            _saveButton.SetActive(!_playToggle);
            _loadButton.SetActive(!_playToggle);
            _modeButton.SetActive(!_playToggle);
            Btn_AddMap.SetActive(!_playToggle);
            // Item use is locked while editing and unlocked while playing.
            IsItemLock = !_playToggle;

            _controls.InGameUI.BindItemCountUI();
        }
    }

   


    /// <summary>
    /// The list row currently highlighted. SelectGameMap un-highlights it before highlighting the
    /// next row, and the scroll binding callback captures it when a row for the current map is
    /// drawn.
    /// </summary>
    private DorroRa.Tool.GameMapListItem selectedItem = null;

    /// <summary>
    /// CSV parser used by ReadMoveCountFromCSV; its data is cleared before each load.
    /// </summary>
    private StageDataList parser = new StageDataList();

    /// <summary>
    /// Mission types of the loaded map, refilled from the scoreboard after every map load and
    /// cleared when the selection is reset.
    /// </summary>
    public List<MissionType> selectMissionTypes = new List<MissionType>();

    /// <summary>
    /// Becomes true only at the end of a complete Read. While it is false, Write refuses to save if
    /// this mode's version file already exists, so a save cannot replace files this session never
    /// loaded.
    /// </summary>
    private bool isLoadedMapData = false;
    private EncryptHelper encryptor = new EncryptHelper();

    /// <summary>
    /// True while editing; the playToggle setter keeps it as the inverse of the play state.
    /// </summary>
    public bool IsItemLock = true;

    #endregion

    private GameMode _modeToggle = GameMode.Normal;
    /// <summary>
    /// Setting a mode also calls Read, which clears the in-memory list and reloads from that mode's
    /// files, so unsaved edits are dropped. The Tutorial mode hides the play button.
    /// </summary>
    public GameMode modeToggle
    {
        get { return _modeToggle; }
        set
        {
            _modeToggle = value;

            _playButton.SetActive(_modeToggle != GameMode.Tutorial);


            switch (_modeToggle)
            {
                case GameMode.Normal:
                    _modeLabel.text = "Normal";
                    break;
                case GameMode.Bonus:
                    _modeLabel.text = "Bonus";
                    break;
                case GameMode.Event:
                    _modeLabel.text = "Event";
                    break;
                case GameMode.Tutorial:
                    _modeLabel.text = "Tutorial";
                    break;
            }

            Read();
        }
    }

    /// <summary>
    /// Map entries in level order. SyncListToScrollItem keeps each mapIndex equal to its list
    /// position, and list position i is saved to file number i+1.
    /// </summary>
    private List<DorroRa.Tool.GameMapInfo> _lstGameMap = new List<DorroRa.Tool.GameMapInfo>();

    private List<BackgroundListItem> _lstBackground = new List<BackgroundListItem>();

    private List<ToolTipListItem> _lstToolTip = new List<ToolTipListItem>();

    /// <summary>
    /// Transport-skill settings edited through the two inputs and the group-5 toggles, returned by
    /// GetTransportData.
    /// </summary>
    private MapToolTransportData mountTransportData = new MapToolTransportData();

    /// <summary>
    /// Wires each button that is present. Clearing onClick before adding the handler leaves that
    /// handler as the only one on the listener.
    /// </summary>
    private void Awake()
    {
        instance = this;
        IsItemLock = true;

        if (_playButton != null)
        {
            UIEventListener.Get(_playButton).onClick = null;
            UIEventListener.Get(_playButton).onClick += OnPlayButtonClicked;
        }

        if (_saveButton != null)
        {
            UIEventListener.Get(_saveButton).onClick = null;
            UIEventListener.Get(_saveButton).onClick += OnClick_Save;
        }

        if (_loadButton != null)
        {
            UIEventListener.Get(_loadButton).onClick = null;
            UIEventListener.Get(_loadButton).onClick += OnClick_Load;
        }

        if (Btn_AddMap != null)
        {
            UIEventListener.Get(Btn_AddMap).onClick = null;
            UIEventListener.Get(Btn_AddMap).onClick += OnClick_AddMap;
        }

        if (_modeButton != null)
        {
            UIEventListener.Get(_modeButton).onClick = null;
            UIEventListener.Get(_modeButton).onClick += OnToggleButtonClicked;
        }

        if(Btn_ScreenShot != null)
        {
            UIEventListener.Get(Btn_ScreenShot).onClick = null;
            UIEventListener.Get(Btn_ScreenShot).onClick += OnScreenShot;
        }
    }

    /// <summary>
    /// Runs only after the game scene has loaded, because uiController.Init needs the StageControl.
    /// EventDelegate.Set replaces any existing submit handlers on the two inputs rather than adding
    /// to them.
    /// </summary>
    private void Init()
    {
        if (uiController != null)
        {
            uiController.Init(_controls);
        }

        AudioController.SetCategoryVolume("BGM", 1f);
        AudioController.SetCategoryVolume("SFX", 1f);

        EventDelegate.Set(inputTargetCount.onSubmit ,OnSubmitSkillTargetCount);
        EventDelegate.Set(inputSkillActiveMaxGauge.onSubmit ,OnSubmitSkillActiveMaxGauge);

        SetSystemLabel(string.Empty);
    }

    /// <summary>
    /// Initialization and reading of the unified info file are deferred until the game scene's
    /// StageControl reports it has finished loading.
    /// </summary>
    private void Start()
    {
        LoadGameScene(() =>
        {
            Init();
            ReadUnifiedMapInfo();
        });
    }
    /// <summary>
    /// Renumbers the entries and resets the panel's position, then initializes the optimized scroll
    /// view with one row per entry. The callback binds a recycled row to an entry index; the bounds
    /// check skips rows with no entry. It highlights the row of the current map and records it as
    /// selectedItem.
    /// </summary>
    public void InitMapList()
    {

        Logger.Log("InitMapList Count = " + _lstGameMap.Count);
        SyncListToScrollItem();

        //Vector3의 y가 크면 위로 올라간다. scrollView를 적게해서 y가 0일때, 상단섹터가 보이지 않기때문에 위치를 조정해줘야함.
        _dragPanelForStage.transform.localPosition = new Vector3(0f,-37f,0f);
        
        // Resets the clip offset together with the position so the list is drawn from its start.
        _dragPanelForStage.panel.clipOffset = Vector2.zero;

        _dragPanelForStage.Init(_lstGameMap.Count, (UIOptimizeListItem item, int index) =>
        {
            bool selectable = false;
            if (index >= 0 && index < _lstGameMap.Count)
            {
                var gameItem = (DorroRa.Tool.GameMapListItem)item;

                // A row is marked selected only when its entry is the map currently loaded on the
                // stage.
                selectable = _lstGameMap[index].mapIndex == _curMapIndex ? true : false;
                gameItem.SetMapIndex(_lstGameMap[index].mapIndex, selectable);
                gameItem.nickName = _lstGameMap[index].nickName;

                if (selectable)
                {
                    selectedItem = gameItem;
                }
            }
        });
    }

    /// <summary>
    /// Renumbers entries then redraws the existing rows without changing the row count.
    /// </summary>
    public void UpdateMapList()
    {

        SyncListToScrollItem();
        _dragPanelForStage.UpdateItem();
    }

    /// <summary>
    /// Variant used after adding or removing an entry, telling the panel the new row count.
    /// </summary>
    public void UpdateMapList(int count)
    {
        SyncListToScrollItem();
        _dragPanelForStage.UpdateItem(count);
    }

    /// <summary>
    /// Destroys every row object under the stage panel, then asks Unity to unload assets no longer
    /// referenced.
    /// </summary>
    private void DestroyMapList()
    {
        foreach (Transform item in _dragPanelForStage.gameObject.transform)
        {
            GameObject.Destroy(item.gameObject);
        }

        Resources.UnloadUnusedAssets();
    }

    public void SetDescLabel(string first, string second)
    {
        if (uiController != null) uiController.SetDescLabel(first, second);
    }

    /// <summary>
    /// An empty text hides the message box at once. Any other text is shown and a hide is scheduled
    /// 1.5 seconds later through DelegationWorker. The bracketed hex prefixes used by callers are
    /// NGUI colour tags.
    /// </summary>
    public void SetSystemLabel(string text)
    {
        if (text.IsNullOrEmpty())
        {
            _systemDesc.SetActive(false);
            _systemDescLabel.text = string.Empty;
            return;
        }

        _systemDesc.SetActive(true);
        _systemDescLabel.text = text;

        if (!text.IsNullOrEmpty())
        {
            DelegationWorker.CreateReservedJob(1.5f, () =>
            {
                _systemDesc.SetActive(false);
                _systemDescLabel.text = string.Empty;
            });
        }
    }

    /// <summary>
    /// Commits pending option edits from the UI controller and refreshes the scoreboard. It runs
    /// before saving and before play starts, so values typed into fields reach the stage.
    /// </summary>
    private void SubmitAll()
    {
        Logger.Log("MapToolInfo : SubmitAll");
        if (uiController != null) uiController.SubmitAll();
        Scoreboard.instance.UpdateUI();
    }

    /// <summary>
    /// Makes mapIndex equal to list position. For example, after removing position 1 from three
    /// entries, the remaining two are renumbered 0 and 1.
    /// </summary>
    private void SyncListToScrollItem()
    {
        for (int i = 0; i < _lstGameMap.Count; i++)
        {
            _lstGameMap[i].mapIndex = i;
        }
    }

    //t 는 스크롤바 위치 0f ~ 1f
    private void UpdateScrollView(float t = 1f)
    {
        if (_dragPanelForStage.verticalScrollBar.alpha > 0f)
        {
            
            _dragPanelForStage.verticalScrollBar.Set(t > 0 ? 0 : 1, false);
            _dragPanelForStage.verticalScrollBar.Set(t, true);
        }
        else
        {
            _dragPanelForStage.ResetPosition();
        }
    }

    /// <summary>
    /// Removes an entry and keeps the list, files and selection consistent. The current map is
    /// unloaded first, because later positions shift. Every later entry is marked changed so a save
    /// rewrites it under its new file number, and Write deletes the surplus trailing file.
    /// </summary>
    public void RemoveGameMap(int index)
    {
        Logger.Log("MapToolInfo : map_" + (index + 1) + " is removed : " + _lstGameMap[index].nickName);
        // Computed before removal: true when the entry is among the last seven. With 20 entries,
        // index 13 gives 13 > 12, which is true.
        bool isEndPosition = index > _lstGameMap.Count - 8;

        InitGameMap();
        _lstGameMap.RemoveAt(index);
        SyncListToScrollItem();
        for (int k = index; k < _lstGameMap.Count; k++)
        {
            _lstGameMap[k].isChanged = true;
        }

        _dragPanelForStage.RemoveAt(index);
        int count = _lstGameMap.Count;
        UpdateMapList(count);
        _villageLabel.text = "Total Map : " + count.ToString();

        // Selects the entry that moved into the removed slot, or the new last one. Removing index
        // 4 of five leaves four entries and Min gives 3; an emptied list selects nothing.
        index = System.Math.Min(index,_lstGameMap.Count - 1);
        if (index >= 0)
        {
            SelectGameMap(_dragPanelForStage.GetItem(index) as DorroRa.Tool.GameMapListItem, index);
        }

        if (isEndPosition)
            UpdateScrollView(1f);
    }

    /// <summary>
    /// Ignores an index past the end and a name that is unchanged, so isChanged is set only on a
    /// real rename.
    /// </summary>
    public void ChangeNickName(int index, string nickName)
    {
        if (_lstGameMap == null || index >= _lstGameMap.Count) return;
        if (_lstGameMap[index].nickName == nickName) return;

        Logger.Log("MapToolInfo : ChangeNickName");
        _lstGameMap[index].nickName = nickName;
        _lstGameMap[index].isChanged = true;
    }

    /// <summary>
    /// Moves one entry to a new position, clamping the target into range. It returns false when the
    /// source is out of range or equals the target.
    /// </summary>
    public bool SubmitIndex(int index, int dest)
    {
        if (index == dest) return false;
        if (index < 0 || index >= _lstGameMap.Count) return false;
        if (dest < 0) dest = 0;
        if (dest >= _lstGameMap.Count) dest = _lstGameMap.Count - 1;

        Logger.Log("MapToolInfo : Index of map_" + (index + 1) + " is changed from " + index + " to " + dest);

        InitGameMap();

        Logger.Log("MapToolInfo : index = " + index + " dest = " + dest);

       
        var temp = _lstGameMap[index];

        _lstGameMap.RemoveAt(index);
        

        _lstGameMap.Insert(dest, temp);
        // Every entry between the old and new positions shifts by one, so each is marked changed.
        // Moving 2 to 5 marks positions 2 through 5.
        for (int k = System.Math.Min(index, dest); k <= System.Math.Max(index, dest); k++)
        {
            _lstGameMap[k].isChanged = true;
        }
        UpdateMapList();

        if (dest >= 0)
        {
            SelectGameMap(_dragPanelForStage.GetItem(dest) as DorroRa.Tool.GameMapListItem, dest);
            // Scrolls in proportion to the target's place in the list. Target 5 of 11 entries
            // gives 5/10 = 0.5, and target 0 maps straight to 0.
            UpdateScrollView(dest == 0 ? 0f : (float)dest / (float)(_lstGameMap.Count - 1));
        }

        return true;
    }

    /// <summary>
    /// Returns the local date as six digits: two-digit year, month and day. Write turns it into the
    /// integer version, so every map saved on the same day gets the same version.
    /// </summary>
    public string GetVersion()
    {
        var date = System.DateTime.Now;
        var version = date.ToString("yyMMdd");
        

        return version;
    }

    /// <summary>
    /// Unloads the current map: clears missions, resets options and scheduled jobs, refreshes
    /// labels, and clears both the selected index and the highlighted row. Callers run it before
    /// changing the list's structure or reloading.
    /// </summary>
    public void InitGameMap()
    {
        Scoreboard.instance.RemoveMission();
        
        Initialize();

        RefreshAll();
        _titleLabel.text = "Map is not selected.";

		_curMapIndex = -1;
        selectedItem = null;
        _selectMapIndex.text = "Index : " + _curMapIndex.ToString();
        _selectMapTurn.text = "Turn  :0";
        selectMissionTypes.Clear();

        SetScore(0);
    }
    /// <summary>
    /// The bonus is shown only when positive. A score of 1200 with a bonus of 300 reads "score :
    /// 1200+300".
    /// </summary>
    private void SetScore(int score, int bonus = 0)
    {
        if (_selectMapScore != null)
            _selectMapScore.text = (bonus <= 0) ? string.Format("score : {0}", score) : string.Format("score : {0}+{1}", score, bonus);
    }
    /// <summary>
    /// Notification handler registered by PlayGame for OnBlockScored. The second argument is a
    /// simulation flag, and scores from simulated play are ignored. Calls with fewer than two
    /// arguments do nothing.
    /// </summary>
    private void SetScore(Momo.NotiCenter.eNotification notiType, object[] arguments)
    {
        if (arguments.Length < 2) return;

        var isSimulation = (bool)arguments[1];
        if(isSimulation == false)
            SetScore(Scoreboard.instance.Score, Scoreboard.instance.Bonus);
    }

    /// <summary>
    /// Appends an entry named "NewStage", initializes the panel on first use, loads the new entry
    /// onto the stage, grows the panel by one row and scrolls to the end.
    /// </summary>
    private void AddGameMap()
    {
        InitGameMap();
        var newmap = new DorroRa.Tool.GameMapInfo();
        int count = _lstGameMap.Count;
        newmap.mapIndex = count;
        newmap.nickName = "NewStage";
        _lstGameMap.Add(newmap);

        count = _lstGameMap.Count;
        _villageLabel.text = "Total Map : " + count.ToString();

        if (!_dragPanelForStage.isInitialized)
        {
            InitMapList();
        }

        // The index-only overload loads the map without changing which row is highlighted.
        SelectGameMap(count-1);
        UpdateMapList(count);

        Logger.Log("MapToolInfo : map_" + count + " is added");

        UpdateScrollView(1f);
    }

    /// <summary>
    /// Moves the highlight from the previous row to this row and loads the map. The highlight moves
    /// even when the load step returns early because the stage is not started or the map is already
    /// current.
    /// </summary>
    public void SelectGameMap(DorroRa.Tool.GameMapListItem item, int mapindex)
    {
        if (selectedItem != null)
        {
            selectedItem.OnSelectedItem(false);
        }

        SelectGameMap(mapindex);

        selectedItem = item;
        if (selectedItem != null)
        {
            selectedItem.OnSelectedItem(true);
        }
    }

    /// <summary>
    /// Loads a map onto the stage. It does nothing until the stage has started, or when the map is
    /// already current. Otherwise it clears missions and options, loads the data, gathers the map's
    /// mission types, refreshes labels and returns the UI to edit state.
    /// </summary>
    private void SelectGameMap(int mapindex)
    {
        if (!_controls._stage.started) return;
        if (mapindex == _curMapIndex)
        {
            Logger.Log("MapToolInfo : This map is already selected.");
            return;
        }

        Scoreboard.instance.RemoveMission();

        selectMissionTypes.Clear();
		
        Initialize();
        LoadMapData(mapindex);

        foreach (var info in Scoreboard.instance.MissionInfoList)
        {
            selectMissionTypes.Add(info.MissionType);
        }

        RefreshAll();

        // The level counter shows the 1-based level for Normal, Bonus and any mode whose value is
        // not above Normal; any other mode hides it.
        if ((_controls._stage.Mode <= GameMode.Normal) || _controls._stage.Mode == GameMode.Normal ||  _controls._stage.Mode == GameMode.Bonus)
        {
            _controls.InGameUI.SetLevelCount(mapindex + 1);
        }
        else
        {
            _controls.InGameUI.Texts.Level.gameObject.SetActive(false);
        }


        playToggle = false;
    }


    /// <summary>
    /// Swaps names and map data with the entry above, keeping the entry objects and their mapIndex
    /// in place. Names go through ChangeNickName, which marks an entry changed only when its name
    /// differs.
    /// </summary>
    public void ChangeWithUpperItem(int mapindex)
    {
        if (mapindex > 0)
        {
            InitGameMap();
            Logger.Log("MapToolInfo : Index of map_" + (mapindex + 1) + " is changed from " + (mapindex + 1) +
                               " to " + mapindex);
            // The upper entry's name and data are held before the first assignment overwrites
            // them.
            var localName = _lstGameMap[mapindex - 1].nickName;
            ChangeNickName(mapindex - 1, _lstGameMap[mapindex].nickName);
            ChangeNickName(mapindex, localName);
            
            
            var localData = _lstGameMap[mapindex - 1].GetMapData();
            _lstGameMap[mapindex - 1].SetMapData(_lstGameMap[mapindex].GetMapData());
            _lstGameMap[mapindex].SetMapData(localData);

            UpdateMapList();
        }
    }

    /// <summary>
    /// Returns null when no map is selected or the index is past the end.
    /// </summary>
    public Dictionary<string, object> GetCurrentMapData()
    {
        if (_curMapIndex >= 0 && _curMapIndex < _lstGameMap.Count)
            return _lstGameMap[_curMapIndex].GetMapData();
        return null;
    }
    
    /// <summary>
    /// Mirror of ChangeWithUpperItem: swaps names and map data with the next entry, if one exists.
    /// </summary>
    public void ChangeWithLowerItem(int mapindex)
    {
        if (mapindex < _lstGameMap.Count - 1)
        {
            InitGameMap();
            Logger.Log("MapToolInfo : Index of map_" + (mapindex + 1) + " is changed from " + (mapindex + 1) +
                               " to " + (mapindex + 2));
            var localName = _lstGameMap[mapindex + 1].nickName;
            ChangeNickName(mapindex + 1, _lstGameMap[mapindex].nickName);
            ChangeNickName(mapindex, localName);
            
            var localData = _lstGameMap[mapindex].GetMapData();
            _lstGameMap[mapindex].SetMapData(_lstGameMap[mapindex + 1].GetMapData());
            _lstGameMap[mapindex + 1].SetMapData(localData);

            UpdateMapList();
        }
    }

    /// <summary>
    /// Restarts the current map without changing the selection. Scheduled jobs and notification
    /// receivers are cleared first. The stage re-links its notifications after that clear, so those
    /// bindings are kept. A map must be selected, since the reload indexes the list with
    /// _curMapIndex.
    /// </summary>
    public void LoadCurrentSelectedMapData()
    {
        DelegationWorker.Reset(); // delay call 움직이지 않도록 하기 위해서
        NotiCenter.Instance.Reset();

		_controls._stage.LinkBindToNotiCenter();
        _controls.InGameUI.InitByMapTool();
        SetScore(0);


		LoadMapData(_curMapIndex);        
	}

    /// <summary>
    /// Sets the current index, then passes the entry's data to the StageControl. The completion
    /// callback reapplies the tutorial board restriction when in Tutorial mode. The labels show the
    /// level as 1-based and show the stage's starting turn count.
    /// </summary>
    public void LoadMapData(int mapindex)
    {
        _curMapIndex = mapindex;
        _controls.LoadMapData(_lstGameMap[_curMapIndex].GetMapData(), (dict) =>
        {
            if (modeToggle == GameMode.Tutorial)
            {
                SettingForTutorial();
            }
        });

        _titleLabel.text = _lstGameMap[_curMapIndex].nickName;
        _selectMapIndex.text = "Index : " + (_curMapIndex + 1);
        _selectMapTurn.text = "Turn : " + _controls._stage.Data.turnInitializer.ToString();

        UpdateUI();
    }

    private void OnBackButtonClicked()
    {
        _village.SetActive(true);
    }

    /// <summary>
    /// Builds a separate list for any mode by reading mapdata files 1, 2, 3 and so on, stopping at
    /// the first missing file or the first file without a "stage" key. It does not touch
    /// _lstGameMap; the CSV export uses it for every mode.
    /// </summary>
    private List<DorroRa.Tool.GameMapInfo> ReadMapInfo(GameMode mode)
    {
        var lstGameMap = new List<DorroRa.Tool.GameMapInfo>();

        var index = 0;
    
        while (true)
        {
            Dictionary<string, object> jsondata = null;
            string filename = GetFileName(mode, index, "InGameMapData");
            if (!File.Exists(filename))
            {
                Logger.Log("MapToolInfo : Cant find " + filename);
                break;
            }

            var txt2 = File.ReadAllText(filename);
            if (txt2 == null)
            {
                Logger.Log("MapToolInfo : Cant read " + filename);
                break;
            }

            jsondata = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(txt2);


            object val;
            DorroRa.Tool.GameMapInfo mapinfo = new DorroRa.Tool.GameMapInfo();
            if (jsondata.TryGetValue("stage", out val))
            {
                var stagedata = (Dictionary<string, object>)val;

                mapinfo.SetMapData(stagedata);
                lstGameMap.Add(mapinfo);
            }
            else break;

            if (jsondata.TryGetValue("index", out val))
            {
                // The parser returns integers boxed as long, so the value is unboxed as long
                // before narrowing to int; the version is stored as a string and converted.
                mapinfo.mapIndex = (int)((long)val);
            }
            if (jsondata.TryGetValue("version", out val))
            {
                var version = System.Convert.ToInt32((string)val);
                mapinfo.version = version;
            }
            if (jsondata.TryGetValue("nick", out val))
            {
                mapinfo.nickName = (string)val;
            }

            index++;
        }

        return lstGameMap;

    }

    /// <summary>
    /// Reads one file of the current mode into _lstGameMap and returns false to end Read's loop.
    /// The entry is marked unchanged only when the file's version equals the version from the
    /// binary file. Otherwise isChanged keeps GameMapInfo's initial value.
    /// </summary>
    private bool ReadMapInfo(int index, int version)
    {
        Dictionary<string, object> jsondata = null;
        string filename = GetFileName(_modeToggle, index, "InGameMapData");
        if (!File.Exists(filename))
        {
            Logger.Log("MapToolInfo : Cant find " + filename);
            return false;
        }

        var txt2 = File.ReadAllText(filename);
        if (txt2 == null)
        {
            Logger.Log("MapToolInfo : Cant read " + filename);
            return false;
        }

        jsondata = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(txt2);


        object val;
        DorroRa.Tool.GameMapInfo mapinfo = new DorroRa.Tool.GameMapInfo();
        if (jsondata.TryGetValue("stage", out val))
        {
            var stagedata = (Dictionary<string, object>)val;

            mapinfo.SetMapData(stagedata);
            _lstGameMap.Add(mapinfo);
        }
        else return false;

        if (jsondata.TryGetValue("index", out val))
        {
            mapinfo.mapIndex = (int)((long)val);
        }
        if (jsondata.TryGetValue("version", out val))
        {
            var versiontemp = System.Convert.ToInt32((string)val);
            mapinfo.version = versiontemp;
            if (version == versiontemp)
            {
                mapinfo.isChanged = false;
            }
        }
        if (jsondata.TryGetValue("nick", out val))
        {
            mapinfo.nickName = (string)val;
        }

        return true;
    }


    /// <summary>
    /// Files are numbered from 1. Index 0 in Bonus with folder "InGameMapData" gives
    /// "InGameMapData/mapdata_bonus_1.txt". A mode outside the four cases gives only the folder
    /// followed by a slash.
    /// </summary>
    private string GetFileName(GameMode mode, int index, string folder)
    {
        string filename = string.Empty;
        switch (mode)
        {
            case GameMode.Normal:
                filename = "mapdata_" + (index + 1) + ".txt";
                break;
            case GameMode.Bonus:
                filename = "mapdata_bonus_" + (index + 1) + ".txt";
                break;
            case GameMode.Event:
                filename = "mapdata_event_" + (index + 1) + ".txt";
                break;
            case GameMode.Tutorial:
                filename = "mapdata_tutorial_" + (index + 1) + ".txt";
                break;
            default:
                break;
        }
        if (!folder.IsNullOrEmpty())
            filename = string.Format("{0}/{1}", folder, filename);
        return filename;
    }

    /// <summary>
    /// Binary version file for each mode; any other mode gives an empty string.
    /// </summary>
    private string GetByteFileName(GameMode mode)
    {
        string filename = string.Empty;
        switch (mode)
        {
            case GameMode.Normal:
                filename = "InGameMapData/MapInfo.bytes";
                break;
            case GameMode.Bonus:
                filename = "InGameMapData/BonusInfo.bytes";
                break;
            case GameMode.Event:
                filename = "InGameMapData/EventInfo.bytes";
                break;
            case GameMode.Tutorial:
                filename = "InGameMapData/TutorialInfo.bytes";
                break;
        }
        return filename;
    }

    private bool ExistsSavedFiles(string filename)
    {
        var file = new FileInfo(filename);
        return file.Exists;
    }

    /// <summary>
    /// Reloads the current mode from disk. The binary file holds an int32 count followed by one
    /// int32 version per map. The loop loads text files while they exist and pairs each with its
    /// version; files past the count are compared with -1, so they load but never match. If the
    /// binary file is missing, an empty list is shown and isLoadedMapData stays false.
    /// </summary>
    public void Read()
    {
        isLoadedMapData = false;

        InitGameMap();
        RemoveGameMapInfo();

        BinaryReader reader;
        Stream stream = null;
        var filename = GetByteFileName(_modeToggle);
        if (!ExistsSavedFiles(filename))
        {
            Logger.Log("MapToolInfo : Cant find MapInfo.bytes");
            InitMapList();
            return;
        }
        try
        {
            var data = File.ReadAllBytes(filename);
            stream = new MemoryStream(data);
            reader = new BinaryReader(stream);
        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot open file.");
            return;
        }

        try
        {
            int count = reader.ReadInt32();
            int i = 0;
            int version = reader.ReadInt32();
            // With a count of 3, versions v0, v1 and v2 are read for files 1 to 3, and a fourth
            // file, if present, is checked against -1.
            while (ReadMapInfo(i, version))
            {
                i++;
                if (i < count)
                {
                    version = reader.ReadInt32();
                }
                else
                {
                    version = -1;
                }
            }

        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot read from file.");
            return;
        }

        reader.Close();

        _villageLabel.text = "Total Map : " + _lstGameMap.Count.ToString();

        InitMapList();
        // Selects the first map so the stage shows something after loading.
        if (_lstGameMap.Count > 0)
        {
            SelectGameMap(_dragPanelForStage.GetItem(0) as DorroRa.Tool.GameMapListItem, 0);
        }

        isLoadedMapData = true;
    }

    /// <summary>
    /// Writes the layout Read expects: the entry count, then each entry's version in list order.
    /// FileMode.Create truncates any existing file.
    /// </summary>
    public void WriteMapInfo()
    {
        BinaryWriter writer;
        var filename = GetByteFileName(_modeToggle);

        try
        {
            writer = new BinaryWriter(new FileStream(filename, FileMode.Create));
        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot create file.");
            return;
        }

        try
        {
            writer.Write(_lstGameMap.Count);
            for (var i = 0; i < _lstGameMap.Count; i++)
            {
                writer.Write(_lstGameMap[i].version);
            }
        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot write to file.");
            return;
        }

        writer.Close();
    }
    /// <summary>
    /// Save flow. It creates the data folder if needed and refuses when this mode's files exist but
    /// were never loaded. It then exports the CSV summary and stops if no map is loaded or play is
    /// on. Otherwise it captures the stage into the current entry, rewrites only changed entries,
    /// deletes files past the list end, and writes the version and unified files.
    /// </summary>
    private void Write()
    {
        //Directory없을때 새로 생성함.
        if (!System.IO.Directory.Exists("InGameMapData"))
        {
            System.IO.Directory.CreateDirectory("InGameMapData");
        }
        //Directory있을때 존재하는 파일 있는지 검사함.
        else if (!isLoadedMapData && ExistsSavedFiles(GetByteFileName(_modeToggle)))
        {
            SetSystemLabel("[FF0000]Save is failed.\n 다른 저장데이터가 존재합니다.");
            return;
        }

        


        // The CSV is built from files on disk before the current map is captured, so it reflects
        // the last save, not unsaved edits.
        WriteUnifiedMapInfoCSV();

        if (!_controls._stage.started || _curMapIndex == -1 || playToggle)
        {
            SetSystemLabel("[FF0000]Save is failed.");
            Logger.Log("MapToolInfo : Save is failed.");
            return;
        }

        SaveGameMapInfo(_curMapIndex);
        string version = GetVersion();
        try
        {
            string filename = string.Empty;
            for (int i = 0; i < _lstGameMap.Count; i++)
            {
                var stageinfo = _lstGameMap[i];
                if (!stageinfo.isChanged)
                {
                    continue;
                }
                stageinfo.isChanged = false;

                var jsondata = new Dictionary<string, object>();
                var stagedata = stageinfo.GetMapData();
                // Only rewritten entries get today's version. Unchanged entries keep the version
                // read earlier, and WriteMapInfo records each entry's own version, so the next
                // Read matches each file with its version.
                stageinfo.version = System.Convert.ToInt32(version);
                jsondata["index"] = stageinfo.mapIndex;
                jsondata["nick"] = stageinfo.nickName;
                jsondata["version"] = version;
                jsondata["stage"] = stagedata;

                var txt = Json.Serialize(jsondata);

                filename = GetFileName(_modeToggle, i, "InGameMapData");
                StreamWriter sw = System.IO.File.CreateText(filename);
                sw.Write(txt);

                sw.Close();
            }

            //삭제된 파일 찾아서 지움.
            int i2 = _lstGameMap.Count;
            // Deletes files numbered past the list end until the first gap. Shrinking from 7 to 5
            // entries deletes mapdata_6 and mapdata_7 with their Unity .meta files; File.Delete
            // does not throw when a file is missing.
            while (true)
            {
                filename = GetFileName(_modeToggle, i2, "InGameMapData");
                var file = new FileInfo(filename);
                if (file.Exists)
                {
                    System.IO.File.Delete(filename);
                    System.IO.File.Delete(filename + ".meta");
                    i2++;
                }
                else break;
            }
        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot write to file.");
            return;
        }
        WriteMapInfo();
        WriteUnifiedMapInfo();


        SetSystemLabel("[00FF00]Save is completed");
		Logger.Log("MapToolInfo : Save is completed.");
    }

    /// <summary>
    /// Writes gameinfo.csv: one row per level and four cells per mode (turn plus three scores) for
    /// enum values 1 to 4. Each mode is read from disk with ReadMapInfo and appended column-wise to
    /// the rows built so far.
    /// </summary>
    private void WriteUnifiedMapInfoCSV()
    {
        var titleList = new List<string>();
        var path = "InGameMapData/gameinfo.csv";
        titleList.Add("Index");
        for (int i = 1; i < 5; i++)
        {
            var modeName = System.Enum.GetName(typeof(GameMode), i);
            // Adds the mode name and three empty cells, so the header row stays aligned with each
            // mode's four data cells.
            titleList[0] += "," + modeName + ",," + ",";
            var data = ReadMapInfo((GameMode)i);
            // Covers the longest list seen so far. A mode with fewer levels pads its missing rows
            // with three commas (four empty cells).
            var rowCount = Mathf.Max(data.Count, titleList.Count - 1);
            for (int j = 0; j < rowCount; j++)
            {
                var valueText = string.Empty;
                if (data.Count > j)
                {
                    var stage = data[j];
                    var dic = stage.GetMapData();
                    if (dic != null)
                    {
                        object val;
                        if (dic.TryGetValue("clearCondition", out val))
                        {
                            var cond = (Dictionary<string, object>)val;
                            var values = (List<object>)cond["scores"];
                            // The three score cells come from clearCondition's "scores" list in
                            // stored order. A map without clearCondition gets 5000 for each score,
                            // and a map with no data at all gets 50 turns as well.
                            valueText = dic["turn"].ToString() + "," + values[0] + "," + values[1] + "," + values[2];
                            Logger.Log("Write UnifiedMapInfo : " + values[0] + "," + values[1] + "," + values[2]);
                        }
                        else
                        {
                            valueText = dic["turn"].ToString() + "," + 5000 + "," + 5000 + "," + 5000;
                        }
                    }
                    else
                    {
                        valueText = 50 + "," + 5000 + "," + 5000 + "," + 5000;
                    }
                }
                else
                {
                    valueText = ",,,";
                }


                if (titleList.Count > j + 1)
                {
                    titleList[j + 1] += "," + valueText;
                }
                else
                {
                    // A row first reached by a later mode is padded with four empty cells per
                    // earlier mode. For mode 3, that is the row number, eight commas, then this
                    // mode's cells.
                    titleList.Add((j + 1) + new string(',', 4 * (i - 1)) + "," + valueText);
                }
            }
        }

        StringBuilder sb = new StringBuilder();
        for (var i = 0; i < titleList.Count; i++)
        {
            sb.AppendLine(titleList[i]);
        }
        Logger.Log(sb);
        File.WriteAllText(path, sb.ToString());
    }

    /// <summary>
    /// Reads only "InGameMapData/UnifiedMapInfo.txt" and only its "start" value, which is handed to
    /// the UI controller as the event offset.
    /// </summary>
    private void ReadUnifiedMapInfo()
    {
        var filename = "InGameMapData/UnifiedMapInfo.txt";
        if (!System.IO.File.Exists(filename))
        {
            Logger.Log("MapToolInfo : Cant find " + filename);
            return;
        }

        var txt = System.IO.File.ReadAllText(filename);
        if (txt == null)
        {
            Logger.Log("MapToolInfo : Cant read " + filename);
            return;
        }

        var data = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(txt);

        object val;
        if (data.TryGetValue("start", out val))
        {
            if (uiController != null)
            {
                uiController.SetEventOffset((int)((long)val));
            }
        }
    }

    /// <summary>
    /// Writes the current mode's summary file: version, mode, a "start" value (1 for most modes,
    /// the controller's event offset for Event, omitted for Bonus), and per level the level number,
    /// turn count and maxCategory. Entries with no map data get 50 turns and 6 categories.
    /// </summary>
    private void WriteUnifiedMapInfo()
    {
        var version = GetVersion();
        try
        {
            {
                var filename = string.Empty;


                var data = new Dictionary<string, object>();
                data["version"] = version;
                data["mode"] = this.modeToggle;
                switch (_modeToggle)
                {
                    case GameMode.Normal:
                        data["start"] = 1;
                        break;
                    case GameMode.Bonus:
                        break;
                    case GameMode.Event:
                        data["start"] = (uiController != null) ? uiController.GetEventOffset() : 0;
                        break;
                    default:
                        data["start"] = 1;
                        break;
                }
                var lvsData = new List<object>();
                for (var i = 0; i < _lstGameMap.Count; i++)
                {
                    var stageinfo = _lstGameMap[i];

                    var stageData = new Dictionary<string, object>();
                    var mapData = stageinfo.GetMapData();

                    if (mapData != null)
                    {
                        stageData["level"] = stageinfo.mapIndex + 1;
                        stageData["turn"] = mapData["turn"];
                        stageData["maxCategory"] = mapData["maxCategory"];
                    }
                    else
                    {
                        stageData["level"] = i + 1;
                        stageData["turn"] = 50;
                        stageData["maxCategory"] = 6;
                    }





                    lvsData.Add(stageData);
                }
                data["levels"] = lvsData;

                var filenamestr = "";
                switch (_modeToggle)
                {
                    case GameMode.Normal:
                        filenamestr = "UnifiedMapInfo.txt";
                        break;
                    case GameMode.Bonus:
                        filenamestr = "UnifiedBonusMapInfo.txt";
                        break;
                    case GameMode.Event:
                        filenamestr = "UnifiedEventMapInfo.txt";
                        break;
                    case GameMode.Tutorial:
                        filenamestr = "UnifiedTutorialMapInfo.txt";
                        break;
                    default:
                        break;
                }

                filename = "InGameMapData/" + filenamestr;

                var txt = Json.Serialize(data);
                StreamWriter sw = System.IO.File.CreateText(filename);
                sw.Write(txt);
                sw.Close();
            }
        }
        catch (IOException e)
        {
            Logger.Log(e.Message + "\n Cannot write to file.");
            return;
        }

        Logger.Log("MapToolInfo : WriteTurnInfo is completed.");
    }

    /// <summary>
    /// Rebuilds the background list from the prefab files in the background folder, naming each
    /// item by the text before the first dot. "Forest.prefab" becomes "Forest".
    /// </summary>
    private void ShowViewtoSelectBackground()
    {
        foreach (var item in _lstBackground)
        {
            GameObject.Destroy(item.gameObject);
        }
        _lstBackground.Clear();
        var directory = new DirectoryInfo(ConstantValues.Path.BackGroundFolderPath);
        var files = directory.GetFiles("*.prefab");
        foreach (var file in files)
        {
            var obj = NGUITools.AddChild(_dragPanelForBackground.gameObject, _backgroundItem);

            obj.name = "BackgroundListItem";
            var item = obj.GetComponent<BackgroundListItem>();
            item.fileName = file.Name.Remove(file.Name.IndexOf("."));

            _lstBackground.Add(item);
        }
        _dragPanelForBackground.repositionNow = true;
    }

    /// <summary>
    /// Copies the stage's current state into the entry at index: pending UI edits are committed,
    /// the stage data is written out, and in Tutorial mode the simulation text is added. An index
    /// of -1 only logs.
    /// </summary>
    private void SaveGameMapInfo(int index)
    {
        Logger.Log("MapToolInfo : Start Saving");


        if (index != -1)
        {
            SubmitAll();
            var data = _controls.Write(false);
            if (_lstGameMap.Count > index)
            {
                if (modeToggle == GameMode.Tutorial && onGetFuncSimulationJsonData != null)
                {
                    var text = onGetFuncSimulationJsonData();
                    Logger.Log("simulation:" + text);
                    if (!text.IsNullOrEmpty())
                    {
                        data["simulation"] = text;
                    }
                }

                _lstGameMap[index].SetMapData(data);
            }

            Logger.Log("MapToolInfo : map_" + index + " is saved");
        }
        else
        {
            Logger.Log("MapToolInfo : map index is wrong");
        }

        Logger.Log("MapToolInfo : End Saving");
    }

    /// <summary>
    /// Releases each entry's map data, then empties the list and clears the selection.
    /// </summary>
    private void RemoveGameMapInfo()
    {
        foreach (var item in _lstGameMap)
        {
            item.RemoveMapData();
        }

        _lstGameMap.Clear();

        _curMapIndex = -1;
        selectedItem = null;
    }

    #region UI Functions

    /// <summary>
    /// Starts or stops play on the current map. It needs a started stage and a selected map, and
    /// stopping is refused while a stage event is running. Both paths cancel pending item use,
    /// clear jobs and receivers, re-link the stage and reset time scale and score. The play state
    /// label is set last.
    /// </summary>
    public void PlayGame(bool value)
    {
        if (!_controls._stage.started) return;

        if (_curMapIndex == -1) return;
        if (playToggle && _controls._stage.HasEvent()) return;

        if (_controls._stage.isUsingItem)
        {
            _controls._stage.CancelledUsingItem();
        }


        _controls._stage.isSimulation = false;

        DelegationWorker.Reset();
        NotiCenter.Instance.Reset();
        _controls._stage.LinkBindToNotiCenter();
        _controls.InGameUI.InitByMapTool();

        _controls._stage.TimeScaleRate = 1f;

        SetScore(0);

        if (value)
        {
            // Registered after the receiver reset above so the score handler survives it.
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockScored, SetScore);

            AudioController.PlayMusic(AudioNames.BGM.InGame);
            Jewel.readyCount = 0;
            SubmitAll();
            _controls.StartGameUI_Maptool();

            _controls._stage.SetupMapToolTransportSkill(true);
        }
        else
        {
            AudioController.StopAll();
            // SelectGameMap skips the map that is already current, so the index is cleared first
            // to force a full reload that restores the map's edit state.
            var tmpIndex = _curMapIndex;
            _curMapIndex = -1;
            SelectGameMap(tmpIndex);
            _controls._stage.SetupMapToolTransportSkill(false);
        }

        playToggle = value;
    }

    void OnPlayButtonClicked(GameObject go)
    {
        PlayGame(!playToggle);
    }

    /// <summary>
    /// Cycles Normal, Bonus, Event and back to Normal. Tutorial is left as is, and an unknown mode
    /// goes to Normal. Ignored while the stage is busy or play is on. Each change reloads the list
    /// through the modeToggle setter.
    /// </summary>
    void OnToggleButtonClicked(GameObject go)
    {
        if (_controls._stage.isBusy) return;
        if (playToggle) return;
        switch (_modeToggle)
        {
            case GameMode.Normal:
                modeToggle = GameMode.Bonus;
                break;
            case GameMode.Bonus:
                modeToggle = GameMode.Event;
                break;
            case GameMode.Event:
                modeToggle = GameMode.Normal;
                break;
            case GameMode.Tutorial:
                break;
            default:
                modeToggle = GameMode.Normal;
                break;
        }
    }

    /// <summary>
    /// Shows the stage's background name, refreshes the option widgets and cancels any pending item
    /// use. It runs after a map is loaded or the selection is reset.
    /// </summary>
    private void RefreshAll()
    {
        _backgroundLabel.text = _controls.BgImageName;

        if (uiController != null) uiController.RefreshOptions();

        if (_controls._stage.isUsingItem)
        {
            _controls._stage.CancelledUsingItem();
        }
    }

    /// <summary>
    /// Clears scheduled jobs and resets the option widgets before loading or unloading a map; the
    /// label shows the folder path until RefreshAll replaces it.
    /// </summary>
    private void Initialize()
    {
        DelegationWorker.Reset();

        _backgroundLabel.text = ConstantValues.Path.BackGroundFolderPath;

        if (uiController != null) uiController.InitOptions();
    }
    /// <summary>
    /// Builds the tooltip rows once from ./tooltipdata.txt; later calls return at once until
    /// RemoveToolTip empties the list. Each entry supplies "image", "desc" and "key" strings.
    /// </summary>
    private void ReadToolTipInfo()
    {
        if (_lstToolTip.Count > 0) return;

        var txt = System.IO.File.ReadAllText("./tooltipdata.txt");
        var data = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(txt);

        Logger.Log("dict Count = " + data.Count);
        object val;
        if (data.TryGetValue("tooltip", out val))
        {
            var tooltips = (List<object>)val;
            for (int i = 0; i < tooltips.Count; i++)
            {
                var stagedata = (Dictionary<string, object>)tooltips[i];
                string img = (string)stagedata["image"];
                string txt_desc = (string)stagedata["desc"];
                string txm_key = (string)stagedata["key"];

                #region ADD / Remove
                var obj = NGUITools.AddChild(_dragPanelForTooltip.gameObject, _toolTipItem);
                obj.name = "ToolTipListItem";
                var item = obj.GetComponent<ToolTipListItem>();
                
                item.SetToolTip(img, txt_desc, txm_key);

                _lstToolTip.Add(item);
                #endregion
            }
            _dragPanelForTooltip.repositionNow = true;
        }
    }
    private void RemoveToolTip()
    {
        if (_lstToolTip == null) return;
        foreach (var item in _lstToolTip)
        {
            GameObject.Destroy(item.gameObject);
        }
        _lstToolTip.Clear();
    }
    void OnSelectBackgroundButtonClicked()
    {
        _viewSelectBackground.SetActive(true);
        _viewSetGameProperties.SetActive(false);

        ShowViewtoSelectBackground();
    }

    /// <summary>
    /// Stores the background as a prefab path, so "Forest" becomes "Prefab/Background/Forest".
    /// </summary>
    public void SelectBackground(string back)
    {
        Logger.Log("MapToolInfo : SelectBackground = " + back);

        _viewSelectBackground.SetActive(false);
        _viewSetGameProperties.SetActive(true);

        _controls.BgImageName = "Prefab/Background/" + back;
        _backgroundLabel.text = _controls.BgImageName;
    }

    /// <summary>
    /// Returns the part of the active toggle's object name after the first "For". In a name of the
    /// form "&lt;prefix&gt;For2", that is "2". Callers treat an empty result as no selection.
    /// </summary>
    private string GetSeletedToggleName(int group)
    {
        var toggle = UIToggle.GetActiveToggle(group);
        if (toggle == null)
        {
            Logger.Log("MapToolInfo : Selected toggle is none.");
            return string.Empty;
        }

        string name = toggle.gameObject.name;
        var index = name.IndexOf("For") + 3;
        name = name.Substring(index);

        return name;
    }

    /// <summary>
    /// Reads the group-4 toggle suffix as a game speed, such as "0.5" for half speed.
    /// float.TryParse uses the current culture and leaves 0 on failure, so an unparsable name and
    /// "0" are both rejected.
    /// </summary>
    public void OnChangeGameSpeed()
    {
        var name = GetSeletedToggleName(4);
        if (name == string.Empty)
        {
            Logger.Log("MapToolInfo : name is none");
            return;
        }

        float value = 0.0f;
        float.TryParse(name, out value);
        if (value == 0.0f)
        {
            Logger.LogError("Selected toggle name is wrong.");
            return;
        }

        _controls._stage.TimeScale = value;
    }



    /// <summary>
    /// Reloads missions from the current map's clearCondition, either for one mission type or for
    /// all of them. A map without one resets the scoreboard. A map must be selected.
    /// </summary>
    public void RestoreMission(MissionType? missionType = null)
    {
        var localMap = _lstGameMap[_curMapIndex].GetMapData();
        if (localMap == null)
        {
            return;
        }
        object val1;
        if (localMap.TryGetValue("clearCondition", out val1))
        {
            if (missionType != null)
            {
                Scoreboard.instance.ReadMission(missionType.Value, (Dictionary<string, object>)val1);
            }
            else
            {
                Scoreboard.instance.ReadMission((Dictionary<string, object>)val1);
            }
        }
        else
        {
            Scoreboard.instance.Initialize();
        }
    }


    /// <summary>
    /// After the user confirms in the dialog, loads the current mode's CSV and applies its three
    /// scores and move count to each level it lists.
    /// </summary>
    public void ReadMoveCountFromCSV()
    {
        SetSystemLabel(string.Empty);
        try
        {
            _maptoolDialog.SetMessage("엑셀파일을 적용하시겠습니까?", () =>
            {
                parser.ClearParseData();

                string fileName = string.Empty;

                if (_modeToggle == GameMode.Normal)
                {
                    fileName = "normal_map.csv";
                }
                else if (_modeToggle == GameMode.Bonus)
                {
                    fileName = "bonus_map.csv";
                }
                else if (_modeToggle == GameMode.Event)
                {
                    fileName = "event_map.csv";
                }
				else if(_modeToggle == GameMode.Tutorial)
				{
					fileName = "tutorial_map.csv";
				}


				var parser_bool = parser.LoadFile(fileName);
                if (!parser_bool)
                {
                    SetSystemLabel("[00FF00]엑셀파일 로드 실패");
                    return;
                }

                var datas = parser.GetStageDataList();
                foreach (var key in datas.Keys)
                {
                    // CSV keys are 1-based level numbers: key 3 updates entry 2, and keys past the
                    // list length are skipped.
                    if (_lstGameMap.Count >= key)
                    {
                        var localdata = _lstGameMap[key-1].GetMapData();
                        // Turn counts are stored boxed as long; the new value is written back as
                        // long too, keeping the same type for later reads.
                        var localTurn = (int)((long)localdata["turn"]);

                        object val1;
                        if (localdata.TryGetValue("clearCondition", out val1))
                        {
                            var missiondata = (Dictionary<string, object>)val1;

                            var items = (List<object>)missiondata["scores"];
                            
                            Logger.Log("index = " + key);
                            Logger.Log("Changed!!!!!! current = " + items[0] + " change value = " + datas[key].GoldScore);
                            Logger.Log("Changed!!!!!! current = " + items[1] + " change value = " + datas[key].SilverScore);
                            Logger.Log("Changed!!!!!! current = " + items[2] + " change value = " + datas[key].BronzeScore);

                            // Scores are stored as gold, silver, bronze, the same order the CSV
                            // export reads back from positions 0, 1 and 2.
                            var list = new List<object>();
                            list.Add(datas[key].GoldScore);
                            list.Add(datas[key].SilverScore);
                            list.Add(datas[key].BronzeScore);
                            missiondata["scores"] = list;

                            localdata["clearCondition"] = missiondata;
                        }

                        if (localTurn != datas[key].MoveCount)
                        {


                            // If the edited level is the one loaded on the stage, the new turn
                            // count is also applied live.
                            if (key-1 == _curMapIndex)
                            {
                                Logger.Log("_curMapIndex = " + _curMapIndex);
                                _controls._stage.Data.turnInitializer = datas[key].MoveCount;
                                _controls._stage.turn = (_controls._stage.Data.turnInitializer);
                            }

                            Logger.Log("index = " + key);
                            Logger.Log("Changed!!!!!! current = " + localTurn+" change value = " + datas[key].MoveCount);
                            localdata["turn"] = (long)datas[key].MoveCount;

                            


                        }
                        _lstGameMap[key-1].SetMapData(localdata);

                    }
                }
                SetSystemLabel("[00FF00]엑셀파일 로드 성공");
            });
        }
        catch (System.Exception e)
        {
            Logger.LogWarning(e.Message);
            Logger.LogError(e.StackTrace);
            SetSystemLabel("[00FF00]엑셀파일 로드 실패");
        }
    }
    #endregion

    /// <summary>
    /// Starts the scene-load coroutine. When it succeeds, the callback stores the found
    /// StageControl, runs onComplete, then tells the UI controller loading is done.
    /// </summary>
    private void LoadGameScene(System.Action onComplete)
    {
        if (uiController != null)
        {
            uiController.LoadGameScene();
        }

        StartCoroutine(
            LoadGameSceneCoroutine(
                loadComplete =>
                {
                    instance._controls = loadComplete;

                    if (onComplete != null) onComplete();

                    if (uiController != null)
                    {
                        uiController.LoadCompleteGameScene();
                    }

                    Logger.Log("[MapInfoTool]completed add game scene");
                }
            )
        );
    }

    /// <summary>
    /// Loads the "Game" scene additively and fixes its tk2d camera to a forced editor width of 1900
    /// and position (0,0,1). It then waits frame by frame until the StageControl reports it is
    /// loaded. Any failure shows a message and ends without calling onComplete, so Init never runs.
    /// </summary>
    private IEnumerator LoadGameSceneCoroutine(System.Action<StageControl> onComplete)
    {
        var loadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        yield return loadingOperation;

        if (loadingOperation.isDone)
        {
            var gameSceneCamera = FindObjectOfType<tk2dCamera>();
            if (null == gameSceneCamera)
            {
                SetLabelBeforeStart("[MapInfoTool]cannot found <tk2dCamera> from GAME scene");

                Logger.LogError("[MapInfoTool]cannot found <tk2dCamera> from GAME scene");
                yield break;
            }

            gameSceneCamera.forceResolutionInEditor = true;
            var newResolution = gameSceneCamera.forceResolution;
            newResolution.x = 1900;
            gameSceneCamera.forceResolution = newResolution;

            var cameraPosition = gameSceneCamera.transform.position;
            // Assigning Vector2.zero converts to a Vector3 of (0,0,0); z is then set to 1.
            cameraPosition = Vector2.zero;
            cameraPosition.x = 0;
            cameraPosition.z = 1;

               gameSceneCamera.transform.position = cameraPosition;

            var stageControl = FindObjectOfType<StageControl>();
            if (null == stageControl)
            {
                SetLabelBeforeStart("[MapInfoTool]cannot found <StageControl> from GAME scene");

                Logger.LogError("[MapInfoTool]cannot found <StageControl> from GAME scene");
                yield break;
            }

            while (stageControl._isLoaded == false)
            {
                yield return null;
            }
            Logger.LogWarning("stageControl._isLoaded " + stageControl._isLoaded);

            if (onComplete != null) onComplete(stageControl);
        }
        else
        {
            SetLabelBeforeStart("[MapInfoTool]Failed loading GAME scene for map editing");

            Logger.LogError("[MapInfoTool]Failed loading GAME scene for map editing");
        }
    }

    /// <summary>
    /// Reads the group-5 toggle suffix and checks it parses as an integer skill ID, logging when
    /// there is no selection or parsing fails.
    /// </summary>
    public void OnChangeTransportSkillType()
    {
        Logger.Log("MapToolInfo : OnChangeTransportSkillType");
        var name = GetSeletedToggleName(5);
        if (name == string.Empty)
        {
            Logger.Log("MapToolInfo : name is none");
            return;
        }

        var enumValue = 0;

        if( int.TryParse( name , out enumValue ) == false )
        {
            Logger.Log("MapToolInfo : skill ID parse failed");
            return ;
        }
    }
    
    /// <summary>
    /// Convert.ToInt32 throws on non-numeric text. The parsed value is written back to the input,
    /// so "007" is stored and shown as 7.
    /// </summary>
    public void OnSubmitSkillTargetCount()
    {
        Logger.Log("MapToolInfo : OnSubmitSkillTargetCount");
        var value = inputTargetCount.value;

        if (value != string.Empty )
        {
            mountTransportData.LinkedSkill_TargetCount = System.Convert.ToInt32(value);

            inputTargetCount.value = mountTransportData.LinkedSkill_TargetCount.ToString();
        }

    }
    
    /// <summary>
    /// Same flow as the target count, for the skill gauge maximum.
    /// </summary>
    public void OnSubmitSkillActiveMaxGauge()
    {
        Logger.Log("MapToolInfo : OnSubmitSkillActiveMaxGauge");
        var value = inputSkillActiveMaxGauge.value;

        if (value != string.Empty )
        {
            mountTransportData.LinkedSkill_MaxGauge = System.Convert.ToInt32(value);

            inputSkillActiveMaxGauge.value = mountTransportData.LinkedSkill_MaxGauge.ToString();
        }


        
    }

    /// <summary>
    /// Sets the widgets to skill 0, target 0 and gauge 100, the same values
    /// MapToolTransportData.Init uses.
    /// </summary>
    void InitTransportSkillData()
    {
        SelectTransportSkillTypeToggle(0);
        inputTargetCount.value = "0";
        inputSkillActiveMaxGauge.value = "100";
    }

    /// <summary>
    /// Pushes the stored transport values back into the toggle and the two inputs.
    /// </summary>
    void RefreshTransportSkillData()
    {
        SelectTransportSkillTypeToggle(mountTransportData.LinkedSkill_ID);
        inputTargetCount.value = mountTransportData.LinkedSkill_TargetCount.ToString();
        inputSkillActiveMaxGauge.value = mountTransportData.LinkedSkill_MaxGauge.ToString();
    }

    /// <summary>
    /// Turns on the first group-5 toggle whose name suffix after "For" equals the skill ID as text;
    /// an ID of 3 matches a name ending in "For3".
    /// </summary>
    void SelectTransportSkillTypeToggle( int skill_ID )
    {
        var name = skill_ID.ToString();

        if (name == string.Empty)
        {
            Logger.LogError("Skill Type is wrong. : " + skill_ID);
            return;
        }
        
        foreach (var toggle in UIToggle.list)
        {
            if (toggle.group == 5)
            {
                string toggleName = toggle.gameObject.name;
                var index = toggleName.IndexOf("For") + 3;
                toggleName = toggleName.Substring(index);
                if (name == toggleName)
                {
                    toggle.value = true;
                    break;
                }
            }
        }
    }

    public MapToolTransportData GetTransportData()
    {
        return mountTransportData;
    }

    /// <summary>
    /// Forwards pre-start status messages, such as scene-load failures, to the UI controller.
    /// </summary>
    private void SetLabelBeforeStart(string text)
    {
        if(uiController != null) uiController.SetLabelBeforStart(text);
    }

    private void OnClick_Save(GameObject go)
    {
        Write();
    }

    private void OnClick_Load(GameObject go)
    {
        Read();
    }

    #region keyboard adder

    /// <summary>
    /// A new tutorial map gets the tutorial board restriction at once.
    /// </summary>
    private void OnClick_AddMap(GameObject go)
    {
        AddGameMap();

        if (modeToggle == GameMode.Tutorial)
        {
            SettingForTutorial();
        }

    }
    #endregion

    /// <summary>
    /// Limits the board to columns 2 to 6 and rows 1 to 5: x 2 with width 5, y 1 with height 5.
    /// </summary>
    public void SettingForTutorial()
    {
        SettingMapForTutorial(_controls._stage.baseholds, 2, 5, 1, 5);
    }

    /// <summary>
    /// Returns an empty string when there is no UI controller.
    /// </summary>
    public string GetBonusRate()
    {
        if(uiController != null)
        {
            return uiController.GetBonusRate();
        }
        return string.Empty;
    }

    public void UpdateUI()
    {
        Scoreboard.instance.UpdateUI();
    }

    #region ScreenShot

    public UnityEngine.Camera uiCamera;
    /// <summary>
    /// Top-right and bottom-left corners of the capture area in world space, projected through
    /// uiCamera to find the pixel rectangle.
    /// </summary>
    public Transform TR;
    public Transform BL;

    private DirectoryInfo screenShotDirectoryInfo;
    private string ScreenShotsPath = "ScreenShots";
    /// <summary>
    /// Refused while playing; a map must be selected. Creates the ScreenShots folder if needed,
    /// then captures on a coroutine.
    /// </summary>
    private void OnScreenShot(GameObject go)
    {
        if (playToggle == true) { return; }
        if (_curMapIndex == -1)
        {
            SetSystemLabel("[FF0000]capture screenshot failed");
            return;
        }

        if (Directory.Exists(ScreenShotsPath))
        {
            screenShotDirectoryInfo = new DirectoryInfo(ScreenShotsPath);
        }
        else
        {
            screenShotDirectoryInfo = Directory.CreateDirectory(ScreenShotsPath);
        }

        StartCoroutine(ScreenShot());
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies a finished frame. Corners projected to
    /// (100,50) and (900,650) give an 800 by 600 capture at (100,50). The file is named from the
    /// 0-based map index, the title label and a 12-hour timestamp.
    /// </summary>
    IEnumerator ScreenShot()
    {
        yield return new WaitForEndOfFrame();
        
        var screenTR = uiCamera.WorldToScreenPoint(TR.position);
        var screenBL = uiCamera.WorldToScreenPoint(BL.position);
        
        int w = (int)screenTR.x - (int)screenBL.x;
        int h = (int)screenTR.y - (int)screenBL.y;
        
        Texture2D snap = new Texture2D(w, h, TextureFormat.RGB24, false);
        snap.ReadPixels(new Rect((int)screenBL.x, (int)screenBL.y, w , h), 0, 0);
        snap.Apply();

        var pngBytes = snap.EncodeToPNG();
        var pngName = string.Format("[{0}]_{1}_{2}", _curMapIndex, _titleLabel.text, System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"));

        var savePath = string.Format("{0}/{1}.png", screenShotDirectoryInfo.FullName, pngName);
        Logger.Log(savePath);

        File.WriteAllBytes(savePath, pngBytes);

        SetSystemLabel("[00FF00]capture screenshot");
    }
#endregion

    /// <summary>
    /// For each column i and row j, cells inside the rectangle are set not fixed, and all others
    /// lose click input and are marked not used. Every cell then refreshes its display.
    /// </summary>
    private void SettingMapForTutorial(BaseHold[][] baseholds, int x, int width, int y, int height)
    {
        if (baseholds == null) return;

        bool isFixed = false;
        for (int i = 0; i < baseholds.Length; i++)
        {
            isFixed = (i >= x && i < x + width);
            for (int j = 0; j < baseholds[i].Length; j++)
            {
                if (isFixed && (j >= y && j < y + height))
                {
                    baseholds[i][j].isFixed = false;
                }
                else
                {
                    baseholds[i][j].SetEnableClick(false);
                    baseholds[i][j].EquipNotUsed();
                }

                baseholds[i][j].UpdateBaseHoldInfo();
            }
        }
    }

    /// <summary>
    /// Returns true only for FinishByMissionComplete when a UI controller exists and its show flag
    /// is off; every other case returns false.
    /// </summary>
    public bool HideEvent(eInGamePopupType eventType)
    {
        switch (eventType)
        {
            case eInGamePopupType.FinishByMissionComplete:
                return uiController != null && !uiController.showEvent_FinishByMissionComplete;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Transport-skill settings. The gauge starts at 100 both in its initializer and in Init, so a
    /// new instance and a reset one hold the same values.
    /// </summary>
    public class MapToolTransportData
    {
        public int LinkedSkill_ID;
        public int LinkedSkill_TargetCount ;
        public int LinkedSkill_MaxGauge = 100;

        public MapToolTransportData()
        {

        }

        public void Init()
        {
            LinkedSkill_ID = 0;
            LinkedSkill_TargetCount = 0;
            LinkedSkill_MaxGauge = 100;
        }

    }
}
