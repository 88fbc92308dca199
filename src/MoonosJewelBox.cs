/*
 * Runs a jewel box that breaks after three hits. Damage and neighbour bursts both go through
 * RemoveSlime, which counts the hit, advances the sprite frame and, on the third hit, sends the
 * jewel-clear notification and removes the object once the break effect ends. A self-rescheduling
 * idle effect plays a clip matched to the hit count. Each setup method resets shared state through
 * Init first.
 */
using System.Collections;
using UnityEngine;

public class MoonosJewelBox : StageObjectAttachment
{
    public enum CATEGORY
    {
        NONE = -1,

        SALLY = 0,
        EDWARD,
        LEONARD,

        MAX = SALLY + 3
    }

    /// <summary>
    /// removedCount stays within 0..MAX_COUNT, so sprite frames run from 1 to 4.
    /// </summary>
    public const int MAX_COUNT = 3;

    [SerializeField]
    private tk2dSprite mainSprite = null;

    [SerializeField]
    private Animation boxAnimation = null;

    [SerializeField]
    private tk2dTextMesh countTextMesh = null;

    public tk2dSpriteAnimator BlockEffect = null;
    private string blockEffectAnimationFormat;

    private float blockIdleEffectDelay = 0.2f;
    /// <summary>
    /// Seconds between idle effect repeats; the 0.2 above is the delay before each clip starts.
    /// </summary>
    private float blockIdleEffectRepeatingime = 10f;
    private int removedCount = 0;

    /// <summary>
    /// Blocks further hits until the break effect callback clears it.
    /// </summary>
    private bool removing = false;

    private CATEGORY _category = CATEGORY.NONE;

    public tk2dTextMesh Count
    {
        get { return countTextMesh; }
    }

    public CATEGORY category
    {
        get
        { return _category; }

        // Ignores an unchanged value, then clamps before refreshing the sprite; NONE (-1) is
        // stored as SALLY (0).
        set
        {
            if (_category == value)
            { return; }

            _category = value;
            _category = (CATEGORY)Mathf.Clamp((int)_category, 0, (int)CATEGORY.MAX);
            UpdateFrame();
        }
    }

    public override void Damage()
    {
        RemoveSlime();
    }

    public override void OnNeighborBlockBurst()
    {
        RemoveSlime();
    }

    /// <summary>
    /// Jewel sprites always use frame 4, the frame a box shows after three hits; a category outside
    /// the three cases leaves the colour part empty.
    /// </summary>
    public static string SpriteName(CATEGORY slimeType, int frameNo, bool isJewelry)
    {
        string slimeColor = string.Empty;

        switch (slimeType)
        {
            case CATEGORY.SALLY:
                slimeColor = "Blue";
                break;
            case CATEGORY.EDWARD:
                slimeColor = "Yellow";
                break;
            case CATEGORY.LEONARD:
                slimeColor = "Purple";
                break;
        }

        return string.Format(Momo.SpriteNames.Block.MoonosJewelBoxNameFormat,
                             slimeColor, isJewelry ? 4 : frameNo);
    }

    private void OnEnable()
    {
        mainSprite.SetAlpha(1f);
    }

