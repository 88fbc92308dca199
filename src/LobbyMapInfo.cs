/*
 * Panel entry that shows and edits one lobby decoration object. UpdateLobbyMapInfo binds the
 * object and syncs the select toggle. It copies the object's atlas sprite into a preview that fits
 * 150 by 170 and fills the stage-position, depth, type and animation fields. The input and toggle
 * handlers then write edits back through the bound object or the lobby controller, so
 * UpdateLobbyMapInfo must run before any of them.
 */
using UnityEngine;

public class LobbyMapInfo : MonoBehaviour
{
    /// <summary>
    /// Preview bounds in pixels; the preview keeps the sprite's aspect ratio and meets one of the
    /// two bounds exactly.
    /// </summary>
    public const int MAX_SPRITE_WIDTH = 150;
    public const int MAX_SPRITE_HEIGHT = 170;

    [SerializeField]
    private UITable _table;

    [SerializeField]
    private UISprite _spBackground;

    [SerializeField]
    private UIToggle _tgBackground;

    [SerializeField]
    private UIInput _ipStagePos;

    [SerializeField]
    private UIInput _ipDepth;

    [SerializeField]
    private UILabel _lbType;

    [SerializeField]
    private UILabel _lbAnimationClipInfo;

    [SerializeField]
    private UILabel _lbSpriteAnimationInfo;

    private DecoUIObject _uiObject;

    /// <summary>
    /// Sets the toggle to the object's selection without notify, so OnSelectToggle changes no
    /// selection; only a touch on the toggle does.
    /// </summary>
    public void UpdateLobbyMapInfo(DecoUIObject uiObject)
    {
        if (Singleton<LobbyMapController>.Instance.IsSelectObject(uiObject)) {
            _tgBackground.Set(true, false);
        }
        else {
            _tgBackground.Set(false, false);
        }

        _uiObject = uiObject;

        DecoInfoData data = _uiObject.GetObjectInfoData;

		// 스프라이트 변경
        var atlas = Singleton<ChapterManager>.Instance.GetAtlas(data.AtlasName);
        // The size is read from the atlas sprite data, not from the widget, so the ratio follows
        // the source image.
        var uiSpriteData = atlas.GetSprite(data.SpriteName);

        _spBackground.atlas = atlas;
        _spBackground.spriteName = data.SpriteName;

        // 크기 조절
        var ratio = (float)uiSpriteData.height / uiSpriteData.width;
        if (ratio * MAX_SPRITE_WIDTH > MAX_SPRITE_HEIGHT) {
            _spBackground.height = MAX_SPRITE_HEIGHT;
            _spBackground.width = Mathf.RoundToInt(_spBackground.height / ratio);
        }
        else {
            _spBackground.width = MAX_SPRITE_WIDTH;
            _spBackground.height = Mathf.RoundToInt(_spBackground.width * ratio);
        }

        // button Info update
        _spBackground.GetComponent<UIButton>().normalSprite = data.SpriteName;

        _ipStagePos.value = data.StagePos.ToString();
        _ipDepth.value = data.Depth.ToString();

        _lbType.text = "type: " + data.DecoType.ToString();

        // Bracketed hex codes are NGUI colour tags; AnimPivot is cast to UIWidget.Pivot so its
        // name is printed.
        if (data.UsingAnimFile)
            _lbAnimationClipInfo.text = string.Format("[994211]Animation Clip : [ff0000]{0} [006BFF]{1}", data.AnimFileName, ((UIWidget.Pivot)data.AnimPivot).ToString());
        else
            _lbAnimationClipInfo.text = string.Empty;

        if (data.UsingSpriteAnimation)
            _lbSpriteAnimationInfo.text = string.Format("[994211]Sprite Animation [{0}]: [ff0000]{1} @{2}fps", 
                data.SpriteAnimationLoop ? "Loop" : "Once", data.SpriteAnimationNamePrefix, data.SpriteAnimationFramerate);
        else
            _lbSpriteAnimationInfo.text = string.Empty;

        // The label heights may have changed, so the table lays out its rows again.
        _table.repositionNow = true;
    }

    public void OnChangeStagePos()
    {
        int num = 0;
        // An empty field counts as 0; a value outside 0..15 clears the field and leaves the object
        // unchanged.
        if (_ipStagePos.value != string.Empty)
            num = System.Convert.ToInt32(_ipStagePos.value);

        if(num<0 || num > 15)
        {
            _ipStagePos.value = string.Empty;
            return;

        }

        _uiObject.SetStagePos(num);
    }

    public void OnChangeDepth()
    {
        // Depth has no range check; an empty field sets depth 0.
        int num = 0;
        if (_ipDepth.value != string.Empty)
            num = System.Convert.ToInt32(_ipDepth.value);

        _uiObject.SetDepth(num);
    }

    public void OnSelectToggle()
    {
        if(_tgBackground != null)
        {
            if (_tgBackground.value)
                Singleton<LobbyMapController>.Instance.SelectObject(_uiObject);
            else
                Singleton<LobbyMapController>.Instance.UnSelectObject(_uiObject);
        }
    }

}
