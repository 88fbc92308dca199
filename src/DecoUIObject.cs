/*
 * Places and edits a decoration sprite on a chapter map. Its layout and look live in a
 * DecoInfoData, which is either given or built from the map editor's current selection, and
 * SetInfo pushes that data onto the transform, sprite, collider and animations. Each editing entry
 * point (input fields, move, rotate, scale, setters) changes the live UIObject state first and
 * then copies the result back into the data object, so the data keeps up with what is shown. Reset
 * undoes the sprite, animation and transform changes so the object can be set up again.
 */
using Momo.Scene.Element;
using DorroRa;
using DorroRa.Util;
using System;
using System.Collections;
using UnityEngine;

public class DecoUIObject : UIObject
{
    /// <summary>
    /// Played by ClearAnimation; the clip's length sets how long that coroutine waits before
    /// calling back.
    /// </summary>
    [SerializeField] private Animation objectAppearAni;
    /// <summary>
    /// The inherited background widget viewed as a UISprite; it is filled lazily by the first
    /// SetInfo call.
    /// </summary>
    private UISprite spDeco = null;

    private DecoInfoData objectInfoData = null;
    public DecoInfoData GetObjectInfoData
    {
        get { return objectInfoData; }
    }

    [SerializeField] private RandomAnimationStart mRandomAnimationStart;
    [SerializeField] private UISpriteAnimation mSpriteAnimation;

    private BoxCollider boxCollider = null;
    /// <summary>
    /// Found in Initialze and used by SetImage to pick the layer parent; when none is found the
    /// object is not reparented.
    /// </summary>
    private ChapterController chapterController = null;

    private bool _isActivated = false;
    public bool IsActivated
    {
        get { return _isActivated; }
        set { _isActivated = value; }
    }

    protected override void Initialze()
    {
        if (null != LobbyMapInfoTool.Instance)
        {
            // The trigger collider is added only when LobbyMapInfoTool.Instance exists; otherwise
            // boxCollider stays null and SetInfo skips sizing it.
            boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;
        }

        // Nearest ChapterController above this object; SetImage reparents the decoration under its
        // layer containers.
        chapterController = GetComponentInParent<ChapterController>();

        base.Initialze();
    }

    public override void Reset()
    {
        if (null != mRandomAnimationStart)
        {
            mRandomAnimationStart.Reset();
        }
        if (mSpriteAnimation != null)
        {
            mSpriteAnimation.enabled = false;
        }

        // SetAnimation can change the background's pivot and transform, so these are put back to
        // centre pivot, zero offset and unit scale before the object is reused.
        ResetScale();
        _background.pivot = UIWidget.Pivot.Center;
        _background.transform.localPosition = Vector3.zero;
        _background.transform.localEulerAngles = Vector3.zero;
        _background.transform.localScale = Vector3.one;

        // The sprite's atlas and name are cleared only when an inherited texture is held, and that
        // texture is then dropped.
        if (null != texture)
        {
            spDeco.atlas = null;
            spDeco.spriteName = string.Empty;
            texture = null;
        }
        base.Reset();
    }

    public void ResetScale()
    {
        _currentScale = Vector3.one;
        this.transform.localScale = _currentScale;
    }

    public void SetDecoUIObject(DecoInfoData objectData)
    {
        // Stores a new DecoInfoData built from the given one rather than the argument itself, then
        // applies it.
        this.objectInfoData = new DecoInfoData(objectData);

        SetInfo();
    }

    public void SetDecoUIObject()
    {
        // Builds data from the current transform plus the map controller's selected atlas, image,
        // colour, alpha and type.
        this.objectInfoData = new DecoInfoData();
        this.objectInfoData.Position = this.transform.localPosition;
        this.objectInfoData.Rotation = this.transform.localEulerAngles;
        this.objectInfoData.Scale = this.transform.localScale;
        this.objectInfoData.AtlasName = Singleton<LobbyMapController>.Instance.Atlas.name;
        this.objectInfoData.SpriteName = Singleton<LobbyMapController>.Instance.ImageName;
        this.objectInfoData.Color = Singleton<LobbyMapController>.Instance.ImageColor;
        this.objectInfoData.Alpha = Singleton<LobbyMapController>.Instance.ImageAlpha;
        this.objectInfoData.DecoType = Singleton<LobbyMapController>.Instance.ImageType;

        // Layered types get a fixed depth, e.g. a foreground piece starts at 80 and a background
        // one at 60; eNormal keeps whatever depth the new DecoInfoData holds.
        switch (this.objectInfoData.DecoType)
        {
            case DecoInfoData.eDecoType.eBackground: this.objectInfoData.Depth = 60; break;
            case DecoInfoData.eDecoType.eCenterground: this.objectInfoData.Depth = 70; break;
            case DecoInfoData.eDecoType.eForeground: this.objectInfoData.Depth = 80; break;
        }

        SetInfo();
    }