    /// <summary>
    /// Shared reset used by all three setup methods; opacity is restored only while the sprite is
    /// active in the hierarchy.
    /// </summary>
    private void Init()
    {
        transform.localScale = Vector3.one;
        removing = false;
        removedCount = 0;

        if (mainSprite.gameObject.activeInHierarchy)
        {
            mainSprite.SetAlpha(1f);
        }

        mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.BlockImage;
        mainSprite.transform.localScale = Vector3.one;

        BlockEffect.StopAndResetFrame();
        BlockEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes the field directly, bypassing the property's early return and clamp, then starts the
    /// idle loop and shows frame 1.
    /// </summary>
    public void SetCategory(CATEGORY eggCategory)
    {
        Init();

        _category = eggCategory;
        countTextMesh.gameObject.SetActive(false);

        PlayBlockIdleEffect();
        UpdateFrame();
    }

    /// <summary>
    /// Stops the idle loop and effect, then shows the count text and jewel sprite without changing
    /// the stored category.
    /// </summary>
    public void SetAsGuideBlock(CATEGORY eggCategory)
    {
        Init();

        CancelInvoke();
        StopAllCoroutines();
        BlockEffect.AnimationCompleted = null;
        BlockEffect.gameObject.SetActive(false);

        countTextMesh.gameObject.SetActive(true);
        mainSprite.SetSprite(SpriteName(eggCategory, 1, true));
    }
    public void SetFlyToMissionBoard(CATEGORY eggCategory)
    {
        Init();

        CancelInvoke();
        StopAllCoroutines();
        BlockEffect.AnimationCompleted = null;
        BlockEffect.gameObject.SetActive(false);

        _category = eggCategory;
        countTextMesh.gameObject.SetActive(false);
        mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;
        mainSprite.SetSprite(SpriteName(eggCategory, 1, true));
    }

    /// <summary>
    /// Example: the third hit raises removedCount to 3, shows frame 4, clears the hold's fixture
    /// state, fades the sprite over 0.25 s and notifies with category and coordinate ID; the object
    /// is removed only when the break effect ends.
    /// </summary>
    private void RemoveSlime()
    {
        if (removing)
        {
            return;
        }

        removing = true;

        string removeEffectRelativePath = "BreakMoonosJewelBox";

        AudioController.Play(AudioNames.InGame.BreakSticky);

        ++removedCount;

        boxAnimation.Play();

        removedCount = Mathf.Clamp(removedCount, 0, MAX_COUNT);
        UpdateFrame();

        PlayBlockIdleEffect();

        bool end = (removedCount >= MAX_COUNT);

        if (end)
        {
            _linkedBaseHold.RemoveFixtureState();
            mainSprite.FadeOut(.25f);
            Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnEggClear_FindMoonosJewel, this.category, _linkedBaseHold.IDbyCoord);
        }

        // Every hit's callback clears removing; on the last hit it also cancels the idle loop and
        // coroutines before removing the object.
        _linkedBaseHold.CreateVertexColorAniEffectWithoutHeightAdjust(removeEffectRelativePath, Vector3.zero, () =>
        {
            if (end)
            {
                CancelInvoke();
                StopAllCoroutines();
                _linkedBaseHold.RemoveObject(Momo.PrefabNames.MoonosJewelBox);
            }

            removing = false;
        });
    }

    /// <summary>
    /// Each call cancels pending Invokes and queues itself again, so one Invoke loop runs at a
    /// time; nothing is scheduled while inactive.
    /// </summary>
    private void PlayBlockIdleEffect()
    {
        if (gameObject.activeInHierarchy)
        {
            CancelInvoke();
            Invoke("PlayBlockIdleEffect", blockIdleEffectRepeatingime);

            StartCoroutine(WaitEffectDelay(blockIdleEffectDelay, () =>
            {
                PlayBlockEffect(_category, removedCount + 1);
                StopCoroutine("WaitBlockEffectDelay");
            }));
        }
    }

    private IEnumerator WaitEffectDelay(float delay, System.Action onNext)
    {
        yield return new WaitForSeconds(delay);

        if (onNext != null)
        { onNext(); }
    }

    /// <summary>
    /// Index 1 and 2 use the shared clip, 3 the category's colour clip, above 3 nothing plays; for
    /// example SALLY at index 3 plays Jewelbox_Blue_3.
    /// </summary>
    private void PlayBlockEffect(CATEGORY eggCategory, int index)
    {
        if (index > 3)
        {
            return;
        }

        if (index <= 2)
        {
            blockEffectAnimationFormat = "Jewelbox_All_{0}";
        }
        else
        {
            switch (category)
            {
                case CATEGORY.SALLY:
                    blockEffectAnimationFormat = "Jewelbox_Blue_{0}";
                    break;
                case CATEGORY.EDWARD:
                    blockEffectAnimationFormat = "Jewelbox_Yellow_{0}";
                    break;
                case CATEGORY.LEONARD:
                    blockEffectAnimationFormat = "Jewelbox_Purple_{0}";
                    break;
            }
        }

        blockEffectAnimationFormat = string.Format(blockEffectAnimationFormat, index);

        // A clip already playing is left alone; otherwise the animator is shown, restarted and
        // hidden again on completion.
        if (!BlockEffect.IsPlaying(blockEffectAnimationFormat))
        {
            BlockEffect.gameObject.SetActive(true);
            BlockEffect.StopAndResetFrame();

            BlockEffect.Play(blockEffectAnimationFormat);
            BlockEffect.AnimationCompleted = delegate (tk2dSpriteAnimator complatedAnimator, tk2dSpriteAnimationClip clip)
            {
                BlockEffect.AnimationCompleted = null;
                BlockEffect.gameObject.SetActive(false);
            };
        }
    }

    private void UpdateFrame()
    {
        mainSprite.SetSprite(SpriteName(_category, removedCount + 1, false));
    }
}
