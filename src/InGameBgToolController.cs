/*
 * Edits one chapter's in-game background and font colors from a tool panel. OnOpen reads the
 * chapter list and finds the chapter by its id. It then spawns or reactivates a separate
 * background scene with its own camera, shows the chapter's background (or a default name), fills
 * the image grid, and copies the stored colors into the inputs. OnSelectBackgroundImage and OnSet
 * write edits into the linked chapter and update the InGameBgController preview. Nothing reaches
 * disk until OnSave's popup is confirmed. OnOpen must run first, because the other handlers use
 * the chapter, list and controller it sets up.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
public class InGameBgToolController : MonoBehaviour
{
    [Header("Background Image")]
    public GameObject ImagePrefab;		// 단일 이미지 프리팹
    public UIGrid BgTextureListRoot;    //배경 이미지 리스트가 있는 곳
    [Header("Font Colors")] public UIInput LinkedLevelFontColor;   //레벨 폰트 컬러
    public UIInput LinkedFontColor1;
    public UIInput LinkedFontColor2;
    public UIInput LinkedFontColor3;
    public UIInput Label_FontColor_4;

    [Header("Prefabs")] public GameObject InGameBgObject;	// single \InGameBg 프리팹

    private tk2dCamera _inGameBgCamera; // override main camera range what is show background.
    private GameObject _inGameBgObject;

    private ChapterInfoData _linkedChapter;
    private ChapterInfoDataList _chapterInfoList;

    private InGameBgController _bgController;

    /// <summary>
    /// Waits one fixed-update step and then hides the panel, so it stays hidden until OnOpen
    /// activates it.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForFixedUpdate();

        gameObject.SetActive(false);
    }

    public void OnSave() //설정값 저장
    {
        // Shows the chapter id and title, e.g. id 3 titled "Forest" gives "3. Forest" on the first
        // line.
        string popupMessage = string.Format("{0}. {1}\nInGame BG Setting \nwill be saved if you OK",
                _linkedChapter.ChapterId, _linkedChapter.ChapterTitle);

        PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (SystemPopupController commonPopup) =>
        {
            // Moves the popup to x = -420 and keeps its current y and z.
            commonPopup.transform.localPosition = new Vector3(-420.0f, commonPopup.transform.localPosition.y, commonPopup.transform.localPosition.z);

            commonPopup.SetSystemPopupController(popupMessage, () =>
            {
                // Runs only when the popup is confirmed: it stores the edited chapter into the
                // list, writes the whole list, then closes the panel if it is still active.
                _chapterInfoList.SetChapterInfoData(_linkedChapter);
                _chapterInfoList.Write();

                if (gameObject.activeSelf)
                    OnClose();
            }, false);
        }, null, null, "Prefabs/UI/Popup/");
    }

    public eImageListType GetImageListTypeByParentTransform(Transform parentTransform)  //배경,전경,별,액자
    {
        // Only the background grid is recognized; any other parent yields Unknown.
        return parentTransform == this.BgTextureListRoot.transform ? eImageListType.Background : eImageListType.Unknown;
    }

    public void OnSelectBackgroundImage(string bgName)  //배경 변경
    {
        // Changes both the in-memory chapter and the live preview; it is persisted only through
        // OnSave.
        _linkedChapter.BackgroundTexture = bgName;
        _bgController.UpdateBackgroundTexture(bgName);
    }
    public void OnSet() //설정값
    {
        // Copies all five input strings into the chapter, and Refresh then pushes them to the
        // preview.
        _linkedChapter.InGame_LevelFontColor = LinkedLevelFontColor.value;    //레벨 폰트 컬러
        _linkedChapter.InGame_FontColor1 = LinkedFontColor1.value;
        _linkedChapter.InGame_FontColor2 = LinkedFontColor2.value;
        _linkedChapter.InGame_FontColor3 = LinkedFontColor3.value;
        _linkedChapter.InGame_FontColor4 = Label_FontColor_4.value;

        Refresh();
    }
    public void OnClose()   //닫기
    {
        // Hides the background scene rather than destroying it, so the next OnOpen reactivates it
        // instead of instantiating a new one.
        if (null != _inGameBgCamera)
            _inGameBgCamera.gameObject.SetActive(false);

        if (null != _inGameBgObject)
            _inGameBgObject.SetActive(false);

        gameObject.SetActive(false);
    }
    public void OnOpen(int chapterIndex)    //열기(chaperindex : 어떤 챕터의 화면인지. 리스트index가아님->챕터데이터이다.)
    {
        //setup image list(setup mesh renderer)
        gameObject.SetActive(true);
        _chapterInfoList = new ChapterInfoDataList();
        _chapterInfoList.Read();
        // The list is read fresh on every open, so unsaved edits from an earlier open are
        // discarded.
        _chapterInfoList.GetChapterInfoData(chapterIndex, out _linkedChapter);

        //init game scene
        if (null == _inGameBgCamera && null == _inGameBgObject)
            LoadGameScene();
        else
        {
            _inGameBgCamera.gameObject.SetActive(true);
            _inGameBgObject.SetActive(true);
        }

        string loadFileName = _linkedChapter.BackgroundTexture; //이름이 없으면 디폴트 이미지를 보여줌(배경)

        // An empty stored name is replaced by the default and written into the chapter, so a later
        // save stores the default name explicitly.
        if (loadFileName.IsNullOrEmpty())
        {
            loadFileName = InGameBgController.DefaultImageName;
            _linkedChapter.BackgroundTexture = loadFileName;
        }
        _bgController.UpdateBackgroundTexture(loadFileName);

        //create image list
        RefreshTextureList(this.BgTextureListRoot, InGameBgController.InGameBgResourcePath, loadFileName,
            (image, imageName) => image.SetAsInGameBackground(this, imageName));
        // Runs last, loading the stored colors into the inputs and then into the preview.
        LoadFromLinkedChapter();
    }

    private void LoadFromLinkedChapter()    //레벨 폰트 컬러
    {
        LinkedLevelFontColor.value = _linkedChapter.InGame_LevelFontColor;    //레벨에서 보이는 폰트 컬러
        LinkedFontColor1.value = _linkedChapter.InGame_FontColor1;
        LinkedFontColor2.value = _linkedChapter.InGame_FontColor2;
        LinkedFontColor3.value = _linkedChapter.InGame_FontColor3;
        Label_FontColor_4.value = _linkedChapter.InGame_FontColor4;
        Refresh();
    }

    private void Refresh()
    {
        _bgController.UpdateTextColors(this._linkedChapter.InGame_LevelFontColor,
            this._linkedChapter.InGame_FontColor1,
            this._linkedChapter.InGame_FontColor2,
            this._linkedChapter.InGame_FontColor3,
            this._linkedChapter.InGame_FontColor4);
    }

    private void RefreshTextureList(UIGrid targetGrid, string textureFolderPath, string selectedTextureName, Action<LobbyMapImage, String> customAction)
    {
        // The count is read once and child 0 is destroyed on each pass; DestroyImmediate removes
        // it at once, so the next child becomes index 0. For example, 3 children take three
        // passes.
        int childCount = targetGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            DestroyImmediate(targetGrid.transform.GetChild(0).gameObject);  //지우기
        }

        // Each png in the asset folder becomes one grid entry named without its extension, e.g.
        // ".../Sky.png" gives "Sky".
        string assetFolderPath = PathHelper.AssetPathByResourcePath(textureFolderPath);
        var pngFileNames = PathHelper.GetPathListByFileExtension(assetFolderPath, "png", null);

        foreach (var imagePath in pngFileNames)
        {
            var obj = NGUITools.AddChild(targetGrid.gameObject, this.ImagePrefab);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            var image = obj.GetComponent<LobbyMapImage>();
            image.gameObject.SetActive(true);

            string imageName = System.IO.Path.GetFileNameWithoutExtension(imagePath);

            // Binds the entry first; the entry whose name matches the current background is then
            // marked selected.
            customAction(image, imageName);
            if (imageName == selectedTextureName)      //체크표시 처음에 나타나게
            {
                image.Select();
            }
        }
        targetGrid.repositionNow = true;
    }


    private void LoadGameScene()
    {
        _inGameBgObject = Instantiate(InGameBgObject) as GameObject;

        // If no tk2dCamera is found, logs and returns before _bgController is assigned.
        _inGameBgCamera = _inGameBgObject.GetComponentInChildren<tk2dCamera>();
        if (null == _inGameBgCamera)
        {
            Logger.LogError("[InGameBgController]cannot found <tk2dCamera>");
            return;
        }

        var camera = _inGameBgCamera.gameObject.GetComponent<Camera>();

        // Clears only depth and renders at depth 11, so the background draws over lower-depth
        // cameras without wiping their color.
        camera.clearFlags = CameraClearFlags.Depth;
        camera.depth = 11.0f;

        var position = _inGameBgCamera.transform.position;
        // Assigning Vector2.zero sets x, y and z to 0, so the final position is (-500, 0, -6).
        position = Vector2.zero;
        position.x = -500.0f;
        position.z = -6.0f;
        _inGameBgCamera.transform.position = position;
        _bgController = _inGameBgObject.GetComponent<InGameBgController>();
    }

    public enum eImageListType
    {
        Unknown = 0,
        Background = 1,
    }

}
