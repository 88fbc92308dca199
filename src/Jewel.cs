/*
 * Represents one piece on the stage board and keeps its color (category), its attachment
 * (equipment) and, for special pieces, its hyper category, redrawing the tk2d sprites through
 * UpdateFrame whenever these change. A piece is placed with Load, SetBaseHold or Convey, which tie
 * it to a BaseHold and copy its coordinates. Unload recycles it: visuals are reset, linked tweens
 * cancelled, Remove called and the object released to the flyweights pool. Bang, NormalBang and
 * HyperBang turn a match into score, stage bookkeeping and area targets taken from neighboring
 * holds. Bomb countdown and rainbow color change run as turn callbacks registered on the stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Momo;
using NotiCenter = Momo.NotiCenter;
using SpriteNames = Momo.SpriteNames;
using DorroRa.Effect;
using DorroRa.Util;

/// <summary>
/// X Y 가 유효하지 않다면, 특정 조건을 제한하는 Jewel 이다. 게임에서 직접 관여가 불가능하다.
/// </summary>
public class Jewel : StageObject
{
    /// <summary>
    /// Result kinds for a mystery box, drawn through Stage.Data.PickMisteryBoxType and mapped in
    /// MisteryBang: the rocket and ball values become hyper equipment, Tornado becomes Baram, and
    /// Lava, Ice1..Ice4 and Stone1..Stone5 install a fixture on the hold, with the digit passed as
    /// the level to EquipPak or EquipStone.
    /// </summary>
    public enum EMisteryBox
    {
        None = -1,
        RocketVrt,
        RocketAsc,
        RocketDsc,
        TargetBall,
        BoomBall,
        RainbowBall,
        Tornado,
        Lava,
        Ice1, Ice2, Ice3, Ice4,
        Stone1, Stone2, Stone3, Stone4, Stone5,
    }

    /// <summary>
    /// Color held before the last change. The category setter fills it in, and ChameleonEndTurn
    /// switches back to it when the stage data does not allow every category.
    /// </summary>
    [SerializeField]
    public Category _prevCategory = Category.None;
    [SerializeField]
    public Category _category = Category.None;
    [SerializeField]
    private Equipment _equipment = Equipment.None;
    [SerializeField]
    private LPDirection _moveDirection = LPDirection.None;
    public Animation _animation;
    private JewelAnimator jewelAnimator;
    public Animation bodyAnimation;
    [SerializeField]
    private int _x, _y;
    public Transform Pivot;
    public Transform rotationPivot;
    public GameObjectShaker PivotShaker { get; private set; }

    /// <summary>
    /// Tweens tied to this piece, keyed by LeanTween id. LinkTween adds to it and Unload cancels
    /// every entry by id and then clears it, so a pooled piece carries no running tween into its
    /// next use.
    /// </summary>
    private Dictionary<int, LTDescr> _tweenDescriptorTable = new Dictionary<int, LTDescr>();
    /// <summary>
    /// Called once and then set to null in Unload, so a second Unload does not run it again.
    /// </summary>
    private System.Action _jewelEffectCanceller;
    /// <summary>
    /// Found lazily among the children, inactive ones included, by Hide, UpdateFrame and Unload; it
    /// stays null when the prefab has no HyperJewelImage, and every use checks for that.
    /// </summary>
    private HyperJewelImage hyperJewelImage;

    #region public methods
    /// <summary>
    /// After the base teardown, the serialized sprite and text references are dropped so nothing
    /// keeps the destroyed components alive.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        _animation = null;
        _basehold = null;
        _sprite = null;
        _ignition = null;
        _count = null;
        _bombTurnCount = null;
        _jewelBG = null;
    }

    /// <summary>
    /// Created on first access from the two Animation fields; Load also creates it, so code that
    /// reads jewelAnimator directly sees null only before the first Load or Animator call.
    /// </summary>
    public JewelAnimator Animator
    {
        get
        {
            if (jewelAnimator == null)
                jewelAnimator = new JewelAnimator(this, _animation, bodyAnimation);

            return jewelAnimator;
        }
    }

    public int x { get { return _x; } }
    public int y { get { return _y; } }
    /// <summary>
    /// Pivot is dereferenced here without a check, so it has to be assigned on the prefab before
    /// Awake runs, even though later methods test Pivot for null.
    /// </summary>
    public void Awake()
    {
        PivotShaker = Pivot.GetComponent<GameObjectShaker>();
    }

    public override string ToString()
    {
        return string.Format("Jewel[{0},{1}]", _x, _y);
    }

    /// <summary>
    /// Packs the coordinates into one int: x=3, y=5 gives 3 + 5*1000 = 5003. Distinct cells keep
    /// distinct ids while x stays in 0..999.
    /// </summary>
    public int IDbyCoord
    {
        get
        {
            return _x + _y * 1000;
        }
    }

    /// <summary>
    /// 판에서의 점유정도. 공간의 주인이 되는 우주생명 또는.. 회사 사무실에서의 자리 정도로 보자.
    /// </summary>
    [SerializeField]
    private BaseHold _basehold;
    public BaseHold basehold { get { return _basehold; } }

    /// <summary>
    /// 1x1 24x24 Sprite
    /// </summary>
    [SerializeField]
    private tk2dClippedSprite _sprite;

    public tk2dClippedSprite sprite { get { return _sprite; } }
    /// <summary>
    /// Keeps the layers in step: the background goes one below the main sprite and the hyper image
    /// effect layer takes the same order. MisteryBang raises the order for its effect and calls
    /// this again to restore it.
    /// </summary>
    public void SetSpriteOrder(int order)
    {
        if (sprite != null)
        {
            sprite.SortingOrder = order;
        }

        if (JewelBG != null)
        {
            JewelBG.SortingOrder = order - 1;
        }

        if (hyperJewelImage != null)
        {
            hyperJewelImage.SetEffectLayer(order);
        }
    }

    [SerializeField]
    private tk2dSpriteAnimator _spriteAnimator;
    public tk2dSpriteAnimator spriteAnimator { get { return _spriteAnimator; } }
    [SerializeField]
    private tk2dSprite _overrayAttachment;
    public tk2dSprite OverrayAttachment { get { return _overrayAttachment; } }
    [SerializeField]
    private tk2dSpriteAnimator _ignition;
    public tk2dSpriteAnimator ignition { get { return _ignition; } }
    public tk2dSprite waringSprite;
    [SerializeField]
    private tk2dTextMesh _bombTurnCount;
    public tk2dTextMesh bombTurnCount { get { return _bombTurnCount; } }
    /// <summary>
    /// 회색 배경에 8/1 혹은 2/3 한글자만 출력 가능하다고 한다.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh _count;
    public tk2dTextMesh Count { get { return _count; } }
    [SerializeField]
    private tk2dClippedSprite _jewelBG;
    public tk2dClippedSprite JewelBG { get { return _jewelBG; } }

    [SerializeField]
    private tk2dClippedSprite _jewelChameleonChangeLight;
    public tk2dClippedSprite jewelChameleonChangeLight { get { return _jewelChameleonChangeLight; } }

    /// <summary>
    /// 젤의 기본 색깔
    /// </summary>
    public Category category
    {
        get
        {
            return _category;
        }
        // When the old color is a real one (from 0 to maxCategory-1) and differs from the new one,
        // it becomes _prevCategory. Otherwise a random previous color is picked that is never
        // equal to the new one.
        set
        {
            // set the new one
            if ((int)_category >= 0 && _category != value && (int)_category < StageObject._stage.Data.maxCategory)
            {
                _prevCategory = _category;
            }
            else
            {
                // Unity's int Range excludes its upper end, so this draws 0..maxCategory-2.
                // Skipping over the new value spreads the result over all other colors: with
                // maxCategory 5 and value 2, draws 0 and 1 stay as they are while 2 and 3 become 3
                // and 4.
                int randomValue = UnityEngine.Random.Range(0, StageObject._stage.Data.maxCategory - 1);
                // Between 0 to (maxCategory - 2)

                if (value == Category.None || randomValue < (int)value)
                {
                    _prevCategory = (Category)randomValue;
                }
                else
                {
                    _prevCategory = (Category)(randomValue + 1);
                }
            }

            // The field is written after _prevCategory so UpdateFrame draws the new color.
            _category = value;
            UpdateFrame();
        }
    }

    /// <summary>
    /// Writes the field directly: unlike the category setter it neither updates _prevCategory nor
    /// redraws the sprite, so the caller has to call UpdateFrame when the change should be shown.
    /// </summary>
    public void SetCategoryValue(Category cate)
    {
        _category = cate;
    }

    /// <summary>
    /// 장비착용으로 짐작됨
    /// </summary>
    public Equipment equipment
    {
        get
        {
            return _equipment;
        }
        set
        {
            _equipment = value;
        }
    }

    [SerializeField]
    private HyperCategory _hyperCategory;
    public HyperCategory hyperCategory
    {
        get
        {
            return _hyperCategory;
        }
    }

    /// <summary>
    /// 사탕과자 베이커리클로네류, 0일때 클리어. (젤리로그에서 X 위치 태우기, 초코젤리 등 어떤젤리는 죽지 않으니 해당사항 없음)
    /// isAlreadyBang 인 경우에는 자동으로 무시되고 소멸.
    /// 수정시 강제조정 가능성을 고려해야 한다.
    /// </summary>
    public static int cupCakeCountA
    {
        get { return _cupCakeCountA; }
        set { _cupCakeCountA = value; Mathf.Max(_cupCakeCountA, 0); }
    }

    public static int cupCakeCountB
    {
        get { return _cupCakeCountB; }
        set { _cupCakeCountB = value; Mathf.Max(_cupCakeCountB, 0); }
    }

    public static int cupCakeCountC
    {
        get { return _cupCakeCountC; }
        set { _cupCakeCountC = value; Mathf.Max(_cupCakeCountC, 0); }
    }

    /// <summary>
    /// True while any of the three static cupcake counters is above zero; the counters are shared
    /// by every piece on the stage.
    /// </summary>
    public static bool IsCupCakeExist
    {
        get
        {
            return cupCakeCountA + cupCakeCountB + cupCakeCountC > 0;
        }
    }

    /// <summary>
    /// Shared by all pieces. EquipCupCake raises the matching counter when countMission is set,
    /// while EnterCupCake and CopyJewelState lower it; EquipRandom compares each one with its
    /// mission target.
    /// </summary>
    private static int _cupCakeCountA;
    private static int _cupCakeCountB;
    private static int _cupCakeCountC;

    /// <summary>
    /// Reads the main sprite's own active flag, so it needs the sprite to be assigned.
    /// </summary>
    public bool IsHide
    {
        get
        {
            return !sprite.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Shows or hides the main sprite together with the hyper image and the bomb counter, warning
    /// and ignition, depending on the equipment.
    /// </summary>
    public void Hide(bool hide = true)
    {
        if (sprite == null) return;
        // Returns at once when the sprite is already in the requested state; hide=true on an
        // inactive sprite, or hide=false on an active one, changes nothing, including the bomb
        // adornments.
        if (sprite.gameObject.activeSelf != hide) return;
        sprite.gameObject.SetActive(!hide);

        if (hyperJewelImage == null)
            hyperJewelImage = GetComponentInChildren<HyperJewelImage>(true);

        if (hyperJewelImage != null)
            hyperJewelImage.Hide(hide, this);

        switch (equipment)
        {
            case Equipment.BombTurn:
                bombTurnCount.gameObject.SetActive(!hide);
                break;
            case Equipment.Bomb:

                bombTurnCount.gameObject.SetActive(!hide);

                // When shown again, the warning comes back only if the timer has reached the
                // warning threshold; hiding always removes it so the warning sprite is released
                // while the piece is hidden.
                if (!hide && _bombTimer <= ConstantValues.Bomb.TURN_BOMB_WARNING_START)
                    ShowWaring(true);

                if (hide)
                    ShowWaring(false);

                // Reactivating the ignition animator restarts its "Ignition" clip, as it stops
                // playing when its object is disabled.
                ignition.gameObject.SetActive(!hide);
                if (!hide)
                    ignition.Play("Ignition");
                break;
        }
    }

    public int _eventBlockIndex;

    /// <summary>
    /// Clips the sprite by its offset to another hold. The horizontal offset is measured in
    /// Stage.BASE_DIS_X units and the vertical one in units of the constant below, and both go to
    /// Clip as the rect origin with a 1x1 size.
    /// </summary>
    public void Clip(BaseHold clippingBaseHold)
    {
        if (hyperJewelImage != null)
            hyperJewelImage.Hide(true, this);

        float x = (clippingBaseHold.transform.position.x - base.transform.position.x) / Stage.BASE_DIS_X;
        float y = 0;
        // Holds whose state has any bit under the 0xF00 mask, or that are a Passage, shift the
        // vertical clip origin by one extra unit.
        if (((int)clippingBaseHold.baseState & 0xF00) > 0 || clippingBaseHold.baseState == BaseHoldState.Passage)
            y = 1 + ((clippingBaseHold.transform.position.y - base.transform.position.y) / 76.630005f);
        else
            y = (clippingBaseHold.transform.position.y - base.transform.position.y) / 76.630005f;
        Clip(x, y, 1, 1);
    }
    /// <summary>
    /// Restores the full sprite with a 0,0 origin; this also makes the hyper image and bomb
    /// adornments visible again through Clip.
    /// </summary>
    public void Unclip()
    {
        if (hyperJewelImage != null)
            hyperJewelImage.Hide(false, this);

        Clip(0, 0, 1, 1);
    }
    /// <summary>
    /// Sets the clip rect in the sprite's own normalized units; the bomb counter, ignition and
    /// warning follow only when the origin is exactly 0,0.
    /// </summary>
    public void Clip(float x, float y, float width, float height)
    {
        Rect rc = new Rect();
        rc.x = x;
        rc.y = y;
        rc.width = width;
        rc.height = height;
        sprite.ClipRect = rc;

        var b = false;
        if (x == 0 && y == 0) b = true;// X, Y값이 0일때 Sprite가 보인다고 한다.
        switch (equipment)
        {
            case Equipment.Bomb:
                {
                    if (bombTurnCount != null)
                        bombTurnCount.gameObject.SetActive(b);

                    if (ignition != null)
                        ignition.gameObject.SetActive(b);

                    // The warning sprite is fetched lazily from the stage object pool by prefab
                    // name; ShowWaring releases it again with RemoveSprite.
                    if (null == waringSprite)
                        waringSprite = GetSprite(PrefabNames.BlendingEffectSprite);

                    if (null != waringSprite)
                        waringSprite.gameObject.SetActive(b);
                    break;
                }
            default:
                break;
        }

    }

    /// <summary>
    /// Rebuilds the whole look from _equipment, _category and _hyperCategory. It first resets
    /// transforms, sorting orders and every attachment, then turns back on only what the current
    /// equipment needs, then picks the sprite. Almost every state change calls it, so it needs to
    /// be cheap and repeatable.
    /// </summary>
    public void UpdateFrame()
    {
        // Without these four references nothing can be drawn, so the method logs and leaves the
        // piece as it is.
        if (_sprite == null || Count == null || ignition == null || bombTurnCount == null)
        {
            Logger.LogWarning("Sprite is null.");
            return;
        }

        if (hyperJewelImage == null)
            hyperJewelImage = GetComponentInChildren<HyperJewelImage>(true);

        if (hyperCategory == HyperCategory.Normal && hyperJewelImage != null)
            hyperJewelImage.SetNormal();

        // Undoes fading, scaling and rotation left by earlier effects before the new frame is
        // chosen.
        _sprite.SetAlpha(1f);
        _sprite.gameObject.SetActive(true);
        _sprite.transform.localScale = Vector3.one;
        _sprite.transform.localRotation = Quaternion.identity;

        if (Pivot != null)
        {
            Pivot.localPosition = Vector3.zero;
            Pivot.transform.localScale = Vector3.one;
            Pivot.transform.localRotation = Quaternion.identity;
        }

        if (rotationPivot != null)
        {
            rotationPivot.localPosition = Vector3.zero;
            rotationPivot.transform.localScale = Vector3.one;
            rotationPivot.transform.localRotation = Quaternion.identity;
        }

        int idx = (int)_category + 1;
        if (_category == Category.Random)
            idx--;

        // reset
        if (_equipment != Equipment.Bomb)
        {
            // Bomb pieces keep their counter and ignition across redraws; every other equipment
            // has them hidden, their sorting order reset and the warning removed.
            bombTurnCount.gameObject.SetActive(false);
            bombTurnCount.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BombTurnCount;
            ignition.gameObject.SetActive(false);
            ShowWaring(false);
        }

        // Count text, background and overlay start hidden for every equipment; no case below turns
        // them back on.
        Count.gameObject.SetActive(false);
        _jewelBG.gameObject.transform.localPosition = Vector3.zero;
        _jewelBG.gameObject.SetActive(false);
        _jewelBG.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockBg;
        _overrayAttachment.gameObject.SetActive(false);

        // Clips from the tk2d animator and the JewelAnimator are stopped so the new frame is not
        // overwritten by an animation still running.
        if (_spriteAnimator.Playing)
            _spriteAnimator.Stop();

        if (jewelAnimator != null)
            jewelAnimator.Stop();

        _sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockImage;
        switch (equipment)
        {
            // Hyper pieces draw at the HyperCategory sorting order instead of the block image
            // order.
            case Equipment.Hyper:
                _sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.HyperCategory;
                switch (_hyperCategory)
                {
                    case HyperCategory.FourAsc:
                    case HyperCategory.FourDsc:
                    case HyperCategory.FourDia:
                    case HyperCategory.FourVrt:
                        {
                            break;
                        }
                    default:
                        {
                            switch (_hyperCategory)
                            {
                                case HyperCategory.I:
                                    _prevCategory = _category;
                                    _category = Category.None;
                                    break;
                                case HyperCategory.P:
                                    break;
                            }
                            break;
                        }
                }
                // The rainbow-made-hyper flag is cleared once the hyper frame has been drawn.
                if (_rainbowMakeHyper)
                {
                    _rainbowMakeHyper = false;
                }
                break;
            case Equipment.Bomb:
                bombTurnCount.gameObject.SetActive(true);
                ignition.gameObject.SetActive(true);
                break;
            // A bomb turn piece also turns on the counter's parent object, as its "+N" text hangs
            // under it.
            case Equipment.BombTurn:
                bombTurnCount.transform.parent.gameObject.SetActive(true);
                bombTurnCount.gameObject.SetActive(true);
                break;
            case Equipment.Baram:
                _sprite.SetSprite(SpriteNames.Block.RockBody);
                break;
            case Equipment.Chameleon:
                _sprite.SetJewelSprite(SpriteNames.Block.StarPrefix, category);
                break;
            case Equipment.EventBlock:
                break;
            case Equipment.EventContentsBlock:
                {
                    break;
                }
        }
        // The final sprite is chosen from equipment, color and hyper category together. The cases
        // above only set sorting and attachments, or a first sprite that this call can replace.
        _sprite.SetSpriteFromJewel(equipment, _category, _hyperCategory);

        // Second pass for non-bomb pieces, so nothing the equipment switch turned on is left
        // visible.
        if (equipment != Equipment.Bomb)
        {
            bombTurnCount.gameObject.SetActive(false);
            ShowWaring(false);
            ignition.gameObject.SetActive(false);
        }

        ApplyBlockEffect();

        // Restarts the idle scaling loop that the animator applies to special blocks.
        if (jewelAnimator != null)
            jewelAnimator.LoopScalingOnSpecialBlock();
    }

    public void ApplyBlockEffect()
    {

    }

    /// <summary>
    /// 판 생성시 무지개 젤리 여부를 판단하여 처리할 수 있도록 한다.
    /// </summary>
    public bool SetRainbowFrame()
    {
        // True for colors 0 to 6. A bomb piece in that range also gets its count, warning and
        // ignition hidden; out-of-range colors return false with nothing changed.
        if ((int)category >= 0 && (int)category <= 6)
        {
            if (hasBomb)
            {
                Count.gameObject.SetActive(false);
                ShowWaring(false);
                ignition.gameObject.SetActive(false);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Shows the piece as the sprite of the given hyper kind. UpdateFrame runs first so the sprite
    /// is then replaced on a freshly reset frame.
    /// </summary>
    public void SetAsHyperClearTarget(HyperCategory hyperCategory)
    {
        UpdateFrame();
        var spriteName = string.Empty;
        switch (hyperCategory)
        {
            case HyperCategory.Four:
                spriteName = SpriteNames.Block.DefaultRocket;
                break;
            case HyperCategory.I:
                spriteName = SpriteNames.Block.Rainbow;
                break;
            case HyperCategory.BoomBall:
                spriteName = SpriteNames.Block.DefaultBoomBall;
                break;
            case HyperCategory.TargetBall:
                spriteName = SpriteNames.Block.DefaultTargetBall;
                break;
        }

        // Only Four, I, BoomBall and TargetBall set a name; whenever the collection returns a
        // negative id for the name, the method logs and returns before touching the sprite or
        // _hyperCategory.
        if (0 > _sprite.Collection.GetSpriteIdByName(spriteName))
        {
            Logger.LogError("[Jewel/SetAsHyperClearTarget]not found main sprite - " + spriteName);
            return;
        }

        _sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockImage;
        // The count text goes two orders above the sprite so it stays visible over it.
        Count.SetSortingOrderWithDecorations(_sprite.SortingOrder + 2);
        _sprite.SetSprite(spriteName);
        _hyperCategory = hyperCategory;
    }
    public void AddRandomCount()
    {
    }

    /// <summary>
    /// Clears all game state and hands the object back to the pool. The stage callbacks are removed
    /// first, so a pooled piece no longer counts down or changes color on turn events.
    /// </summary>
    public void Remove()
    {
        StageObject._stage.RemoveBombStartAction(BombOnTurn);
        StageObject._stage.RemoveBombEndAction(BombEndTurn);
        StageObject._stage.RemoveEndAction(ChameleonEndTurn);
        _category = Category.None;
        _prevCategory = Category.None;
        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;
        _movement = Movement.None;
        _moveDirection = LPDirection.None;

        isAlreadyBang = false;
        ignoreEndTurn = false;
        _bombTimer = 0;
        jewelBombTurn = 0;
        // UpdateFrame runs while the state is cleared, so the pooled object carries the plain
        // frame.
        UpdateFrame();
        _x = _y = -1;
        // The hold is only emptied when it still points at this piece; after Exchange or
        // SetBaseHold it can already belong to another one, which must stay.
        if (_basehold && _basehold.jewel == this)
        {
            _basehold.jewel = null;
        }
        _basehold = null;

        // Last step; after this the object belongs to the pool and should not be used until it is
        // placed again.
        flyweights.Release(this);
    }

    /// <summary>
    /// ObjectPool가 해제됬다면, 오브젝트 초기화를 위해 호출하도록 되어있다.
    /// </summary>
    public void Unload()
    {
        // Full reset for reuse: hint, clipping, tweens, pivots, sorting orders and effects are put
        // back, then Remove clears game state and releases the object, and finally the GameObject
        // is disabled. NormalBreak, RemoveHyper, EnterCupCake and the SetBaseHold/Load takeovers
        // reach pooling through here.
        StopHint();
        Unclip();
        sprite.gameObject.SetActive(true);
        LeanTween.cancel(sprite.gameObject);

        if (hyperJewelImage == null)
            hyperJewelImage = GetComponentInChildren<HyperJewelImage>(true);

        if (hyperJewelImage != null)
            hyperJewelImage.SetNormal();

        _sprite.SetAlpha(1f);

        if (Pivot != null)
        {
            Pivot.localPosition = Vector3.zero;
            Pivot.transform.localScale = Vector3.one;
        }

        if (rotationPivot != null)
        {
            rotationPivot.localPosition = Vector3.zero;
            rotationPivot.transform.localScale = Vector3.one;
            rotationPivot.transform.localRotation = Quaternion.identity;
        }

        _count.transform.localEulerAngles = Vector3.zero;
        _sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockImage;
        _count.SortingOrder = ConstantValues.SpriteSortingOrder.Block.CountText;
        _jewelBG.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockBg;
        _bombTurnCount.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BombTurnCount;
        _overrayAttachment.gameObject.SetActive(false);

        if (_spriteAnimator.Playing)
            _spriteAnimator.Stop();

        // Every tween linked through LinkTween is cancelled by id so no callback runs on the
        // recycled object.
        if (_tweenDescriptorTable.Count > 0)
        {
            // Cancel tween
            foreach (int keyOfDescriptor in _tweenDescriptorTable.Keys)
                LeanTween.cancel(keyOfDescriptor);

            _tweenDescriptorTable.Clear();
        }

        if (_jewelEffectCanceller != null)
        {
            _jewelEffectCanceller();
            _jewelEffectCanceller = null;
        }
        // Remove runs after the visual reset because it calls UpdateFrame and releases the object
        // to the pool.
        Remove();

        RemoveAllObject();
        breakIHyper = false;

        if (jewelAnimator != null)
            jewelAnimator.Stop();

        // The object is disabled last, after the pool release inside Remove.
        gameObject.SetActive(false);
    }

    #endregion

    #region Matchable
    [SerializeField]
    private Movement _movement;
    /// <summary>
    /// Movement is a flag set; swapping adds or removes only the Swapping bit, while Falling,
    /// Sliding, HoleIn and HoleOut replace the whole value.
    /// </summary>
    public Movement movement { get { return _movement; } set { _movement = value; } }
    public LPDirection moveDirection { get { return _moveDirection; } set { _moveDirection = value; } }
    private float _landingTime;
    public float landingTime { get { return _landingTime; } }
    /// <summary>
    /// Starting a swap clears _landingTime; ending one stamps it with Time.time, so landingTime
    /// reads 0 during a swap and the end time of the last swap afterwards.
    /// </summary>
    public bool swapping
    {
        get
        {
            return (_movement & Movement.Swapping) == Movement.Swapping;
        }
        set
        {
            if (value)
            {
                _movement = _movement | Movement.Swapping;
                _landingTime = 0;
            }
            else
            {
                _movement = _movement & ~Movement.Swapping;
                _landingTime = Time.time;
            }
        }
    }
    /// <summary>
    /// Sets falling straight down; GetDelta moves such a piece along its y axis only.
    /// </summary>
    public void Falling()
    {
        _movement = Movement.Falling;
        _moveDirection = LPDirection.South;
    }
    /// <summary>
    /// Sliding reuses the Falling movement and only changes the direction; GetDelta treats
    /// SouthEast and SouthWest as diagonal moves.
    /// </summary>
    public void Sliding(LPDirection direction)
    {
        _movement = Movement.Falling;
        _moveDirection = direction;
    }
    /// <summary>
    /// HoleIn and HoleOut keep the direction South and only change the movement kind.
    /// </summary>
    public void HoleIn()
    {
        _movement = Movement.HoleIn;
        _moveDirection = LPDirection.South;
    }
    public void HoleOut()
    {
        _movement = Movement.HoleOut;
        _moveDirection = LPDirection.South;
    }

    /// <summary>
    /// 해당 베이스홀드로 이동해와도 된다
    /// </summary>
    public bool available
    {
        // Depends entirely on the current hold, so it needs a hold assigned; pooled pieces have
        // none after Remove.
        get
        {
            return basehold.isMap;
        }
    }

    public bool IsHyper
    {
        get { return hyperCategory != HyperCategory.Normal; }
    }

    /// <summary>
    /// True for the three cupcake equipments; IsNotEffectedByHoney and isChangeable build on the
    /// same three values.
    /// </summary>
    public bool IsCupCake
    {
        get { return _equipment == Equipment.CupCake1 || _equipment == Equipment.CupCake2 || _equipment == Equipment.CupCake3; }
    }

    public bool IsMistery
    {
        get { return _equipment == Equipment.Mistery; }
    }

    /// <summary>
    /// True for cupcakes, Baram and both event block kinds.
    /// </summary>
    public bool IsNotEffectedByHoney
    {
        get { return IsCupCake || _equipment == Equipment.Baram || _equipment == Equipment.EventBlock || _equipment == Equipment.EventContentsBlock; }
    }

    /// <summary>
    /// 움직일 수 있는 상황이 됨, basehold.isSwapable == false 라면 움직일 수 없다.
    /// </summary>
    public bool IsMovable
    {
        // Needs the piece to be at rest and its hold to allow swapping; either one failing blocks
        // the move.
        get
        {
            return (_movement == Movement.None) && basehold.isSwapable;
        }
    }

    public bool isMoving
    {
        get { return _movement != Movement.None; }
    }
    public bool IsMatchable
    {
        get { return _movement == Movement.None && (category != Category.None || _hyperCategory == HyperCategory.I || _hyperCategory == HyperCategory.P) && basehold.isMatchable; }
    }
    /// <summary>
    /// 강제조정
    /// </summary>
    public bool IsPickable
    {
        get { return _movement == Movement.None; }
    }
    /// <summary>
    /// True only for plain, rainbow and mystery pieces.
    /// </summary>
    public bool isRefreshable
    {
        get
        {
            return equipment == Equipment.None || equipment == Equipment.Chameleon || equipment == Equipment.Mistery;
        }
    }
    /// <summary>
    /// False for cupcakes, Baram and both event block kinds; any other equipment allows a change.
    /// </summary>
    public bool isChangeable
    {
        get { return equipment != Equipment.CupCake1 && equipment != Equipment.CupCake2 && equipment != Equipment.CupCake3 && equipment != Equipment.Baram && equipment != Equipment.EventBlock && equipment != Equipment.EventContentsBlock; }
    }
    public bool IsEventBlock { get { return equipment == Equipment.EventBlock; } }
    #endregion
    // 베이스홀드의 좌표로 수정
    public void SetBaseHold(BaseHold bh)
    {
        _x = bh.posX;
        _y = bh.posY;
        _basehold = bh;
        // A different piece already on the target hold is recycled with Unload before this one
        // takes the hold, so a hold never points at two pieces.
        if (_basehold.jewel && _basehold.jewel != this)
        {
            _basehold.jewel.Unload();
            _basehold.jewel = null;
        }
        _basehold.jewel = this;
        // The piece is parented to the hold's platform, not the hold itself, unlike
        // MappingBaseHoldOnlyPoint.
        transform.parent = _basehold._platform;
    }

    /// <summary>
    /// Places the piece at board cell x, y: it takes the hold from the stage's two-level hold
    /// array, recycles a different occupant, runs OnInit and parents to the platform. Coordinates
    /// that fail the length check are only logged and the piece stays where it was.
    /// </summary>
    public void Load(int x, int y)
    {
        if (StageObject._stage.baseholds.Length > x && StageObject._stage.baseholds[x].Length > y)
        {
            _x = x; _y = y;
            _basehold = StageObject._stage.baseholds[_x][_y];
            if (_basehold.jewel && _basehold.jewel != this)
            {
                _basehold.jewel.Unload();
                _basehold.jewel = null;
            }
            _basehold.jewel = this;
            OnInit();
            transform.parent = _basehold._platform;
        }
        else
        {
            Logger.LogError("unable to allocate the jewel. x = " + x + ", y = " + y);
        }

        // The animator is created even when placement failed, so Animator users get an object
        // either way.
        if (jewelAnimator == null)
            jewelAnimator = new JewelAnimator(this, _animation, bodyAnimation);

    }

    /// <summary>
    /// Clears isAlreadyBang left over from the pool and resets the hold's special target state, so
    /// a reused piece can bang again.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        isAlreadyBang = false;

        //Target 여부를 발판이 가지고 있는 게 좋겠다.
        basehold.InitSpecialTargeted();
    }

    // 베이스홀드의 좌표로 수정 + 몸체 이동 모션 제거
    // basehold와 관계없이 baseholds와 매핑이 필요할 때 호출
    public void MappingBaseHoldOnlyPoint(BaseHold bh)
    {
        // Sets coordinates and the hold reference without writing the hold's jewel field, so the
        // hold does not know about this piece. The piece is parented to the hold's own transform
        // and snapped to its origin, which drops any movement offset.
        _x = bh.posX;
        _y = bh.posY;
        _basehold = bh;
        transform.parent = bh.transform;
        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Moves the piece onto the hold at x, y without recycling a piece already there and without
    /// OnInit. The hold's jewel field is simply overwritten, and the old hold is not cleared.
    /// </summary>
    public void Convey(int x, int y)
    {
        if (StageObject._stage.baseholds.Length > x && StageObject._stage.baseholds[x].Length > y)
        {
            _x = x; _y = y;
            _basehold = StageObject._stage.baseholds[_x][_y];
            _basehold.jewel = this;
            transform.parent = _basehold._platform;
        }
        else
        {
            Logger.LogError("unable to allocate the jewel. x = " + x + ", y = " + y);
        }
    }

    public void OnFocusIn()
    {

    }

    public void OnFocusOut()
    {

    }
    #region Neighbor
    /// <summary>
    /// True when any of the six directions leads to j.
    /// </summary>
    public bool IsNeighbor(Jewel j)
    {
        return GetNeighborDir(j) != LPDirection.None;
    }
    /// <summary>
    /// Tests directions 0 to 5 in order and returns the first one whose neighbor is j. For a null
    /// j, this is the first direction whose cell holds no piece.
    /// </summary>
    public LPDirection GetNeighborDir(Jewel j)
    {
        for (int i = 0; i <= 5; i++)
        {
            Jewel n = GetDirection((LPDirection)i);
            if (n == j)
                return (LPDirection)i;
        }
        return LPDirection.None;
    }
    /// <summary>
    /// Moves a copy of the coordinates one step with Stage.Coordinate and reads the stage indexer,
    /// so the result can be null for an empty or off-board cell, depending on the indexer.
    /// </summary>
    public Jewel GetDirection(LPDirection dir)
    {
        var x = this.x;
        var y = this.y;
        Stage.Coordinate(dir, ref x, ref y);
        return StageObject._stage[x, y];
    }

    /// <summary>
    /// Array index equals direction value, so neighbors[(int)dir] is the piece in that direction,
    /// possibly null.
    /// </summary>
    public Jewel[] CollectNeighbors()
    {
        Jewel[] neighbors = new Jewel[6];
        for (int i = 0; i < neighbors.Length; ++i)
            neighbors[i] = GetDirection((LPDirection)i);

        return neighbors;
    }
    /// <summary>
    /// Lazy: GetDirection runs only as the result is enumerated, and a null dirs yields nothing.
    /// </summary>
    public IEnumerable<Jewel> EnumerateNeighbors(IEnumerable<LPDirection> dirs)
    {
        // no check
        if (dirs != null)
        {
            foreach (var d in dirs)
                yield return GetDirection(d);
        }
    }

    /// <summary>
    /// padding(임시) 구조체와 상호 교환 가능하도록 implicit 함수를 정의하였음.
    /// </summary>
    /// <remarks>
    /// null 아님을 보장, x, y값이 Stage에 유효하지 않을 수 있음
    /// </remarks>
    public struct Offset
    {
        /// <summary>
        /// Plain grid coordinates; a null piece converts to -1, -1.
        /// </summary>
        public int x;
        public int y;

        /// <summary>
        /// 범위 벗어나도 오류 발생하지 않음을 보장
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public Offset GetDirection(LPDirection dir)
        {
            // Same stepping as Jewel.GetDirection, but it returns coordinates only and reads no
            // board state.
            var x = this.x;
            var y = this.y;
            Stage.Coordinate(dir, ref x, ref y);
            Offset newOffset;
            newOffset.x = x;
            newOffset.y = y;
            return newOffset;
        }

        /// <summary>
        /// Checks both coordinates against the hold array bounds, column by column, since rows can
        /// differ in length.
        /// </summary>
        public bool isValid
        {
            get
            {
                return x >= 0 && x < StageObject._stage.baseholds.Length && y >= 0 && y < StageObject._stage.baseholds[x].Length;
            }
        }

        /// <summary>
        /// Reads the stage indexer without a bounds check, so isValid is the one to test first.
        /// </summary>
        public bool isEmpty
        {
            get
            {
                return StageObject._stage[x, y] == null;
            }
        }

        /// <summary>
        /// Implicit lookups of the piece and the hold at these coordinates; the hold lookup passes
        /// false as its third argument.
        /// </summary>
        public static implicit operator Jewel(Offset offset)
        {
            return StageObject._stage[offset.x, offset.y];
        }
        public static implicit operator BaseHold(Offset offset)
        {
            return StageObject._stage.GetBaseHold(offset.x, offset.y, false);
        }

        /// <summary>
        /// Null 될 수 있음
        /// </summary>
        public Jewel[] CollectNeighbors()
        {
            // GetDirection returns Offset values, which the implicit conversion turns into the
            // pieces on those cells, so entries can be null.
            Jewel[] neighbors = new Jewel[6];
            for (int i = 0; i < 6; ++i)
                neighbors[i] = GetDirection((LPDirection)i);

            return neighbors;
        }
    }
    #endregion

    #region Exchange
    /// <summary>
    /// Maps each of the six directions to its reverse; any other value, None included, is logged
    /// and returns None.
    /// </summary>
    public static LPDirection GetOpponent(LPDirection dir)
    {
        switch (dir)
        {
            case LPDirection.North: return LPDirection.South;
            case LPDirection.NorthWest: return LPDirection.SouthEast;
            case LPDirection.NorthEast: return LPDirection.SouthWest;
            case LPDirection.SouthWest: return LPDirection.NorthEast;
            case LPDirection.SouthEast: return LPDirection.NorthWest;
            case LPDirection.South: return LPDirection.North;
        }

        Logger.LogError("invalid LPDirection");
        return LPDirection.None;
    }

    static void Swap<T>(ref T lhs, ref T rhs)
    {
        T tmp = lhs;
        lhs = rhs;
        rhs = tmp;
    }

    /// <summary>
    /// Swaps two pieces' places: coordinates, hold references and parents. Both pieces need a hold;
    /// otherwise nothing changes.
    /// </summary>
    public void Exchange(Jewel j)
    {
        if (_basehold == null || j._basehold == null) return;

        Swap(ref _x, ref j._x);
        Swap(ref _y, ref j._y);

        // Each hold is pointed at its new piece before the hold references are swapped; after the
        // swap, _basehold already means the other hold.
        _basehold.jewel = j;
        j._basehold.jewel = this;
        Swap(ref _basehold, ref j._basehold);

        transform.parent = _basehold._platform;
        j.transform.parent = j._basehold._platform;
    }

    /// <summary>
    /// A null or destroyed piece (Unity's bool test) gives -1, -1, which isValid reports as
    /// invalid.
    /// </summary>
    public static implicit operator Offset(Jewel j)
    {
        Offset offset;
        if (j)
        {
            offset.x = j.x;
            offset.y = j.y;
        }
        else
        {
            offset.x = offset.y = -1;
        }
        return offset;
    }
    #endregion

    #region Write & Read
    /// <summary>
    /// Stores color and equipment as enum names, with one extra key for Bomb ("bomb"), BombTurn
    /// ("bombTurn") or Hyper ("hyperCategory"). Read parses the same keys.
    /// </summary>
    public Dictionary<string, object> Write()
    {
        var output = new Dictionary<string, object>();
        output["category"] = Enum.GetName(typeof(Category), _category);
        output["equipment"] = Enum.GetName(typeof(Equipment), _equipment);
        if (_equipment == Equipment.Bomb)
        {
            output["bomb"] = _bombTimer;
        }
        else if (_equipment == Equipment.BombTurn)
        {
            output["bombTurn"] = _jewelBombTurn;
        }
        else if (_equipment == Equipment.Hyper)
        {
            output["hyperCategory"] = Enum.GetName(typeof(HyperCategory), _hyperCategory);
        }
        return output;
    }
    /// <summary>
    /// Restores state written by Write. The color goes through the category setter, so
    /// _prevCategory is refreshed and the frame redrawn; equipment values the switch does not list
    /// leave the equipment as it is.
    /// </summary>
    public void Read(Dictionary<string, object> dict)
    {
        category = (Category)EnumHelper.Parse(typeof(Category), (string)dict["category"]);
        var equip = (Equipment)EnumHelper.Parse(typeof(Equipment), (string)dict["equipment"]);
        switch (equip)
        {
            case Equipment.Bomb:
                // The bomb value is unboxed as a long before narrowing, so the dictionary must
                // hold a boxed long here; the bomb turn value goes through Convert and accepts any
                // convertible number.
                EquipBomb((int)(long)dict["bomb"]);
                break;
            case Equipment.BombTurn:
                EquipBombTurn(System.Convert.ToInt32(dict["bombTurn"]));
                break;
            case Equipment.Hyper:
                var hyperCategory = (HyperCategory)EnumHelper.Parse(typeof(HyperCategory), (string)dict["hyperCategory"]);
                EquipHyper(hyperCategory);
                break;
            case Equipment.CupCake1:
                EquipCupCake(Equipment.CupCake1);
                break;
            case Equipment.CupCake2:
                EquipCupCake(Equipment.CupCake2);
                break;
            case Equipment.CupCake3:
                EquipCupCake(Equipment.CupCake3);
                break;
            case Equipment.Baram:
                EquipBaram();
                break;
            case Equipment.Mistery:
                EquipMistery();
                break;
            case Equipment.Chameleon:
                EquipChameleon();
                break;
        }
    }
    #endregion

    #region Clipping
    /// <summary>
    /// Applies the hold's clipping state: Hiding hides and unclips, Clipping shows and clips
    /// against the hold only while the piece is moving, and anything else, including having no
    /// hold, shows it unclipped.
    /// </summary>
    public void UpdateClippingInfo()
    {
        ClippingState clippingState = ClippingState.None;
        if (basehold != null)
            clippingState = basehold._clippingState;

        switch (clippingState)
        {
            case ClippingState.Hiding:
                Hide(true);
                Unclip();
                break;
            case ClippingState.Clipping:
                Hide(false);
                if (isMoving)
                    Clip(basehold);
                else
                    Unclip();
                break;
            default:
                Hide(false);
                Unclip();
                break;
        }
    }

    /// <summary>
    /// The transform that hyper rotation effects should turn, which is rotationPivot.
    /// </summary>
    public Transform HyperRotation()
    {
        return rotationPivot;
    }
    #endregion

    // 속도, 포지션 제어기
    #region Speed & Position
    public float elapsed { get { return Time.time - _started; } }
    /// <summary>
    /// Vertical speed used while falling; negative values move the piece down. Stop resets it to
    /// zero.
    /// </summary>
    [SerializeField]
    private float _speed;
    public float speed { get { return _speed; } set { _speed = value; } }
    private float _started;
    public void Stop()
    {
        _speed = 0;
    }
    /// <summary>
    /// Downward acceleration applied by UpdateSpeed, scaled there by 1.2.
    /// </summary>
    private const float GRAVITY = 1844.28f;
    /// <summary>
    /// 돌이 굴러왔으니 무게에 따라 더욱 굴러오겠지만, 여기에서는 일정한 기울기로 누적 굴러온다고 가정한다.
    /// 겉으로 보기에는 로봇팔같기도 하니까...
    /// </summary>
    public float UpdateSpeed(float tick)
    {
        // Speed drops by tick * GRAVITY * 1.2 each call and is capped at -1600: a 0.02 tick takes
        // 44.26272 off. It stays capped until Stop resets it.
        _speed += tick * -GRAVITY * 1.2f;
        if (_speed < -1600) _speed = -1600;
        return _speed;
    }
    /// <summary>
    /// Stage Offset 의 비율계산으로 처리
    /// </summary>
    public Vector3 GetDelta(float distance)
    {
        // Returns the new local position after moving distance along the current direction. South
        // adds distance to y, so a negative distance moves down; directions the switch does not
        // list return the position unchanged.
        var downPos = transform.localPosition;
        Vector3 ret = downPos;
        // 방향처리: 도착지 방향에 따라 바뀌어야 한다.
        switch (_moveDirection)
        {
            case LPDirection.South:
                ret.y += distance;
                break;
            case LPDirection.SouthEast:
            case LPDirection.SouthWest:
                {
                    // Diagonal slides move along the line from the local origin to the current
                    // position, scaled by Stage.SLIDE_CORRECT, with z flattened to 0; a piece
                    // already at the origin gets a zero vector and does not move.
                    Vector2 delta = downPos - Vector3.zero;
                    Vector2 deltaVector = delta.normalized * distance * Stage.SLIDE_CORRECT;
                    ret.y += deltaVector.y;
                    ret.x += deltaVector.x;
                    ret.z = 0;
                    break;
                }
        }
        return ret;
    }

    /// <summary>
    /// Ends a move: the piece becomes movable again, the cupcake animation restarts, the piece is
    /// listed among this turn's fallen blocks and the landing animation plays.
    /// </summary>
    public void Arrived()
    {
        movement = Movement.None;
        this.PlaySpriteAnimator();
        StageObject._stage.judge.falledBlockInThisTurn.Add(this);
        if (jewelAnimator != null)
            jewelAnimator.Land();
    }

    /// <summary>
    /// Only CupCake1 has an animator clip to restart on landing.
    /// </summary>
    public void PlaySpriteAnimator()
    {
        switch (equipment)
        {
            case Equipment.CupCake1:
                if (this.spriteAnimator != null)
                {
                    this.spriteAnimator.Play(SpriteNames.Block.UFO);
                }
                break;
        }
    }

    #endregion

    #region GRAPHIC
    /// <summary>
    /// Moves the piece by moveDir * amount over time with the surprised sprite, then returns it to
    /// its starting world position over 0.2 seconds while the normal sprite comes back.
    /// </summary>
    public void KnockbackEffect(Vector3 moveDir, int amount, float time)
    {
        Vector3 oriPosition = this.transform.position;

        SetSurpriseSprite();

        LeanTween.move(this.gameObject, this.transform.position + moveDir * amount, time).setOnComplete(() =>
        {
            LeanTween.move(this.gameObject, oriPosition, 0.2f);
            _sprite.SetSpriteFromJewel(this);
        });
    }

    /// <summary>
    /// Only plain pieces switch to the surprised sprite; equipped pieces keep their look.
    /// </summary>
    public void SetSurpriseSprite()
    {
        if (equipment == Equipment.None)
            _sprite.SetJewelSurpriseSprite(this);
    }

    public void SetDefaultSprite()
    {
        _sprite.SetSpriteFromJewel(this);
    }

    #endregion

    #region 스페취룰
    /// <summary>
    /// 허락된 카테고리 내에서 난수를 구한다. 
    /// </summary>
    /// <remarks>
    /// maxCategory 값은 최대 색상수와 동일한 값으로 레벨 데이터에서 모든 젤리 다섯종류를
    /// 투입시키지 않는 한 다섯번째 색이 나오지않는다. 게다가 maxCategory 값이 3, 4, 5에
    /// 불과하니까... 참고로 maxCategory 에 대해서 none 색이 샘플로 선택될 수 있다.
    /// 게다가 기본값 0과 Random 이 빠져있으므로, 간소해보이는 알고리즘일 수 밖에 없다.
    /// </remarks>
    private Category RandomizeCategory()
    {
        // Colors come from the stage's own random pick.
        return StageObject._stage.GetRandomJewel();
    }

    /// <summary>
    /// 허락된 하이퍼 카테고리 내에서 난수를 구한다.
    /// </summary>
    private void RandomizeHyperCategory(ref HyperCategory c)
    {
        // Turns a generic hyper kind into a concrete one: Four gives one of three rockets, FourDia
        // one of two, Five gives BoomBall, AllRandom one of six kinds, and MagicWand a kind
        // different from the current one. Values not listed pass through as they are.
        switch (c)
        {
            // 4개짜리는 '가로', '세로', '대각선' 중 하나
            case HyperCategory.Four:
                {
                    var fourCategories =
                        new[]{
                            HyperCategory.FourAsc,
                            HyperCategory.FourDsc,
                            HyperCategory.FourVrt
                        };
                    c = fourCategories[UnityEngine.Random.Range(0, fourCategories.Length)];
                    break;
                }
            // 대각선도 4개짜리는 '가로', '세로' 중 하나. 랜덤이지 일정치가 아니다
            case HyperCategory.FourDia:
                {
                    var fourCategories =
                        new[]{
                            HyperCategory.FourAsc,
                            HyperCategory.FourDsc
                        };
                    c = fourCategories[UnityEngine.Random.Range(0, fourCategories.Length)];
                    break;
                }
            // 5개짜리는 '별사탕'
            case HyperCategory.Five:
                {
                    var fiveCategories =
                        new[]{
                            HyperCategory.BoomBall
                        };
                    c = fiveCategories[UnityEngine.Random.Range(0, fiveCategories.Length)];
                    break;
                }

            // 6개짜리는 6개짜리 중 하나
            case HyperCategory.AllRandom:
                {
                    var hyperCategories =
                        new[]{
                            HyperCategory.FourAsc,
                            HyperCategory.FourDsc,
                            HyperCategory.FourVrt,
                            HyperCategory.I,
                            HyperCategory.TargetBall,
                            HyperCategory.BoomBall
                        };
                    c = hyperCategories[UnityEngine.Random.Range(0, hyperCategories.Length)];
                    break;
                }

            case HyperCategory.MagicWand:
                {
                    if (UnityEngine.Random.Range(1, 101) <= 10 && _hyperCategory != HyperCategory.I)
                    {
                        c = HyperCategory.I;
                    }
                    else
                    {
                        var hyperCategories = (HyperCategory[])null;

                        switch (_hyperCategory)
                        {
                            case HyperCategory.FourAsc:
                                {
                                    hyperCategories = new[] { HyperCategory.FourDsc, HyperCategory.FourVrt, HyperCategory.TargetBall, HyperCategory.BoomBall };
                                    break;
                                }
                            case HyperCategory.FourDsc:
                                {
                                    hyperCategories = new[] { HyperCategory.FourAsc, HyperCategory.FourVrt, HyperCategory.TargetBall, HyperCategory.BoomBall };
                                    break;
                                }
                            case HyperCategory.FourVrt:
                                {
                                    hyperCategories = new[] { HyperCategory.FourAsc, HyperCategory.FourDsc, HyperCategory.TargetBall, HyperCategory.BoomBall };
                                    break;
                                }
                            case HyperCategory.BoomBall:
                                {
                                    hyperCategories = new[] { HyperCategory.FourAsc, HyperCategory.FourDsc, HyperCategory.FourVrt, HyperCategory.TargetBall };
                                    break;
                                }
                            case HyperCategory.TargetBall:
                                {
                                    hyperCategories = new[] { HyperCategory.FourAsc, HyperCategory.FourDsc, HyperCategory.FourVrt, HyperCategory.BoomBall };
                                    break;
                                }
                            default:
                                {
                                    hyperCategories =
                                        new[]{
                                            HyperCategory.FourAsc,
                                            HyperCategory.FourDsc,
                                            HyperCategory.FourVrt,
                                            HyperCategory.TargetBall,
                                            HyperCategory.BoomBall
                                        };
                                    break;
                                }
                        }
                        // Each list leaves out the current kind, so a wand never keeps a rocket or
                        // ball as it is; other current kinds pick from all five.
                        c = hyperCategories[UnityEngine.Random.Range(0, hyperCategories.Length)];
                    }

                    break;
                }

            // P is kept as P; EquipHyper also skips the random color for P.
            case HyperCategory.P:
                {
                    c = HyperCategory.P;
                    break;
                }
        }
    }
    #endregion

    #region GRAPHIC - GravityLight
    /// <summary>
    /// A light object paired with the world position it starts from.
    /// </summary>
    private struct GravityLight
    {
        public Transform transform;
        public Vector3 begin;
    }

    /// <summary>
    /// Waits one frame, then moves every light from its start toward this piece over duration
    /// seconds by linear interpolation, and releases each light object to the pool at the end.
    /// </summary>
    private System.Collections.IEnumerator _AnimateGravityLight(List<GravityLight> lights, HyperCategory c, float duration)
    {
        // 다음프레임도 반며 하이퍼 부터 그립니당. 한 프레임 쉬고 반환하면 하이퍼가 다 그려져요.
        yield return null;
        var started = Time.time;
        float elapsed;
        while ((elapsed = Time.time - started) < duration)
        {
            foreach (var pair in lights)
                pair.transform.position = Vector3.Lerp(pair.begin, base.transform.position, elapsed / duration);
            yield return null;
        }
        // Release happens after the loop, so lights stay alive while they travel.
        foreach (var pair in lights)
            flyweights.Release(pair.transform.gameObject);
    }

    #endregion

    #region 이동제어, 코인마이닝

    /// <summary>
    /// 베이커리에서 코인채굴시 이것을 이용해야 한다.
    /// </summary>
    public void CopyJewelState(Jewel original)
    {
        // Copies color, fall speed, local position and equipment from another piece. Equipment is
        // reapplied through the Equip methods, which also redraw and register callbacks.
        category = original.category;
        _speed = original._speed;
        transform.localPosition = original.transform.localPosition;

        switch (original._equipment)
        {
            case Equipment.Bomb:
                EquipBomb(original.bombTimer);
                break;
            case Equipment.BombTurn:
                EquipBombTurn(original.jewelBombTurn);
                break;
            case Equipment.Hyper:
                EquipHyper(original._hyperCategory);
                break;
            case Equipment.CupCake1:
                // The counter is lowered before EquipCupCake raises it again, so the copy leaves
                // the mission count unchanged.
                cupCakeCountA--;
                EquipCupCake(Equipment.CupCake1);
                break;
            case Equipment.CupCake2:
                cupCakeCountB--;
                EquipCupCake(Equipment.CupCake2);
                break;
            case Equipment.CupCake3:
                cupCakeCountC--;
                EquipCupCake(Equipment.CupCake3);
                break;
            case Equipment.Baram:
                EquipBaram();
                break;
            case Equipment.Mistery:
                EquipMistery();
                break;
            case Equipment.Chameleon:
                EquipChameleon();
                break;
            case Equipment.EventBlock:
                EquipEventBlock();
                break;
            case Equipment.EventContentsBlock:
                EquipEventContentsBlock();
                break;
        }
    }
    #endregion

    #region Hyper and Combi
    /// <summary>
    /// 하이퍼 젤리들의 조합시 폭발 후에 다음 젤리 연출을 바로 진행하지 않기 위해 대기시점으로 변경하는 변수
    /// </summary>
    public bool hyperCombiSound
    {
        // Reset by HyperBang once a hyper piece has burst.
        get { return _hyperCombiSound; }
        set { _hyperCombiSound = value; }
    }

    private bool _hyperCombiSound;

    /// <summary>
    /// 무지개 파티클 조합시 대기밖에서 처리 void Update()에서 처리 >> OnEndTurn() 에서 처리하도록
    /// </summary>
    public bool rainbowMakeHyper
    {
        get { return _rainbowMakeHyper; }
        set { _rainbowMakeHyper = value; }
    }
    private bool _rainbowMakeHyper;

    /// <summary>
    /// 치는 순서 상관없이 젤리가 조합되어 이펙트가 발생한 유무를 파악한다.
    /// </summary>
    public bool hyperXCombiEffEnable
    {
        get
        {
            return _hyperXCombiEffEnable;
        }
        set
        {
            // The flag is forced false when the hold is pared or already damaged, whatever value
            // is passed.
            if (basehold)
            {
                if (basehold.IsPared || basehold.IsAlreadyDamaged())
                {
                    _hyperXCombiEffEnable = false;
                    return;
                }
            }

            _hyperXCombiEffEnable = value;
        }
    }
    private bool _hyperXCombiEffEnable;

    /// <summary>
    /// 젤리가 하이퍼 상태에서 or Brust 매칭으로 시작위치에서 폭파 되었는가한가?
    /// </summary>
    public bool isBangByHyper { get { return _isBangByHyper; } set { _isBangByHyper = value; } }
    /// <summary>
    /// Set by NormalBang and checked there, so a piece scores and is listed in breakJewels once;
    /// OnInit, NormalBreak and Remove clear it.
    /// </summary>
    public bool isAlreadyBang; //이미 터졌다는 표시. 시작위치 폭파하면서 보드상 존재하는 젤리 들을 _isAlreadyBang로 하여 approach 단계에 현재 젤리를 보드상는 젤리로 착각해서 연출이 여러 번 되는 것 방지
    private bool _isBangByHyper;
    public bool breakIHyper = false;

    /// <summary>
    /// 젤리에 효과가 연출되고 있는지 (화살표, 무지개, 서로 교차 중 무지개가 다른색으로 변할 때 복수 체크 방지)
    /// </summary>
    public static int readyCount
    {
        // Shared across all pieces: ChameleonEndTurn raises it when a color change animation
        // starts and lowers it when the animation's callback runs, so nonzero means changes are
        // still playing.
        get { return _readyCount; }
        set { _readyCount = value; }
    }

    private static int _readyCount = 0;

    /// <summary>
    /// Question box가 열리면서 해당 아이템이 나오는 연출을 구분하기 위해 사용
    /// </summary>
    public bool isOpenQuestionBoxAni
    {
        get { return _isOpenQuestionBoxAni; }
        set { _isOpenQuestionBoxAni = value; }
    }

    private bool _isOpenQuestionBoxAni = false;

    public bool Bang(bool useItem = false)
    {
        // 이 젤리가 가운데 폭파 로직이다
        // ApproachObject로 이동중이라면 스킵한다
        // _x == -1 => 호이스트에서 생성하지 않아 isMovable = false (지금은 _x도 보장을 못해서 비교 처리 보류)
        if (_y < 0)
            return true;

        // Pieces above the board (negative y) and pieces still on an entrance hold are skipped but
        // still reported as handled.
        if (_basehold.isEntrance)
            return true;

        switch (_equipment)
        {
            case Equipment.None:
            case Equipment.Bomb:
            case Equipment.BombTurn:
            case Equipment.EventBlock:
                NormalBang(useItem);
                break;

            case Equipment.Hyper:
            case Equipment.EventContentsBlock:
                HyperBang(useItem);
                // Hyper categories are collected as flags for the turn, so several kinds can be
                // marked in one turn.
                StageObject._stage.breakHyperTurn = StageObject._stage.breakHyperTurn | _hyperCategory;
                break;
            case Equipment.Chameleon:
                NormalBang(useItem);
                break;
            case Equipment.Mistery:
                NormalBang(useItem);
                break;
            case Equipment.Baram:
                NormalBang(useItem);
                break;
            default:
                Logger.LogError("[JewelBang]what bang??");
                break;
        }

        return true;
    }

    /// <summary>
    /// Adds a bonus by equipment: hyper and bomb get fixed bonuses, and plain pieces get one when
    /// broken by a hyper or by an item, with the hyper case winning. Other equipments record 0.
    /// </summary>
    public void RecordScore(Equipment equip, bool useItem = false)
    {
        var scoreboard = Scoreboard.instance;
        if (!scoreboard)
        {
            Logger.LogError("ScoreBoard is null.");
            return;
        }
        int _effectScore = 0;

        if (equip == Equipment.Hyper)
        {
            _effectScore += ConstantValues.InGameScoreDefine.HyperBangBonus;
        }
        else if (equip == Equipment.Bomb)
        {
            _effectScore += ConstantValues.InGameScoreDefine.BombBangBonus;
        }

        else if (equip == Equipment.None)
        {
            if (_isBangByHyper)
            {
                _effectScore += ConstantValues.InGameScoreDefine.NormalBangByHyper;
            }
            else if (useItem)
            {
                _effectScore += ConstantValues.InGameScoreDefine.NormalBangByInGameItem;
            }
        }
        // Record is called even with a zero bonus.
        scoreboard.Record(_effectScore);
    }

    /// <summary>
    /// and Combi make 4direction and burstJewel (3, 5, 7, 9, 11... Even number 0 and 1 don't make particle)
    /// </summary>
    public void ShowHyperCombiParticle(bool bImmediatelyRelease = true)
    {
        // Runs the HyperXBang coroutine, passing bImmediatelyRelease through.
        StartCoroutine(HyperXBang(bImmediatelyRelease));
    }

    IEnumerator HyperXBang(bool bImmediatelyRelease)
    {
        Logger.LogWarning("[JewelBang]It needs to restore HyperXBang()");
        yield return null;
    }

    /// <summary>
    /// Standard break: counts the color for the stage, optionally scores, marks the piece as
    /// banged, paints a flagged color tile, breaks event blocks and queues the piece in breakJewels
    /// for removal.
    /// </summary>
    public void NormalBang(bool useItem = false, bool record = true)
    {
        if (isAlreadyBang)
            return;

        StageObject._stage.AchieveNormalBlock(category, basehold);

        if (record)
            RecordScore(_equipment, useItem);

        // The flag is set before the side effects, so anything that calls back into this piece
        // during them returns early.
        isAlreadyBang = true;

        // A flagged hold paints its color tile once; the flag is cleared so a second break does
        // not paint it again.
        if (basehold.CheckedColorTile)
        {
            basehold.DrawingColorTile();
            basehold.CheckedColorTile = false;
        }

        if (_equipment == Equipment.EventBlock)
        {
            basehold.BreakEventBlock();
        }

        if (_equipment == Equipment.EventContentsBlock)
        {
            basehold.BreakEventContentsBlock();
        }

        StageObject._stage.breakJewels.Add(this);
    }

    /// <summary>
    /// Breaks a hyper piece: non-hyper pieces fall back to NormalBang. The hyper is counted, the
    /// piece broken without item bonus, and then the hyper's own effect gathers targets.
    /// </summary>
    public void HyperBang(bool useItem = false)
    {
        if (!IsHyper)
        {
            NormalBang(false);
            return;
        }

        if (isAlreadyBang)
            return;

        // NormalBang runs after AchieveHyper, so the hyper is counted even though NormalBang then
        // sets isAlreadyBang and scores the piece with useItem false.
        StageObject._stage.AchieveHyper(hyperCategory, basehold);
        NormalBang(false);

        if (basehold.CheckedColorTile)
        {
            basehold.DrawingColorTile();
            basehold.CheckedColorTile = false;
        }

        switch (hyperCategory)
        {
            case HyperCategory.FourAsc:
            case HyperCategory.FourDsc:
            case HyperCategory.FourVrt:
                // The stage's strong stripe flag turns one rocket into the double version and is
                // then cleared, so it affects just the next rocket.
                if (StageObject._stage.strongStripesBall)
                {
                    BreakFourDouble();
                    StageObject._stage.strongStripesBall = false;
                }
                else
                {
                    BreakFour(useItem);
                }
                break;
            case HyperCategory.FourAscDouble:
            case HyperCategory.FourDscDouble:
            case HyperCategory.FourVrtDouble:
                BreakFourDouble();
                break;
            case HyperCategory.I:
                BreakI(useItem);
                break;
            case HyperCategory.P:
                BreakP();
                break;
            case HyperCategory.BoomBall:
                BreakBoomBall(useItem);
                break;
            case HyperCategory.TargetBall:
                BreakTargetBall(useItem);
                break;
        }

        if (hyperCombiSound) { hyperCombiSound = false; }
    }

    /// <summary>
    /// Final removal of a banged piece: it plays a pending combo particle on the hold, clears the
    /// bang flag, grants extra turns for a bomb turn piece and recycles the object through Unload.
    /// </summary>
    public void NormalBreak(bool bHasJelly = false)
    {
        // SIDE EFFECT : 사라지는 타이밍에 하이퍼 조합 파티클 발동
        if (hyperXCombiEffEnable)
        {
            _basehold.ShowHyperCombiParticle();
            hyperXCombiEffEnable = false;
        }

        isAlreadyBang = false;
        // The turns are granted before Unload, since Remove inside Unload resets _jewelBombTurn.
        if (_equipment == Equipment.BombTurn)
        {
            StageObject._stage.ActivateAddingBombCount(_jewelBombTurn);
        }

        Unload();

        if (this == null)
        {
            Logger.LogError("jewel is null [ " + _x + ", " + _y);
        }
    }

    /// <summary>
    /// A rocket breaks two lines: the hyper kind gives two directions, and holds along each,
    /// skipping Baram, become the two target lists for the rocket effect.
    /// </summary>
    private void BreakFour(bool useItem)
    {
        LPDirection[] direction = Sequence.GetDirections(hyperCategory);

        if (null == basehold) return;

        var bh = basehold;
        List<BaseHold> n1 = new List<BaseHold>();
        List<BaseHold> n2 = new List<BaseHold>();

        n1.AddRange(bh.CollectExceptBaram(direction[0]));
        n2.AddRange(bh.CollectExceptBaram(direction[1]));

        StageObject._stage.ShowRocketBurst(this, category, hyperCategory, n1.ToArray(), n2.ToArray(), useItem);
    }

    /// <summary>
    /// Collects both rocket lines like BreakFour and breaks them at once through
    /// BangBaseHoldsByRocket instead of the rocket effect.
    /// </summary>
    private void BreakFourDouble()
    {
        Logger.LogWarning("[JewelBang / BreakFourDouble]It needs to resotore");

        if (null == basehold) return;

        LPDirection[] direction = Sequence.GetDirections(hyperCategory);

        var bh = basehold;
        List<BaseHold> lstBaseHold1 = new List<BaseHold>();
        List<BaseHold> lstBaseHold2 = new List<BaseHold>();

        lstBaseHold1.AddRange(bh.CollectExceptBaram(direction[0]));
        lstBaseHold2.AddRange(bh.CollectExceptBaram(direction[1]));

        List<Jewel> lstJewel = new List<Jewel>();

        for (int i = 0; i < lstBaseHold1.Count; i++)
        {
            if (lstBaseHold1[i] != null)
                lstJewel.Add(lstBaseHold1[i].jewel);
        }

        for (int i = 0; i < lstBaseHold2.Count; i++)
        {
            if (lstBaseHold2[i] != null)
                lstJewel.Add(lstBaseHold2[i].jewel);
        }

        BangBaseHoldsByRocket(lstBaseHold1, lstBaseHold2);
    }

    /// <summary>
    /// Adds every neighbor of bh through AddNeighborBreakBlock; a null hold adds nothing.
    /// </summary>
    private void AddNeighborsBreakBlock(ref List<BaseHold> list, BaseHold bh, bool drawingTile)
    {
        if (bh == null)
            return;

        BaseHold[] neighbors = bh.CollectNeighbors();
        foreach (var neighbor in neighbors)
            AddNeighborBreakBlock(ref list, neighbor, drawingTile);
    }


    /// <summary>
    /// Adds a map hold once; a repeat leaves the list as it is. A hold added with drawingTile set
    /// gets its color tile flag set, and a flag already set stays set.
    /// </summary>
    private void AddNeighborBreakBlock(ref List<BaseHold> list, BaseHold neighbor, bool drawingTile)
    {
        if (neighbor == null || !neighbor.isMap)
            return;

        bool exist = list.Exists(bh => bh == neighbor);
        if (!exist)
        {
            neighbor.CheckedColorTile = neighbor.CheckedColorTile || drawingTile;
            list.Add(neighbor);
        }
    }

    /// <summary>
    /// Targets the six neighbors plus three cells two steps away, each reached by a pair of moves
    /// that stops at null.
    /// </summary>
    private void BreakL(bool useItem)
    {
        if (null == basehold) return;

        bool drawingTile = basehold.IsActiveColorTile;
        List<BaseHold> list = new List<BaseHold>();
        BaseHold[] neighbors = basehold.CollectNeighbors();
        foreach (var neighbor in neighbors)
            AddNeighborBreakBlock(ref list, neighbor, drawingTile);

        BaseHold bh;
        BaseHold bh2;

        bh = basehold.GetDirection(LPDirection.SouthEast);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthEast);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.South);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.SouthWest);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.North);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthWest);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        StageObject._stage.ShowSpecialBlockBurst(this, list.ToArray(), useItem);
    }

    /// <summary>
    /// Targets the six neighbors plus six cells two steps away, each reached through one neighbor;
    /// duplicates are dropped by AddNeighborBreakBlock.
    /// </summary>
    private void BreakT(bool useItem)
    {
        if (null == basehold) return;

        bool drawingTile = basehold.IsActiveColorTile;
        List<BaseHold> list = new List<BaseHold>();
        BaseHold[] neighbors = basehold.CollectNeighbors();


        foreach (var neighbor in neighbors)
            AddNeighborBreakBlock(ref list, neighbor, drawingTile);

        BaseHold bh;
        BaseHold bh2;

        bh = basehold.GetDirection(LPDirection.North);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthEast);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.North);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthWest);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.South);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.SouthEast);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.South);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.SouthWest);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.SouthEast);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthEast);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        bh = basehold.GetDirection(LPDirection.SouthWest);
        bh2 = bh == null ? null : bh.GetDirection(LPDirection.NorthWest);
        AddNeighborBreakBlock(ref list, bh2, drawingTile);

        StageObject._stage.ShowSpecialBlockBurst(this, list.ToArray(), useItem);
    }

    /// <summary>
    /// Targets up to two cells out in each of the six directions and stops a direction at the first
    /// missing hold; the center is not included.
    /// </summary>
    private void BreakX(bool useItem)
    {
        if (null == basehold) return;

        bool drawingTile = basehold.IsActiveColorTile;
        List<BaseHold> list = new List<BaseHold>();
        BaseHold bh = null;

        for (int direction = 0; direction <= 5; ++direction)
        {
            bh = basehold;
            for (int i = 0; i < 2; ++i)
            {
                bh = bh.GetDirection((LPDirection)direction);
                if (bh == null) break;
                AddNeighborBreakBlock(ref list, bh, drawingTile);
            }
        }

        StageObject._stage.ShowSpecialBlockBurst(this, list.ToArray(), useItem);
    }

    /// <summary>
    /// 타겟볼 젤리 이펙트 출력 및 결과처리, 팀에서 주문한 연출 부분은 이펙트에 EffLib/Effect_Target/LockAndSetScale 이런식에 EffLib/Effect_Target/LockScale 같이 넣어주면 된다.
    /// </summary>
    /// <param name="useItem"></param>
    private void BreakTargetBall(bool useItem)
    {
        // The target ball effect is handed to the stage with no preset targets and an empty
        // completion callback.
        if (null == basehold) return;
        StageObject._stage.ShowTargetBallBurst(this, null, useItem, () => { }, null);
    }

    /// <summary>
    /// Ball Booooooooooooooooooooooooooooooooooooom!
    /// </summary>
    private void BreakBoomBall(bool useItem)
    {
        // The color tile flag of the center hold is passed on, so every target is flagged to paint
        // the tile when the center's tile is active.
        if (null == basehold) return;

        // 터지는 패턴을 구함
        bool drawingTile = basehold.IsActiveColorTile;

        List<BaseHold> list = GetBreakBoomBallTargets(drawingTile);

        StageObject._stage.ShowSpecialBlockBurst(this, list.ToArray(), useItem);
    }

    /// <summary>
    /// Takes the neighbors of the center and of its four diagonal neighbors, without duplicates, as
    /// the ball's area.
    /// </summary>
    public List<BaseHold> GetBreakBoomBallTargets(bool drawingTile)
    {
        List<BaseHold> list = new List<BaseHold>();

        AddNeighborsBreakBlock(ref list, basehold, drawingTile);

        BaseHold bh = basehold.GetDirection(LPDirection.NorthEast);
        AddNeighborsBreakBlock(ref list, bh, drawingTile);
        bh = basehold.GetDirection(LPDirection.NorthWest);
        AddNeighborsBreakBlock(ref list, bh, drawingTile);
        bh = basehold.GetDirection(LPDirection.SouthEast);
        AddNeighborsBreakBlock(ref list, bh, drawingTile);
        bh = basehold.GetDirection(LPDirection.SouthWest);
        AddNeighborsBreakBlock(ref list, bh, drawingTile);
        return list;
    }

    /// <summary>
    /// Double ball area: the six neighbors, two cells straight north and south, and the full
    /// neighborhoods of cells two steps northeast and northwest and of the cells two steps south of
    /// those.
    /// </summary>
    public List<BaseHold> GetBreakDoubleBoomBallTargets(bool drawingTile)
    {
        List<BaseHold> list = new List<BaseHold>();
        BaseHold[] neighbors = basehold.CollectNeighbors();
        foreach (var neighbor in neighbors)
            AddNeighborBreakBlock(ref list, neighbor, drawingTile);

        BaseHold bh;

        bh = basehold.GetDirection(LPDirection.North);
        bh = bh == null ? null : bh.GetDirection(LPDirection.North);
        AddNeighborBreakBlock(ref list, bh, drawingTile);
        bh = basehold.GetDirection(LPDirection.South);
        bh = bh == null ? null : bh.GetDirection(LPDirection.South);
        AddNeighborBreakBlock(ref list, bh, drawingTile);

        bh = basehold.GetDirection(LPDirection.NorthEast);
        bh = bh == null ? null : bh.GetDirection(LPDirection.NorthEast);
        if (bh != null)
        {
            AddNeighborBreakBlock(ref list, bh, drawingTile);
            neighbors = bh.CollectNeighbors();
            foreach (var neighbor in neighbors)
                AddNeighborBreakBlock(ref list, neighbor, drawingTile);
        }
        // This walk starts from the cell two steps northeast, not from the center, and is skipped
        // when that cell is missing.
        bh = bh == null ? null : bh.GetDirection(LPDirection.South);
        bh = bh == null ? null : bh.GetDirection(LPDirection.South);
        if (bh != null)
        {
            AddNeighborBreakBlock(ref list, bh, drawingTile);
            neighbors = bh.CollectNeighbors();
            foreach (var neighbor in neighbors)
                AddNeighborBreakBlock(ref list, neighbor, drawingTile);
        }

        bh = basehold.GetDirection(LPDirection.NorthWest);
        bh = bh == null ? null : bh.GetDirection(LPDirection.NorthWest);
        if (bh != null)
        {
            AddNeighborBreakBlock(ref list, bh, drawingTile);
            neighbors = bh.CollectNeighbors();
            foreach (var neighbor in neighbors)
                AddNeighborBreakBlock(ref list, neighbor, drawingTile);
        }
        bh = bh == null ? null : bh.GetDirection(LPDirection.South);
        bh = bh == null ? null : bh.GetDirection(LPDirection.South);
        if (bh != null)
        {
            AddNeighborBreakBlock(ref list, bh, drawingTile);
            neighbors = bh.CollectNeighbors();
            foreach (var neighbor in neighbors)
                AddNeighborBreakBlock(ref list, neighbor, drawingTile);
        }
        return list;
    }

    private void BreakI(bool useItem)
    {
        if (null == basehold) return;
        StageObject._stage.AddFirst(new Stage.HyperCombination(this, null, Category.None, useItem));
    }

    private void BreakP()
    {
        if (null == basehold) return;
        StageObject._stage.AddFirst(new Stage.HyperCombination(this, null, Category.None, false));
    }

    /// <summary>
    /// 시작점이 모두 동일하고 길이가 동일할 수 밖에 없는 로켯 교차조합 타격을 연출을 위한 공용함수
    /// </summary>
    private void BangBaseHoldsByRocket(List<BaseHold> lstBaseHold1, List<BaseHold> lstBaseHold2)
    {
        // Walks both lists with one index, so the two lines break in step, one cell each per
        // index, and the longer list continues alone.
        int count1 = lstBaseHold1.Count;
        int count2 = lstBaseHold2.Count;
        for (int i = 0, count = count2; i < count || i < count1; ++i)
        {
            if (i < count1)
            {
                // Hyper pieces in the line break only as normal pieces and only when their hold is
                // pared or damaged; any other hold is banged.
                if (lstBaseHold1[i].jewel && lstBaseHold1[i].jewel.IsHyper)
                {
                    if (lstBaseHold1[i].IsPared || lstBaseHold1[i].IsAlreadyDamaged())
                        lstBaseHold1[i].NormalBang(true, true);
                }
                else
                    lstBaseHold1[i].Bang(true, true, false);
            }
            if (i < count2)
            {
                if (lstBaseHold2[i].jewel && lstBaseHold2[i].jewel.IsHyper)
                {
                    if (lstBaseHold2[i].IsPared || lstBaseHold2[i].IsAlreadyDamaged())
                        lstBaseHold2[i].NormalBang(true, true);
                }
                else
                    lstBaseHold2[i].Bang(true, true, false);
            }
        }
    }

    #endregion

    #region 미스테리 룰렛 번개박스
    /// <summary>
    /// Equip "Mystery Ball"
    /// </summary>
    /// <remarks>
    /// '번개박스' 란다. 폭발해야 드러난다
    /// </remarks>
    public void MisteryBang(System.Action onNext)
    {
        // 보드 위에 표시된 젤리를 즉시 가짜로 만들어 보자
        _category = (Category)Mathf.Clamp((int)_category, 0, 6);

        // 사실 별 필요가 없는 것이다. 타겟찾기만 넘겨도 된다. 그런데 폭발도중 로직을 많이 사용하는 팀의 특성상 커플링없이
        // 진행시킬 수 있는 방법이 이러하다. 이미 폭발중이니 자연스레 넘어가는 연출 + 브레이크 여러번 타지 않도록 미스테리
        // 관련 정보를 지운다.
        RemoveMistery();
        // 번개박스이므로 searched 이하 로직에서 미스테리 상태의 복사본이 처리되도록 변수 설정이 필요하다. fixtureCategory 라던가...
        var random = StageObject._stage.Data.PickMisteryBoxType;
        // The box is opened first: the color is clamped to 0..6, mystery equipment removed, a
        // result kind drawn and the hold reset, flagged and queued as an opened box. The result is
        // then applied and its reveal played before onNext runs.
        var bh = _basehold;
        bh.InitSpecialTargeted();
        bh.QuestionBoxOpen = true;
        StageObject._stage.breakMisteryBox.Add(bh);

        // Stays null for results that change the piece itself, and becomes the new fixture for
        // Lava, Ice and Stone results.
        var fixture = (StageObjectAttachment)null;
        switch (random)
        {
            // 로켓류
            case EMisteryBox.RocketVrt:
                EquipHyper(HyperCategory.FourVrt);
                break;

            case EMisteryBox.RocketAsc:
                EquipHyper(HyperCategory.FourAsc);
                break;

            case EMisteryBox.RocketDsc:
                EquipHyper(HyperCategory.FourDsc);
                break;
            case EMisteryBox.TargetBall:
                EquipHyper(HyperCategory.TargetBall);
                break;
            case EMisteryBox.BoomBall:
                EquipHyper(HyperCategory.BoomBall);
                break;
            case EMisteryBox.RainbowBall:
                EquipHyper(HyperCategory.I);
                break;
            case EMisteryBox.Tornado:
                EquipBaram();
                break;
            // Lava also marks the hold as having just made honey.
            case EMisteryBox.Lava:
                fixture = bh.EquipLava();
                bh.momentAgoMakeHoney = true;
                break;
            case EMisteryBox.Ice1:
                {
                    fixture = bh.EquipPak(1);
                    break;
                }
            case EMisteryBox.Ice2:
                {
                    fixture = bh.EquipPak(2);
                    break;
                }
            case EMisteryBox.Ice3:
                {
                    fixture = bh.EquipPak(3);
                    break;
                }
            case EMisteryBox.Ice4:
                {
                    fixture = bh.EquipPak(4);
                    break;
                }
            case EMisteryBox.Stone1:
                {
                    fixture = bh.EquipStone(1);
                    break;
                }
            case EMisteryBox.Stone2:
                {
                    fixture = bh.EquipStone(2);
                    break;
                }
            case EMisteryBox.Stone3:
                {
                    fixture = bh.EquipStone(3);
                    break;
                }
            case EMisteryBox.Stone4:
                {
                    fixture = bh.EquipStone(4);
                    break;
                }
            case EMisteryBox.Stone5:
                {
                    fixture = bh.EquipStone(5);
                    break;
                }
        }
        // When the hold has no fixture, the piece itself changed, so the piece plays the open
        // animation; Tornado uses its own effect and animation type.
        if (bh.fixtureCategory == FixtureCategory.None)
        {
            if (random == EMisteryBox.Tornado)
            {
                //번개 상자 열린 후, 상자의 기기 움직임이 먼저 진행되므로 회오리 생성 연출이 상자가 열리는 가운데에 노출되어 약간 어색한 점이 발생하여,
                //회오리일때만 이펙트를 따로 진행하도록 함.
                this.PlayMomoEffect(PrefabNames.Effect.eff_block_questionbox_disturb, this.Pivot.position);
                this.Animator.OpenQuestionBox(onNext, JewelAnimator.eAniType.Block_QuestionBox_Disturb);
            }
            else
            {
                // The sorting order is raised to the effect layer while the box opens and restored
                // in the completion callback before onNext runs.
                int saveOrder = sprite.SortingOrder;
                SetSpriteOrder(ConstantValues.SpriteSortingOrder.Block.Effect);
                this.PlayMomoEffect(PrefabNames.Effect.eff_block_questionbox_jewel, this.Pivot.position);
                this.Animator.OpenQuestionBox(delegate
                {
                    SetSpriteOrder(saveOrder);
                    if (onNext != null) { onNext(); }
                }, JewelAnimator.eAniType.Block_QuestionBox_Open);
            }
        }
        else
        {
            // A fixture runs its own appearance and receives onNext; without a fixture object,
            // onNext is called at once.
            if (fixture != null)
                fixture.OnAppearByQuestionBox(onNext);
            else
            {
                if (onNext != null) { onNext(); }
            }
        }
    }

    public void ShowEquipCheerItemEff(System.Action complete = null)
    {
        Logger.LogWarning("[JewelBang]It needs to restore ShowEquipCheerItemEff()");
    }

    #endregion

    #region 사탕선물 기간완료 폭발 턴
    /// <summary>
    /// Sets the bang flag so ordinary breaks skip this piece until turn end, removes its color and
    /// queues TurnEndAction_Burst on the stage.
    /// </summary>
    public void AddTurnEndAction_Burst()
    {
        isAlreadyBang = true;
        category = Category.None;
        StageObject._stage.AddEndAction(TurnEndAction_Burst);
    }

    /// <summary>
    /// Clears the flag so Bang can get through, bursts the piece, then unregisters itself so the
    /// burst runs once.
    /// </summary>
    void TurnEndAction_Burst()
    {
        isAlreadyBang = false;
        Bang();
        StageObject._stage.RemoveEndAction(TurnEndAction_Burst);
    }
    #endregion

    #region MOJANG(String & Num)
    /// <summary>
    /// Scales Pivot from its current scale to the target with a tween component added on first use.
    /// Without a Pivot, the completion is called right away.
    /// </summary>
    public void TweenScale(Vector3 to, float time, float delay = 0, System.Action complete = null)
    {
        if (Pivot != null)
        {
            var scaler = Pivot.GetComponent<DorroRa.Util.MomoTweenScale>();
            if (scaler == null)
                scaler = Pivot.gameObject.AddComponent<DorroRa.Util.MomoTweenScale>();
            scaler.SetOnComplete(complete, false);
            scaler.Play(Pivot.localScale, to, time, delay, DorroRa.Util.MomoTween.Mode.Linear);
        }
        else if (complete != null)
        {
            complete();
        }
    }

    /// <summary>
    /// Plays the hint tween from the pivot's world position toward to, adding the component on
    /// first use; without a Pivot the completion runs at once.
    /// </summary>
    public void PlayHint(Vector3 to, tk2dSprite overEffect, System.Action complete = null)
    {
        if (Pivot != null)
        {
            var hint = Pivot.GetComponent<DorroRa.Util.MomoTweenHint>();
            if (hint == null)
                hint = Pivot.gameObject.AddComponent<DorroRa.Util.MomoTweenHint>();

            hint.SetOnComplete(complete, false);
            hint.overEffect = overEffect;
            hint.Play(Pivot.position, to);
        }
        else if (complete != null)
        {
            complete();
        }
    }

    /// <summary>
    /// Stops a running hint if the component exists; nothing is added here.
    /// </summary>
    public void StopHint()
    {
        if (Pivot != null)
        {
            var hint = Pivot.GetComponent<DorroRa.Util.MomoTweenHint>();
            if (hint != null)
            {
                hint.Stop();
            }
        }
    }

    /// <summary>
    /// Starts the refresh move to the given local position and returns its length, which is the
    /// animation clip's length. Without a Pivot nothing runs and 0 is returned.
    /// </summary>
    public float PlayRefresh(Vector3 to, Category refreshCategory, JewelAnimator.eAniType animationClip, bool changedOrder = false)
    {
        /**
         *  Refresh 경로에 따라 연출이 준비가 필요
         *  준비를 완전히 완료했으면, 연출의 종료 타이밍에 판을 움직여준다.
         */
        float aniClipLength = 0f;

        if (Pivot != null)
        {
            var update = Pivot.GetComponent<DorroRa.Util.MomoTweenRefresh>();
            if (update == null)
                update = Pivot.gameObject.AddComponent<DorroRa.Util.MomoTweenRefresh>();
            // Captured by both callbacks: the start callback saves the sorting order and the
            // completion callback puts it back.
            var spriteOriginalOrder = 0;
            update.SetOnPlayStart(delegate ()
            {
                update.switchSprite.SetSprite(sprite.spriteId);
                this.UpdateRefreshBlock();
                this.category = refreshCategory;
                spriteOriginalOrder = this.sprite.SortingOrder;
                if (changedOrder)
                {
                    // The changed order is shifted two up or two down at random, and the switch
                    // sprite goes one above whatever order results.
                    this.sprite.SortingOrder = this.sprite.SortingOrder + (UnityEngine.Random.Range(0, 2) != 0 ? -2 : 2);
                }
                update.switchSprite.SortingOrder = this.sprite.SortingOrder + 1;
                this.jewelAnimator.StopAndPlay(animationClip, null, 0f);
            }
            );
            update.SetOnComplete(delegate ()
             {
                 this.sprite.SortingOrder = spriteOriginalOrder;
            }, false
            );

            // The tween lasts as long as the clip and starts one frame's delta later.
            aniClipLength = this.jewelAnimator.GetAnimationClipLength(animationClip);
            update.Play(transform.localPosition, to, aniClipLength, Time.deltaTime, DorroRa.Util.MomoTween.Mode.EaseInOut);
        }

        return aniClipLength;
    }
    #endregion

    #region _tweenDescriptorTable, _jewelEffectCanceller
    /// <summary>
    /// Connect <see cref="StageObject"/> with the tweenDescriptor which linked effect run.
    /// </summary>
    public void LinkTween(LTDescr tweenDescriptor)
    {
        // Each id links once: a duplicate is logged and ignored, so the table never holds two
        // entries for one tween.
        if (_tweenDescriptorTable.ContainsKey(tweenDescriptor.id))
        {
            Logger.LogError("[Jewel/LinkTween]Already linked tween - " + tweenDescriptor.id + ", " + tweenDescriptor.trans.name);
            return;
        }

        // Linking between this descriptor and jewel.
        _tweenDescriptorTable.Add(tweenDescriptor.id, tweenDescriptor);
    }
    #endregion

    #region 랜덤한 장비 - NONE모드 진행시 필요
    /// <summary>
    /// Only the fields are reset; no redraw and no stage callbacks are removed.
    /// </summary>
    public void SetNormal()
    {
        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;
    }

    /// <summary>
    /// Dresses a new piece from an entrance: the first stage-ready kind whose entrance flag the
    /// hold carries wins, in the order bomb, Baram, mystery, rainbow. Cupcakes come last and need
    /// no entrance flag. A manual color is applied first.
    /// </summary>
    public void EquipRandom(BaseHold entrance, Category manualCategory)
    {
        if (manualCategory != Category.None) category = manualCategory;

        if (StageObject._stage.IsBombReady && (entrance.baseState & BaseHoldState.BombEntrance) == BaseHoldState.BombEntrance)
        {
            entrance.PlayGenerator();
            EquipBomb(StageObject._stage.Data.GetRandomBombTimer());
        }
        else if (StageObject._stage.IsBaramReady && (entrance.baseState & BaseHoldState.BaramEntrance) == BaseHoldState.BaramEntrance)
        {
            entrance.PlayGenerator();
            EquipBaram();
        }
        else if (StageObject._stage.IsMisteryReady && (entrance.baseState & BaseHoldState.MisteryEntrance) == BaseHoldState.MisteryEntrance)
        {
            entrance.PlayGenerator();
            EquipMistery();
        }
        else if (StageObject._stage.IsChameleonReady && (entrance.baseState & BaseHoldState.ChameleonEntrance) == BaseHoldState.ChameleonEntrance)
        {
            entrance.PlayGenerator();
            EquipChameleon();
        }
        else if (StageObject._stage.IsCupCakeReady)
        {
            // Each cupcake kind stays possible while its counter is below its mission target
            // (entries 6, 7 and 8 of CakeMove). The branches pick at random among the kinds still
            // possible; when none is, no cupcake is added.
            bool c1 = cupCakeCountA < Scoreboard.instance.GetMissionInfo(MissionType.CakeMove, 6);
            bool c2 = cupCakeCountB < Scoreboard.instance.GetMissionInfo(MissionType.CakeMove, 7);
            bool c3 = cupCakeCountC < Scoreboard.instance.GetMissionInfo(MissionType.CakeMove, 8);

            if (c1 && c2 && c3)
            {
                Equipment[] equipments = { Equipment.CupCake1, Equipment.CupCake2, Equipment.CupCake3 };
                EquipCupCake(equipments[UnityEngine.Random.Range(0, equipments.Length)]);
            }
            else if (false == c1 && c2 && c3)
            {
                Equipment[] equipments = { Equipment.CupCake2, Equipment.CupCake3 };
                EquipCupCake(equipments[UnityEngine.Random.Range(0, equipments.Length)]);
            }
            else if (c1 && false == c2 && c3)
            {
                Equipment[] equipments = { Equipment.CupCake1, Equipment.CupCake3 };
                EquipCupCake(equipments[UnityEngine.Random.Range(0, equipments.Length)]);
            }
            else if (c1 && c2 && false == c3)
            {
                Equipment[] equipments = { Equipment.CupCake1, Equipment.CupCake2 };
                EquipCupCake(equipments[UnityEngine.Random.Range(0, equipments.Length)]);
            }
            else if (false == c1 && false == c2 && c3)
            {
                EquipCupCake(Equipment.CupCake3);
            }
            else if (false == c1 && c2 && false == c3)
            {
                EquipCupCake(Equipment.CupCake2);
            }
            else if (c1 && false == c2 && false == c3)
            {
                EquipCupCake(Equipment.CupCake1);
            }
        }
    }
    #endregion

    /// <summary>
    /// Bomb counter colors and warning transforms: ShowWaring uses them to switch between the
    /// normal and warning look.
    /// </summary>
    public static Color BombTurnColor = StringHelper.HexToColor("202020");
    public static Color BombTurnWarningColor = StringHelper.HexToColor("B10200");
    public static Vector3 IgnitionWarningScale = new Vector3(1.5f, 1.5f, 1.0f);
    public static Vector3 WarningScale = new Vector3(1.1f, 1.1f, 1);
    public static Vector3 WarningOffset = new Vector3(0, -4, 0);

    #region 폭탄
    /// <summary>
    /// Turns left before the bomb goes off; BombEndTurn explodes it at 0.
    /// </summary>
    private int _bombTimer;

    /// <summary>
    /// 폭탄상태
    /// </summary>
    public int bombTimer
    {
        get
        {
            return _bombTimer;
        }
        // The stored value is kept at 0 or above, and the warning follows the threshold check on
        // every assignment.
        set
        {
            _bombTimer = value;
            _bombTimer = Mathf.Max(_bombTimer, 0);
            bombTurnCount.text = value.ToString();

            ShowWaring(_bombTimer <= ConstantValues.Bomb.TURN_BOMB_WARNING_START);
        }
    }

    /// <summary>
    /// Turns the piece into a bomb with the given timer. The turn callbacks are only registered
    /// when the piece was not a bomb already, so equipping again does not register them twice.
    /// </summary>
    public void EquipBomb(int bombTime)
    {
        if (_equipment != Equipment.Bomb)
        {
            _equipment = Equipment.Bomb;
            ignition.gameObject.SetActive(true);
            bombTurnCount.gameObject.SetActive(true);
            StageObject._stage.AddBombStartAction(BombOnTurn);
            StageObject._stage.AddBombEndAction(BombEndTurn);
        }

        // UpdateFrame runs before the timer is set so the counter is visible when its text and
        // warning are applied.
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
        bombTimer = bombTime;
    }

    /// <summary>
    /// Undoes EquipBomb: unregisters both callbacks, clears the timer and redraws; other pieces are
    /// left alone.
    /// </summary>
    public void RemoveBomb()
    {
        if (hasBomb)
        {
            StageObject._stage.RemoveBombStartAction(BombOnTurn);
            StageObject._stage.RemoveBombEndAction(BombEndTurn);
            _equipment = Equipment.None;
            _hyperCategory = HyperCategory.Normal;
            _bombTimer = 0;
            UpdateFrame();
        }
    }

    public bool hasBomb
    {
        get
        {
            return _equipment == Equipment.Bomb;
        }
    }

    /// <summary>
    /// Counts down only for a bomb whose sprite is visible, so hidden bombs keep their timer.
    /// </summary>
    private void BombOnTurn()
    {
        if (equipment != Equipment.Bomb || !sprite.gameObject.activeSelf) return;
        bombTimer--;
    }

    /// <summary>
    /// Waits twice for 0.5 seconds, then one more frame.
    /// </summary>
    private System.Collections.IEnumerator _bombWarningSound()
    {
        for (int i = 0; i < 2; i++)
            yield return new UnityEngine.WaitForSeconds(0.5f);

        yield return null;
    }

    /// <summary>
    /// Switches between the warning look (colored counter, larger ignition, animator warning,
    /// pooled warning sprite) and the normal look. The warning sound plays only when isSound is set
    /// and the warning is being shown.
    /// </summary>
    public void ShowWaring(bool isShown, bool isSound = false)
    {
        if (isShown)
        {
            if (null != bombTurnCount)
                bombTurnCount.color = BombTurnWarningColor;

            if (null != ignition)
                ignition.transform.localScale = IgnitionWarningScale;

            if (jewelAnimator != null)
                jewelAnimator.EnableWarningToBomb();

            if (null == waringSprite)
                waringSprite = GetSprite(PrefabNames.BlendingEffectSprite);

            if (null != waringSprite)
            {
                // The warning sprite is parented under the animation transform and offset
                // slightly, drawn at the background order.
                waringSprite.transform.parent = _animation.transform;
                waringSprite.transform.localPosition = WarningOffset;
                waringSprite.SetSprite(SpriteNames.Effect.BombWarning);
                waringSprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockBg;
            }
            if (isSound) AudioController.Play(AudioNames.InGame.AlertBomb);
        }
        else
        {
            if (null != bombTurnCount)
                bombTurnCount.color = BombTurnColor;

            if (null != ignition)
                ignition.transform.localScale = Vector3.one;

            if (jewelAnimator != null)
                jewelAnimator.DisableWarningToBomb();

            // The pooled warning sprite is released and the reference cleared, so the next warning
            // fetches a fresh one.
            if (null != waringSprite)
            {
                RemoveSprite(PrefabNames.BlendingEffectSprite);
                waringSprite = null;
            }
        }
    }

    public void BombExplosion(System.Action next = null)
    {
    }

    /// <summary>
    /// Runs at each bomb turn end, unless the stage is cleared. A visible bomb at 0 explodes; a
    /// visible one at or below the threshold warns with sound; otherwise the warning is removed.
    /// </summary>
    private void BombEndTurn()
    {
        if (StageObject._stage.cleared)
        {
            return;
        }
        if (_bombTimer == 0 && sprite.gameObject.activeSelf)
        {
            AudioController.Play(AudioNames.InGame.BangBomb);

            // Bomb explosion effect, after onContinue notify will be recevied and bomb magic burst execute.
            StageObject._stage.isBombed = true;
            StageObject._stage.ActivateBombExplosion(category, base.transform.position);

            // The piece is disabled during the explosion and comes back when the stage sends
            // OnContinue.
            base.gameObject.SetActive(false);
            System.Action canceller = null;
            // The receiver unregisters itself through the canceller that the lambda captures, so
            // it fires once.
            canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnContinue, () =>
            {
                base.gameObject.SetActive(true);
                canceller();
                canceller = null;
            });
        }
        else if (_bombTimer <= ConstantValues.Bomb.TURN_BOMB_WARNING_START && sprite.gameObject.activeSelf)
        {
            ShowWaring(true, true);
        }
        else
            ShowWaring(false);

    }

    #endregion

    #region 미스테리 상자
    /// 미스테리 상자 : 리필(주사위) 진행시 미스테리상태인 젤리는 바뀌지 않는다. <- 호이스트에서 정의하고 있다.
    public void EquipMistery()
    {
        // Mystery pieces keep their color; only equipment and hyper kind change.
        _equipment = Equipment.Mistery;
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
    }

    /// <summary>
    /// Also resets the sprite's local position and scale, which the mystery look can change, before
    /// redrawing.
    /// </summary>
    public void RemoveMistery()
    {
        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;
        sprite.transform.localPosition = Vector3.zero;
        sprite.transform.localScale = Vector3.one;
        UpdateFrame();
    }
    #endregion

    #region 벌턴
    private int _jewelBombTurn;

    public int jewelBombTurn
    {
        get
        {
            return _jewelBombTurn;
        }
        // The counter shows the value with a leading plus sign.
        set
        {
            _jewelBombTurn = value;
            bombTurnCount.text = "+" + value.ToString();
        }
    }

    /// <summary>
    /// No stage callbacks are involved; the turns are granted when the piece breaks (NormalBreak)
    /// or is turned hyper (Hyperize).
    /// </summary>
    public void EquipBombTurn(int turn)
    {
        _equipment = Equipment.BombTurn;
        jewelBombTurn = turn;
        UpdateFrame();
    }

    /// <summary>
    /// Does nothing for other equipment.
    /// </summary>
    public void RemoveBombTurn()
    {
        if (_equipment != Equipment.BombTurn)
            return;
        _equipment = Equipment.None;
        jewelBombTurn = 0;
        UpdateFrame();
    }

    /// <summary>
    /// Random한 상태에 물폭탄 젤리가 발행이 될수 있는 상태인지 체크
    /// </summary>
    public bool EquipBombTurnRandomly()
    {
        // Uses the stage's maximum turn value when the stage allows bomb turn pieces, and reports
        // whether it did.
        bool isEquipSuccess = false;
        if (StageObject._stage.IsBombTurnJewelReady)
        {
            EquipBombTurn(StageObject._stage.Data.bombTurnJewelMax);
            isEquipSuccess = true;
        }

        return isEquipSuccess;
    }

    public void EquipEventBlock()
    {
        _equipment = Equipment.EventBlock;
        UpdateFrame();
    }

    public void RemoveEventBlock()
    {
        if (_equipment != Equipment.EventBlock)
            return;
        _equipment = Equipment.None;
        UpdateFrame();
    }

    /// <summary>
    /// Event contents blocks have no color; the field is cleared directly, so _prevCategory is
    /// kept.
    /// </summary>
    public void EquipEventContentsBlock()
    {
        _equipment = Equipment.EventContentsBlock;
        _category = Category.None;
        UpdateFrame();
    }

    public void RemoveEventContentsBlock()
    {
        if (_equipment != Equipment.EventContentsBlock)
            return;
        _equipment = Equipment.None;
        UpdateFrame();
    }

    #endregion

    #region 로켯
    /// <summary>
    /// '로켯'만 해당, '별사탕'은 랜덤으로 모양이 바뀌는 형태라 라인지우우기 갯수가 달라서...
    /// </summary>
    public void EquipHyper(HyperCategory c, bool isInitializing = false)
    {
        // Turns the piece into a hyper one: any bomb is removed, a chain lock for the color is
        // released unless this is initialization, a color is drawn for colorless pieces (not for
        // P) and the generic kind is made concrete.
        RemoveBomb();
        if (!isInitializing)
        {
            StageObject._stage.RemoveChainLock(category);
        }

        // 젤리 카테고리가 없는 조합 - wand, I, P...
        if (_category == Category.None && c != HyperCategory.P)
        {
            _category = RandomizeCategory();
        }
        RandomizeHyperCategory(ref c);

        // output
        _hyperCategory = c;
        _equipment = Equipment.Hyper;
        // Other attached objects are removed before the redraw so only the hyper look remains.
        RemoveAllObject();
        UpdateFrame();
    }

    /// <summary>
    /// 일반 블록을 하이퍼블록으로 승급. 프레임을 그리지는 않는다.
    /// </summary>
    public void Hyperize(Sequence sequence)
    {
        // Reads the kind from the match sequence before applying it.
        _hyperCategory = sequence.hyperCategory;
        Hyperize(_hyperCategory);
    }

    /// <summary>
    /// Clears the current equipment the way each one needs, with a bomb turn piece granting its
    /// turns first. The hold's impacted state is collected, and a pared or damaged hold is added to
    /// the stage's pared list. EquipHyper then finishes the change.
    /// </summary>
    public void Hyperize(HyperCategory hyper)
    {
        switch (equipment)
        {
            case Equipment.BombTurn:
                StageObject._stage.ActivateAddingBombCount(_jewelBombTurn);
                break;
            case Equipment.Mistery:
                RemoveMistery();
                break;
            case Equipment.Bomb:
                RemoveBomb();
                break;
            case Equipment.Chameleon:
                RemoveChameleon();
                break;
            case Equipment.EventBlock:
                RemoveEventBlock();
                break;
        }
        _hyperCategory = hyper;
        basehold.CollectImpacted(false);
        if (basehold.IsPared || basehold.IsAlreadyDamaged())
            StageObject._stage.pared.Add(basehold);

        _equipment = Equipment.Hyper;
        // EquipHyper runs RandomizeHyperCategory again, so a generic kind like Four still becomes
        // a concrete rocket here.
        EquipHyper(_hyperCategory);
    }

    /// <summary>
    /// A piece without a real color cannot go back to plain, so it is recycled; otherwise it
    /// becomes plain with its color and is redrawn.
    /// </summary>
    public void RemoveHyper()
    {
        if (_category == Category.None || _category == Category.Random)
        {
            Unload();
            return;
        }

        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
    }
    #endregion

    #region 베이커리 클로네
    /// <summary>
    /// 장비: '베이커리 클로네'
    /// </summary>
    public void EquipCupCake(Equipment cupcake, bool countMission = true)
    {
        // countMission false leaves the shared counters alone, for pieces that should not count
        // toward the mission.
        if (countMission)
        {
            switch (cupcake)
            {
                case Equipment.CupCake1: _cupCakeCountA++; break;
                case Equipment.CupCake2: _cupCakeCountB++; break;
                case Equipment.CupCake3: _cupCakeCountC++; break;
            }
        }
        _category = Category.None;
        _equipment = cupcake;
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
    }

    /// <summary>
    /// Leaves the shared counters unchanged; only EnterCupCake and CopyJewelState lower them.
    /// </summary>
    public void RemoveCupCake()
    {
        _category = Category.None;
        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
    }

    /// <summary>
    /// A cupcake reaching its hole lowers its counter, announces the delivery with the equipment
    /// and the hold's id, then recycles itself.
    /// </summary>
    public void EnterCupCake(BaseHold cupCakeHole)
    {
        switch (equipment)
        {
            case Equipment.CupCake1:
                cupCakeCountA--;
                break;
            case Equipment.CupCake2:
                cupCakeCountB--;
                break;
            case Equipment.CupCake3:
                cupCakeCountC--;
                break;
        }
        // The notification is sent before Unload, since Remove inside it clears the equipment and
        // the hold.
        NotiCenter.Instance.Notify(NotiCenter.eNotification.OnTakedBell, equipment, basehold.IDbyCoord);
        Unload();
    }
    #endregion

    #region 스타든
    /// <summary>
    /// Baram: 바람. 스타든 - 젤리가 항상 뷔페를 활용해 돌아다니는 젤리
    /// </summary>
    public void EquipBaram()
    {
        // Baram pieces have no color and no hyper kind.
        _category = Category.None;
        _equipment = Equipment.Baram;
        _hyperCategory = HyperCategory.Normal;
        UpdateFrame();
    }

    /// <summary>
    /// Breaking a Baram goes straight through NormalBreak, so a pending combo particle still plays
    /// and the object is recycled.
    /// </summary>
    public void RemoveBaram()
    {
        NormalBreak();
    }
    #endregion

    #region 무지개 젤리
    /// <summary>
    /// Target color of the running rainbow change, read by BlockUFO_CategoryChanged for the sprite
    /// and effect tint.
    /// </summary>
    private Category newCategoryByChameleon = Category.None;

    /// <summary>
    /// Chameleon = Rainbow Jewel!
    /// </summary>
    public void EquipChameleon()
    {
        // The turn-end callback is only registered on the change to rainbow, so calling it again
        // just redraws.
        if (_equipment != Equipment.Chameleon)
        {
            _equipment = Equipment.Chameleon;
            _hyperCategory = HyperCategory.Normal;
            StageObject._stage.AddEndAction(ChameleonEndTurn);
        }
        UpdateFrame();
    }
    /// <summary>
    /// 매치처리 이후에 불려진다. 이를 조절함으로써 젤리 전이 시점을조절할 수 있다.
    /// </summary>
    public void RemoveChameleon(bool updateFrame = true)
    {
        // Unregisters the turn-end callback only if the piece was rainbow; updateFrame false lets
        // the caller delay the redraw.
        if (_equipment == Equipment.Chameleon)
            StageObject._stage.RemoveEndAction(ChameleonEndTurn);

        _equipment = Equipment.None;
        _hyperCategory = HyperCategory.Normal;

        if (updateFrame)
            UpdateFrame();
    }

    /// <summary>
    /// InitRefreshBlock removes the rainbow callback and UpdateRefreshBlock adds it back;
    /// PlayRefresh's start callback calls UpdateRefreshBlock, so the pair brackets a refresh
    /// without a double registration.
    /// </summary>
    public void InitRefreshBlock()
    {
        if (_equipment == Equipment.Chameleon)
            StageObject._stage.RemoveEndAction(ChameleonEndTurn);
    }

    public void UpdateRefreshBlock()
    {
        if (_equipment == Equipment.Chameleon)
            StageObject._stage.AddEndAction(ChameleonEndTurn);
    }

    /// <summary>
    /// 젤리를 지웠다 만들었다 하면서 이전(prev)젤리 -> 현재(current)로 번경된 경우 무지개 젤리가 두번 전이되는 경우가 있어서 그에 대한 
    /// Flag를 만들어 예외처리 하였습니다.
    /// </summary>
    public bool ignoreEndTurn;

    /// <summary>
    /// At turn end a rainbow piece changes color: to a random color when the stage allows all
    /// colors, otherwise back to its previous color. The fields change only when the animation
    /// calls back. ignoreEndTurn skips one turn and is then cleared.
    /// </summary>
    public void ChameleonEndTurn()
    {
        if (ignoreEndTurn)
        {
            ignoreEndTurn = false;
            return;
        }

        if (equipment != Equipment.Chameleon)
            return;

        Category prevCategory = Category.None;
        newCategoryByChameleon = Category.None;

        if (StageObject._stage.Data.canChangeToAllCategories)
        {
            prevCategory = _category;
            // The draw covers 0..maxCategory-1 and can return the current color, in which case the
            // piece looks the same after the change.
            newCategoryByChameleon = (Category)UnityEngine.Random.Range(0, StageObject._stage.Data.maxCategory);
        }
        else
        {
            prevCategory = _category;
            newCategoryByChameleon = _prevCategory;
        }

        // Counted up before the animation starts and down in its callback, so code waiting on
        // readyCount sees the change in progress.
        readyCount++;
        AudioController.Play(AudioNames.InGame.ChangeStar);

        // 여기서 애니메이션을 처리해선 안된다. 이미 모든 젤리가 고유한 조작간격을 가지고 변신하려 하는데.. 엉망인 채로 젤리 캐싱풀에 넣어버리는 경우도 있다.
        jewelAnimator.PlayUFOColorChange(() =>
        {
            _prevCategory = prevCategory;
            _category = newCategoryByChameleon;
            UpdateFrame();
            readyCount--;
        });
    }

    /// <summary>
    /// Shows the target color's star sprite and plays the change effect tinted with that color; it
    /// relies on newCategoryByChameleon set by ChameleonEndTurn.
    /// </summary>
    public void BlockUFO_CategoryChanged()
    {
        _sprite.SetJewelSprite(Momo.SpriteNames.Block.StarPrefix, newCategoryByChameleon);
        this.PlayMomoEffect(PrefabNames.Effect.eff_block_ufo_change, this.Pivot.position,
            fx => fx.SetColor(MomoExtension.BlockColor(newCategoryByChameleon)));

    }

    #endregion

    #region 랜덤 젤리 - 난수로 모양을 정함.
    /// <summary>
    /// 보드 초기화 등의 이유로 랜덤이 필요한 경우
    /// </summary>
    public void EquipRandom(bool isJustStarted = false)
    {
        // Only runs after the start; the one equipment it can add is the bomb turn, when the stage
        // data allows it.
        if (!isJustStarted)
        {
            bool getChanceBombTurnJewel = StageObject._stage.Data.hasBombTurnJewelChance;

            if (getChanceBombTurnJewel)
            {
                List<Equipment> equipMent = new List<Equipment>();

                if (getChanceBombTurnJewel)
                {
                    equipMent.Add(Equipment.BombTurn);
                }


                if (equipMent.Count > 0)
                {
                    int randomValue = UnityEngine.Random.Range(0, equipMent.Count);
                    Equipment getEquipment = equipMent[randomValue];

                    switch (getEquipment)
                    {
                        case Equipment.BombTurn:
                            EquipBombTurnRandomly();
                            break;
                    }
                }
            }
        }
    }
    #endregion

    #region 컨베이어
    /// <summary>
    /// Equip "Random"
    /// </summary>
    public void SetRandomJewelForconveyor(Transform parent)
    {
        // Resets the transform under the conveyor parent, gives a random color, and picks
        // equipment by weighted chance; the piece ends up hidden.
        gameObject.SetActive(true);
        transform.parent = parent;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        equipment = Equipment.None;
        category = StageObject._stage.GetRandomJewel();
        // Range(1, 10000) gives 1..9999. The ratios add up as thresholds: with bomb 100, windmill
        // 200, rainbow 300, draws up to 100 give a bomb, 101..300 Baram, 301..600 rainbow, and the
        // rest EquipRandom.
        var rand = UnityEngine.Random.Range(1, 10000);
        var ratio_bomb = StageObject._stage.Data.conveyorBombRatio;
        var ratio_baram = StageObject._stage.Data.conveyorBombRatio + StageObject._stage.Data.conveyorWindmillRatio;
        var ratio_chameleon = StageObject._stage.Data.conveyorBombRatio + StageObject._stage.Data.conveyorWindmillRatio + StageObject._stage.Data.conveyorChamleonRatio;
        if (rand <= ratio_bomb)
        {
            EquipBomb(StageObject._stage.Data.GetRandomBombTimer());
        }
        else if (rand <= ratio_baram)
        {
            EquipBaram();
        }
        else if (rand <= ratio_chameleon)
        {
            EquipChameleon();
        }
        else
        {
            EquipRandom();
        }

        // The piece ends hidden; UpdateClippingInfo or Hide(false) shows it again.
        AddRandomCount();
        Hide(true);
    }
    #endregion
}