    private void SetInfo()
    {
        _stagePos = objectInfoData.StagePos;
        _currentDepth = objectInfoData.Depth;
        // SetImage reparents by type before the local position, rotation and scale are written, so
        // those values end up relative to the new layer parent.
        SetImage(objectInfoData.Color, objectInfoData.Alpha, objectInfoData.DecoType);
        this.transform.localPosition = objectInfoData.Position;
        this.transform.localEulerAngles = objectInfoData.Rotation;
        this.transform.localScale = objectInfoData.Scale;

        if (spDeco == null)
        {
            spDeco = _background as UISprite;
        }
        // The atlas is looked up by name; MakePixelPerfect then sizes the sprite to its image, and
        // the collider below copies that width and height.
        spDeco.atlas = Singleton<ChapterManager>.Instance.GetAtlas(objectInfoData.AtlasName);
        spDeco.spriteName = objectInfoData.SpriteName;
        spDeco.MakePixelPerfect();
        spDeco.depth = _currentDepth;

        if (null != boxCollider)
        {
            boxCollider.size = new Vector3(spDeco.width, spDeco.height);
        }

        // Applied last: when an animation file is named, SetAnimation resets the background
        // transform and sets its colour to opaque white, replacing the colour and alpha set by
        // SetImage.
        SetAnimation((UIWidget.Pivot)objectInfoData.AnimPivot, objectInfoData.AnimFileName);
        SetSpriteAnimation(objectInfoData.SpriteAnimationFrameIndex, objectInfoData.SpriteAnimationFramerate, 
                           objectInfoData.SpriteAnimationNamePrefix, objectInfoData.SpriteAnimationLoop);
    }

    public override void ShowValueObject()
    {
        // Fixed objects never open their value editor.
        if(FixedObject)
            return;
        
        base.ShowValueObject();
    }

    public virtual void OnChangeInput1()
    {
        // Empty text counts as depth 0; non-numeric text makes Convert.ToInt32 throw a
        // FormatException before anything is changed.
        int inputNum = 0;
        if (_ipValue1.value != string.Empty)
        {
            inputNum = Convert.ToInt32(_ipValue1.value);
        }

        _currentDepth = inputNum;
        UpdateDepthObject();
        objectInfoData.Depth = _currentDepth;
    }

    public void UpdateDepthObject()
    {
        // The depth is also written back into the field, so text such as "007" is shown again as
        // "7".
        _background.depth = _currentDepth;
        if (_ipValue1 != null)
        {
            _ipValue1.value = _currentDepth.ToString();
        }
    }

    public virtual void OnChangeInput2()
    {
        int inputNum = 0;
        if (_ipValue2.value != string.Empty)
        {
            inputNum = Convert.ToInt32(_ipValue2.value);
        }

        // 허용 스테이지 범위
        if (inputNum < 0 || inputNum > DateUtil.CHAPTER_STAGE_COUNT)
        {
            // A stage outside 0 to CHAPTER_STAGE_COUNT, both ends allowed, only clears the field
            // and keeps the previous _stagePos and data.
            _ipValue2.value = string.Empty;
            return;
        }

        _stagePos = inputNum;
        UpdateStagePosObject();
        objectInfoData.StagePos = _stagePos;
    }

    public void UpdateStagePosObject()
    {
        if (_ipValue2 != null)
        {
            _ipValue2.value = _stagePos.ToString();
        }
    }

    /// <summary>
    /// Code-side counterpart of OnChangeInput2 without its range check; it also refreshes the input
    /// field.
    /// </summary>
    public void SetStagePos(int stagePos)
    {
        _stagePos = stagePos;
        UpdateStagePosObject();
        objectInfoData.StagePos = _stagePos;
    }

    /// <summary>
    /// Code-side counterpart of OnChangeInput1: updates the widget depth, the input field and the
    /// data together.
    /// </summary>
    public void SetDepth(int depth)
    {
        _currentDepth = depth;
        UpdateDepthObject();
        objectInfoData.Depth = _currentDepth;
    }

    public override void MoveObject(Vector3 dist)
    {
        // Each transform edit is ignored while its Fixed flag is set; otherwise the base applies
        // it and the resulting _currentPosition is copied into the data.
        if(FixedPosition)
            return;

        base.MoveObject(dist);
        objectInfoData.Position = _currentPosition;
    }

    public override void RotateObject()
    {
        if(FixedRotation)
            return;

        base.RotateObject();
        // Keeps the data's rotation in step with the base class result.
        objectInfoData.Rotation = _currentRotation;
    }

    public override void ScaleObject(float dist)
    {
        if(FixedScale)
            return;

        base.ScaleObject(dist);
        // Keeps the data's scale in step with the base class result.
        objectInfoData.Scale = _currentScale;
    }

