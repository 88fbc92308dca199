/*
 * Shows one selectable image in a picker list and passes a pick to the map controller for the
 * tool's current mode. SetInfo shows a sprite from the lobby controller's atlas when there is one,
 * and otherwise loads a Resources texture. SetAsInGameBackground loads from the in-game background
 * path and keeps the in-game tool controller. Both store the file name in _imageName, which
 * OnSelectTexture hands on, so one of them must run before a pick.
 */
using UnityEngine;

public class LobbyMapImage : MonoBehaviour
{
    [SerializeField]
    private UISprite    _sprite;

    [SerializeField]
    private UITexture   _texture;

    [SerializeField]
    private UILabel     _lbFileName;

    [SerializeField]
    private UIToggle    _tgSelect;

    /// <summary>
    /// Set only by SetAsInGameImage and read only in the eInGame case of OnSelectTexture, so an
    /// entry filled by SetInfo has it unset.
    /// </summary>
    private InGameBgToolController  _inGameBgToolController;

    private string _imageName = string.Empty;
    public void SetInfo(string fileName)
    {
        this.gameObject.name = fileName;
        _lbFileName.text = fileName;

        UIAtlas atlas = Singleton<LobbyMapController>.Instance.Atlas;
        // Exactly one of the two children renders: the sprite when an atlas exists, the texture
        // otherwise.
        if(atlas != null) 
        {
            _sprite.gameObject.SetActive(true);
            _texture.gameObject.SetActive(false);

            _sprite.atlas = atlas;
            _sprite.spriteName = fileName;
        }
        else
        {
            _sprite.gameObject.SetActive(false);
            _texture.gameObject.SetActive(true);

            // Constellation 외에는 모두 Lobby 폴더 이니까 상수처럼 
            if (LobbyMapInfoTool.Instance.InfoObjectType == LobbyMapInfoTool.eInfoObjectType.eChapter)
            {
                // Example: selectKey "A" with file "bg01" loads Textures/Lobby/A/bg01;
                // Resources.Load gives null for a missing asset, leaving the texture empty.
                Texture2D texture = Resources.Load<Texture2D>("Textures/Lobby/" + Singleton<LobbyMapController>.Instance.selectKey + "/" + fileName);
                _texture.mainTexture = texture; 
            }
            else
            {
                // Every mode other than eChapter, eInGame included, takes the folder key from the
                // constellation controller.
                Texture2D texture = Resources.Load<Texture2D>("Textures/Lobby/" + Singleton<ConstellationMapController>.Instance.selectKey + "/" + fileName);
                _texture.mainTexture = texture; 
            }
        }

        _imageName = fileName;
    }

    public void SetAsInGameBackground(InGameBgToolController inGameBgController, string fileName)
    {
        SetAsInGameImage(inGameBgController, InGameBgController.InGameBgResourcePath, fileName);
    }

	public void Select()
    {
        _tgSelect.value = true;
        // Alpha is set with the value so the highlight matches the toggle state; UnSelect mirrors
        // this with 0.
        _tgSelect.activeSprite.alpha = 1.0f;
    }

    public void UnSelect()
    {
        _tgSelect.value = false;
        _tgSelect.activeSprite.alpha = 0.0f;
    }

    public void OnSelectTexture()
    {
        var toolType = LobbyMapInfoTool.Instance.InfoObjectType;
        switch (toolType)
        {
            case LobbyMapInfoTool.eInfoObjectType.eChapter:
                Singleton<LobbyMapController>.Instance.ImageName = _imageName;
                Singleton<LobbyMapController>.Instance.UpdateChapterTexture();
                break;
            case LobbyMapInfoTool.eInfoObjectType.eConstellation:
                Singleton<ConstellationMapController>.Instance.imageName = _imageName;
                Singleton<ConstellationMapController>.Instance.UpdateConstellationTexture();
                break;
            case LobbyMapInfoTool.eInfoObjectType.eInGame:
                // The parent transform tells which image list holds this entry; only a Background
                // list acts on the pick, and any other list ignores it.
                InGameBgToolController.eImageListType imageListType = _inGameBgToolController.GetImageListTypeByParentTransform(this.transform.parent);

                if (imageListType == InGameBgToolController.eImageListType.Background)
                {
                    _inGameBgToolController.OnSelectBackgroundImage(_imageName);
                }
                break;
            default:
                break;
        }
    }

    private void SetAsInGameImage(InGameBgToolController inGameBgController, string imageFolderPath, string fileName)
    {
        _inGameBgToolController = inGameBgController;

        this.gameObject.name = fileName;
        _lbFileName.text = fileName;

        _sprite.gameObject.SetActive(false);
        _texture.gameObject.SetActive(true);

        // The folder path and file name are joined as they are, so the path must end with a
        // separator.
        Texture2D texture = Resources.Load<Texture2D>(imageFolderPath + fileName);
        _texture.mainTexture = texture;

        _imageName = fileName;
    }
}
