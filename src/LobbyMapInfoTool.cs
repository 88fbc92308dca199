/*
 * Runs a map-editing tool with three modes: chapter lobby maps, constellation maps and in-game
 * backgrounds. Start sets up the user and chapter managers and reads chapter and constellation
 * data before LoadFilename, which walks the chapter manager's DecoAtlasList. The mode buttons set
 * infoObjectType and rebuild a wrapped list from ChapterDataManager. List rows call back through
 * the static Instance to swap, delete or load entries. New, Load and Save go to the lobby,
 * constellation or in-game controller for the current mode, and other scripts read the mode
 * through InfoObjectType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UniRx;

public class LobbyMapInfoTool : MonoBehaviour
{
    public enum eInfoObjectType
    {
        eUnknown = -1,

        eChapter,
        eConstellation,
        eInGame,

        eMax
    }

    /// <summary>
    /// Stays eUnknown until Start calls OnChapterBtn.
    /// </summary>
    private eInfoObjectType infoObjectType = eInfoObjectType.eUnknown;
    public eInfoObjectType InfoObjectType
    {
        get { return infoObjectType; }
    }

    private enum eToggleGroup
    {
        eCategory = 1,
        eLobbyCategory = 2,
        eConstellationCatergory = 3
    }

    [Space(10)]
    [Header("SHOW INFO")]
    [SerializeField]
    private UIInput _ipIndex;

    [SerializeField]
    private UILabel _lbMaxCount;

    /// <summary>
    /// Assigned in Awake; LobbyMapImage and LobbyMapListObject reach the tool through it, so the
    /// last instance to wake replaces any earlier one.
    /// </summary>
    public static LobbyMapInfoTool Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public Font Font;

    void Start()
    {
        Singleton<UserManager>.Instance.InitializeUserManager();
        Singleton<ChapterManager>.Instance.Initialize();
        Singleton<ChapterManager>.Instance.ReadChapterData();
        Singleton<ChapterManager>.Instance.ReadConstellationData();

        LoadFilename();

        OnChapterBtn();
    }

    /// <summary>
    /// Each name is both a subfolder of LobbyMapData and a key in fileNames.
    /// </summary>
    private List<string> imageFolderNames = new List<string>()
    {
        "Background",
        "Crater",
        "Planet",
        "MinimapDeco",
        "MinimapPlanet",
        "Constellation",
    };

    public List<string> ImageFolderNames { get { return imageFolderNames; } }

    /// <summary>
    /// Maps a folder name, an atlas name or "Animations" to base file names; filled once by
    /// LoadFilename.
    /// </summary>
    Dictionary<string, List<string>> fileNames = new Dictionary<string, List<string>>();

    void LoadFilename()
    {
        for (int i = 0; i < ImageFolderNames.Count; ++i)
        {
            var folderName = ImageFolderNames[i];

            DirectoryInfo dir = null;

            // A relative path resolves against the process working directory, which in the Unity
            // editor is the project folder.
            dir = new DirectoryInfo("LobbyMapData/" + folderName);

            if (dir != null)
            {
                FileInfo[] info = dir.GetFiles("*.*");

                foreach (FileInfo f in info)
                {
                    // Unity .meta companions are skipped; the name is cut at its first dot, so
                    // "Moon.big.png" becomes "Moon", and "Moon.png" with "Moon.jpg" adds "Moon"
                    // twice.
                    if (f.Name.Contains(".meta"))
                        continue;

                    if (fileNames.ContainsKey(folderName)) {
                        fileNames[folderName].Add(f.Name.Split('.')[0]);
					}
                    else {
                        fileNames.Add(folderName, new List<string>() { f.Name.Split('.')[0] });
                    }
                }
            }
        }

        // Sprites of every deco atlas are listed under the atlas's name; an atlas named like one
        // of the folders above adds to that folder's list.
        for (int i = 0; i < Singleton<ChapterManager>.Instance.DecoAtlasList.Count; ++i)
        {
            foreach (var spriteName in Singleton<ChapterManager>.Instance.DecoAtlasList[i].GetListOfSprites())
            {
                if (fileNames.ContainsKey(Singleton<ChapterManager>.Instance.DecoAtlasList[i].name))
                    fileNames[Singleton<ChapterManager>.Instance.DecoAtlasList[i].name].Add(spriteName);
                else
                    fileNames.Add(Singleton<ChapterManager>.Instance.DecoAtlasList[i].name, new List<string>() { spriteName });
            }
        }
        
        {
            DirectoryInfo dir = null;
            // Files from Animations/PlanetDeco are grouped under the key "Animations", not under
            // their folder name.
            dir = new DirectoryInfo("LobbyMapData" + "/" + "Animations/PlanetDeco/");

            if (dir != null)
            {
                FileInfo[] info = dir.GetFiles("*.*");

                foreach (FileInfo f in info)
                {
                    if (f.Name.Contains(".meta"))
                        continue;

                    if (fileNames.ContainsKey("Animations")) {
                        fileNames["Animations"].Add(f.Name.Split('.')[0]);
					}
                    else {
                        fileNames.Add("Animations", new List<string>() { f.Name.Split('.')[0] });
                    }
                }
            }
        }
    }

    /// <summary>
    /// With the default key, the stored list itself is returned when that key exists. Any other key
    /// that exists gets a new list of the names that contain searchKey. A key that does not exist
    /// returns null.
    /// </summary>
    public List<string> GetFileNameList(string key = "", string searchKey = "")
    {
		if (key.Equals(string.Empty))
		{
			if (fileNames.ContainsKey(key))
				return fileNames[key];
		}

        if(fileNames.ContainsKey(key))
        {
            var result = new List<string>();
            for (int i = 0; i < fileNames[key].Count; ++i)
            {
                if (fileNames[key][i].Contains(searchKey))
                    result.Add(fileNames[key][i]);
            }

            return result;
        }

        return null;
    }

    public void OnChapterBtn()
    {
        infoObjectType = eInfoObjectType.eChapter;

        UpdateList();
    }

    public void OnConstellationBtn()
    {
        infoObjectType = eInfoObjectType.eConstellation;

        UpdateList();
    }

    public void OnInGameBtn()
    {
        infoObjectType = eInfoObjectType.eInGame;

        UpdateList();
    }

    [Space(10)]
    [Header("SHOW LIST")]
    [SerializeField]
    private UIScrollView            listScrollView;

    [SerializeField]
    private UIWrapContent           _wrapcontentList;

    private UIWrapContentHelper     listWrapcontentHelper;

	private LobbyMapListObject[]	lobbyMapListObj;

    /// <summary>
    /// The first call caches the row objects and creates the wrap helper with
    /// OnRenderListWrapContent as its renderer; later calls only reset the count and redraw.
    /// </summary>
    private void UpdateList()
    {
        if(lobbyMapListObj == null)
        {
            lobbyMapListObj = _wrapcontentList.GetComponentsInChildren<LobbyMapListObject>();

            listWrapcontentHelper = UIWrapContentHelper.Create(_wrapcontentList);
            listWrapcontentHelper.OnRenderEvent = OnRenderListWrapContent;
        }

        int maxCount = 0;

        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
            case eInfoObjectType.eInGame:
                // In-game mode lists chapters, so it uses the chapter count.
                maxCount = DorroRa.Data.ChapterDataManager.Instance.ChapterInfoCount;
                break;
            case eInfoObjectType.eConstellation:
                maxCount = DorroRa.Data.ChapterDataManager.Instance.ConstellationInfoCount;
                break;
        }

        _lbMaxCount.text = "Max Count: " + maxCount;

        listScrollView.DisableSpring();
        listWrapcontentHelper.BeforeShowTween(maxCount, false, 0);
    }

	private void OnRenderListWrapContent(GameObject go, int idx)
	{
		switch(infoObjectType)
		{
		case eInfoObjectType.eChapter:
		case eInfoObjectType.eInGame:
	    {
				// Rows are 0-based and IDs 1-based: row 0 shows chapter 1. A row whose ID has no
				// info is hidden.
				int chapterID = idx+1;
		        var chapterInfo = DorroRa.Data.ChapterDataManager.Instance.GetChapterInfo(chapterID);
		        if(chapterInfo != null)
				{
		            go.SetActive (true);
		            var lobbyObject = go.GetComponent<LobbyMapListObject>();
		            if( null != lobbyObject) {
		                lobbyObject.name = chapterID.ToString();
		                lobbyObject.UpdateData(chapterInfo.ChapterId, chapterInfo.ChapterTitle, true);
					}
				}
		        else
		        {
		            go.SetActive (false);
		        }
			}
			break;
		case eInfoObjectType.eConstellation:
			{
				int constellationID = idx+1;
				var constellationInfo = DorroRa.Data.ChapterDataManager.Instance.GetConstellationInfo(constellationID);
		        if(constellationInfo != null)
				{
		            go.SetActive (true);
		            var lobbyObject = go.GetComponent<LobbyMapListObject>();
		            if( null != lobbyObject) {
		                lobbyObject.name = constellationID.ToString();
						// Finds the chapter linked to this constellation to label the row; e.g.
						// chapter 3 titled "Moon" gives "[3 ->]Moon". With no link the label stays
						// empty, and UpdateData falls back to a chapter name.
						var link_ch = DorroRa.Data.ChapterDataManager.Instance.GetChapterInfo((ChapterInfoData _data)=>_data.ConstellationId == constellationInfo._constellationId);
						string link_desc = string.Empty;
						if (link_ch != null)
						{
							link_desc = string.Format("[{1} ->]{0}", link_ch.ChapterTitle, link_ch.ChapterId);
						}
		                // Passing false hides the up and down buttons, so constellation rows are
		                // not reordered from the list.
		                lobbyObject.UpdateData(constellationInfo._constellationId, link_desc, false);
					}
				}
		        else
		        {
		            go.SetActive (false);
		        }
			}
			break;
		}
	}

    public void ChangeWithUpperItem(int mapindex)
    {
        // Indices are 1-based, so index 1 has nothing above it and is ignored; index 4 swaps with
        // 3. In-game mode swaps nothing but still redraws.
        if (mapindex > 1)
        {
            switch (infoObjectType)
            {
                case eInfoObjectType.eChapter:
                    DorroRa.Data.ChapterDataManager.Instance.SwapChapterInfo(mapindex, mapindex-1);
                    break;
                case eInfoObjectType.eConstellation:
                    DorroRa.Data.ChapterDataManager.Instance.SwapConstellationInfo(mapindex, mapindex-1);
                    break;
            }

            UpdateList();

        }
    }
    public void ChangeWithLowerItem(int mapindex)
    {
        // Swaps only when an entry exists below, meaning the index is under the count; in-game
        // mode does nothing here, not even a redraw.
        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
                if (mapindex < DorroRa.Data.ChapterDataManager.Instance.ChapterInfoCount)
                {
                    DorroRa.Data.ChapterDataManager.Instance.SwapChapterInfo(mapindex, mapindex + 1);
                    UpdateList();
                }
                break;
            case eInfoObjectType.eConstellation:
                if (mapindex < DorroRa.Data.ChapterDataManager.Instance.ConstellationInfoCount)
                {
                    DorroRa.Data.ChapterDataManager.Instance.SwapConstellationInfo(mapindex, mapindex + 1);
                    UpdateList();
                }
                break;
        }
    }
	/// <summary>
	/// In-game mode only logs; the list is redrawn in every mode.
	/// </summary>
	public void OnDeleteChapterBtn(int index)
	{
        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
                DorroRa.Data.ChapterDataManager.Instance.DeleteChapterInfo(index);
                break;
            case eInfoObjectType.eConstellation:
                DorroRa.Data.ChapterDataManager.Instance.DeleteConstellationInfo(index);
                break;
			case eInfoObjectType.eInGame:
				Logger.Log("[LobbyMapTool/InGame]DELETE");
				break;
        }

		UpdateList();
	}

	public void OnNewBtn()
	{
        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
                _lobbyMapTool.New_Lobby();
                break;
            case eInfoObjectType.eConstellation:
                _constellationMapTool.New_Constellation();
                break;
			case eInfoObjectType.eInGame:
				Logger.Log("[LobbyMapTool/InGame]NEW");
				break;
        }
	}

	public void OnLoadBtn()
	{
		try
		{
			// Only a FormatException from non-numeric text is caught; it is logged and nothing
			// loads.
			int num = System.Convert.ToInt32(_ipIndex.value);
            Load(num);
		}
		catch (System.FormatException)
		{
			Logger.LogWarning(_ipIndex.value + " is outside the range of the Int32 type.");
		}
	}

	public void OnSaveBtn()
	{
        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
                _lobbyMapTool.OnSaveBtn();
                break;
            case eInfoObjectType.eConstellation:
                _constellationMapTool.OnSaveBtn();
                break;
			case eInfoObjectType.eInGame:
				_inGameBgTool.OnSave();
                break;
        }
    }

    public void Load(int index)
    {
        switch (infoObjectType)
        {
            case eInfoObjectType.eChapter:
                // Both callbacks set the stage count to 15; the second makes StageCountRx
                // subscribers fire even when the value is already 15.
                _lobbyMapTool.OnOpen(index,
                    () => { StageCount = 15; },
                    () => { _stageCount.SetValueAndForceNotify(15); });
                break;
            case eInfoObjectType.eConstellation:
                _constellationMapTool.OnOpen(index);
                break;
			case eInfoObjectType.eInGame:
				_inGameBgTool.OnOpen(index);
                break;
        }
    }

    [Header("LobbyMapTool")]
    [SerializeField]
    private LobbyMapController _lobbyMapTool;

    [Header("ConstellationMapTool")]
    [SerializeField]
    private ConstellationMapController _constellationMapTool;

    [Header("InGameBackground")]
	[SerializeField]
	private InGameBgToolController _inGameBgTool;



    /// <summary>
    /// A ReactiveProperty sends no notification when it is set to its current value;
    /// SetValueAndForceNotify sends one anyway.
    /// </summary>
    private ReactiveProperty<int> _stageCount = new ReactiveProperty<int>();
    public int StageCount
    {
        get { return _stageCount.Value; }
        set { _stageCount.Value = value; }
    }

    public System.IObservable<int> StageCountRx
    {
        get { return _stageCount; }
    }

    public int CurrStageNo { get; set; }
}
