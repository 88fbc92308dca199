/*
 * A button for one atlas folder in the lobby map list: SetInfo labels it and stores the folder and
 * atlas, and a click passes them to LobbyMapController after clearing its image name.
 */
using UnityEngine;

public class LobbyMapBtn : MonoBehaviour
{
    [SerializeField]
    private UILabel _lbDesc;

    private UIAtlas _atlas;
    private string _folderName = string.Empty;

    public void SetInfo(string folderName, UIAtlas atlas = null)
    {
        name = folderName;
        _lbDesc.text = folderName;
        _folderName = folderName;
        _atlas = atlas;

    }

    public void OnSelectAtlas()
    {
        Singleton<LobbyMapController>.Instance.Atlas = _atlas;
        Singleton<LobbyMapController>.Instance.ImageName = string.Empty;
        Singleton<LobbyMapController>.Instance.SetViewToShowImage(_folderName);
    }
}
