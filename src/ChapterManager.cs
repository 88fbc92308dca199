/*
 * Central access point for chapter display: it takes the chapter list view and camera from the
 * lobby scene handler, loads chapter data through ChapterDataManager, pushes one chapter's info
 * into the view, and hands object creation and deletion to the view's current chapter controller.
 * The chained getters are evaluated on every access, so they need a view, set here or by
 * serialization, that already has a current chapter.
 */
using DorroRa.Data;
using DorroRa.Scene;

using System.Collections.Generic;
using UnityEngine;

public class ChapterManager : Singleton<ChapterManager>
{
    [SerializeField] ChapterListView chapterListView;
    public ChapterListView                     GetChapterListView => chapterListView;
    public ChapterController                   GetChapterController => chapterListView.CurrentChapter;
    public ChapterInfoData                     GetChapterInfoData => GetChapterController.GetChapterInfoData;
    public int                                 ChapterID => GetChapterInfoData.ChapterId;
    public List<UIAtlas>                       DecoAtlasList = new List<UIAtlas>();

    [SerializeField] GameObject decoPrefab;
    [SerializeField] GameObject stagePrefab;
    [SerializeField] GameObject largerStarPrefab;
    [SerializeField] GameObject smallerStarPrefab;

    [SerializeField] GameObject facebookFriendPrefab;

    public GameObject          DecoPrefab => decoPrefab;
    public GameObject          StagePrefab => stagePrefab;
    public GameObject          LargerStarPrefab => largerStarPrefab;
    public GameObject          SmallerStarPrefab => smallerStarPrefab;
    public GameObject          FacebookFriendPrefab => facebookFriendPrefab;

    public void ReadChapterData()
    {
        ChapterDataManager.Instance.LoadData();
    }

    public void ReadConstellationData()
    {
        ChapterDataManager.Instance.LoadData();
    }

    public void Initialize()
    {
        LobbySceneHandler handler = SceneController.Instance.GetSceneHandler<LobbySceneHandler>("Lobby");

        // With no lobby handler, the serialized view is kept and still initialized if present.
        if (handler != null)
        {
            this.chapterListView = handler.chapterListView;
            this.chapterListView.Cam = handler.cam;
        }

        if (this.chapterListView != null)
            this.chapterListView.Initialize();
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name; with duplicate names the first in the list
    /// wins, and null means no match.
    /// </summary>
    public UIAtlas GetAtlas(string atlasName)
    {
        for (int i = 0; i < DecoAtlasList.Count; ++i)
        {
            if (DecoAtlasList[i].name.Equals(atlasName))
                return DecoAtlasList[i];
        }

        return null;
    }

    public ChapterInfoData LoadChapter(int index)
    {
        ChapterInfoData chapterInfo = ChapterDataManager.Instance.GetChapterInfo(index);
        // A missing chapter is logged and returns null without touching the view.
        if (chapterInfo == null)
        {
            Logger.LogError("[ChapterManager/LoadChapter]chapter Lv." + index + " not found.");
            return null;
        }

        this.chapterListView.SetChapterData(chapterInfo);
        return chapterInfo;
    }

    public void CreateObject(Vector3 position)
    {
        this.GetChapterController.CreateObject(position);
    }

    public void DeleteObject(UIObject uiObj)
    {
        this.GetChapterController.DeleteObject(uiObj);
    }
}