    public void SetImage(string color, float alpha, DecoInfoData.eDecoType type)
    {
        // Colour arrives as a hex string and goes through StringHelper.HexToColor; data and widget
        // are updated together.
        objectInfoData.Color = color;
        _background.color = StringHelper.HexToColor(objectInfoData.Color);
        objectInfoData.Alpha = alpha;
        _background.alpha = objectInfoData.Alpha;

        if(null != chapterController)
        {
            // The decoration is moved under the chapter container for its type; the type is still
            // recorded below even when no ChapterController was found.
            switch(type)
            {
                case DecoInfoData.eDecoType.eNormal:        this.transform.parent = chapterController.GetDecoController.transform;  break;
                case DecoInfoData.eDecoType.eBackground:    this.transform.parent = chapterController.ParentBackground.transform;    break;
                case DecoInfoData.eDecoType.eCenterground:  this.transform.parent = chapterController.ParentCenterground.transform;  break;
                case DecoInfoData.eDecoType.eForeground:    this.transform.parent = chapterController.ParentForeground.transform;    break;
            }
        }

        objectInfoData.DecoType = type;
    }

    public void SetAnimation(UIWidget.Pivot pivot, string animFilename)
    {
        // With a file name, the animation is started through RandomAnimationStart from
        // Animations/PlanetDeco/ and the background is set to a neutral transform, white colour
        // and the requested pivot.
        if (string.Empty != animFilename)
        { 
            if (null != mRandomAnimationStart)
            {
                mRandomAnimationStart.SetAnimation(animFilename, 0f, "Animations/PlanetDeco/");
            }

            _background.transform.localPosition = Vector3.zero;
            _background.transform.localRotation = Quaternion.identity;
            _background.transform.localScale = Vector3.one;
            _background.color = new Color(1f, 1f, 1f, 1f);
            _background.pivot = pivot;

            _usingAnimFile = true;
            _animFileName = animFilename;
            _animPivot = (int)pivot;
        }
        else
        {
            // With an empty name the animation is stopped, but the last _animFileName and
            // _animPivot remain and are still copied into the data below; only UsingAnimFile marks
            // them unused.
            if (null != mRandomAnimationStart)
            {
                mRandomAnimationStart.Reset();
            }

            _usingAnimFile = false;
        }

        objectInfoData.UsingAnimFile = _usingAnimFile;
        objectInfoData.AnimFileName = _animFileName;
        objectInfoData.AnimPivot = _animPivot;
    }

    public void SetSpriteAnimation(int frameIndex, int framerate, string namePrefix, bool loop)
    {
        // Same pattern for frame-based sprite animation: a non-empty name prefix configures and
        // plays it, an empty one disables it while the previous frame values stay in the data.
        if (string.Empty != namePrefix)
        {
            if (mSpriteAnimation != null)
            {
                mSpriteAnimation.enabled = true;
                mSpriteAnimation.frameIndex = frameIndex;
                mSpriteAnimation.framesPerSecond = framerate;
                mSpriteAnimation.namePrefix = namePrefix;
                mSpriteAnimation.loop = loop;
                mSpriteAnimation.Play();
            }

            _usingSpriteAnimation = true;
            _spriteAnimationFrameIndex = frameIndex;
            _spriteAnimationFramerate = framerate;
            _spriteAnimationNamePrefix = namePrefix;
            _spriteAnimationLoop = loop;
        }
        else
        {
            if (mSpriteAnimation != null)
            {
                mSpriteAnimation.enabled = false;
            }

            _usingSpriteAnimation = false;
        }

        objectInfoData.UsingSpriteAnimation = _usingSpriteAnimation;
        objectInfoData.SpriteAnimationFrameIndex = _spriteAnimationFrameIndex;
        objectInfoData.SpriteAnimationFramerate = _spriteAnimationFramerate;
        objectInfoData.SpriteAnimationNamePrefix = _spriteAnimationNamePrefix;
        objectInfoData.SpriteAnimationLoop = _spriteAnimationLoop;
    }

    public void ClearAnimation(System.Action<bool> onComplete = null)
    {
        // Runs OnClearAnimation as a coroutine on this component, so onComplete is called later,
        // not during this call.
        StartCoroutine(OnClearAnimation(onComplete));
    }

    private IEnumerator OnClearAnimation(System.Action<bool> onComplete = null)
    {
        // Without an appear animation the callback fires on the coroutine's first step with no
        // wait; otherwise it waits the clip's full length first.
        if (null != objectAppearAni)
        {
            objectAppearAni.Play();
            yield return new WaitForSeconds(objectAppearAni.clip.length);
        }

        if (onComplete != null) { onComplete(true); }
    }
}
