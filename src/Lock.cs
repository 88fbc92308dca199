using System;
using System.Collections.Generic;
using UnityEngine;

using Momo;


public class Lock : StageObjectAttachment
{
    /// <summary>
    /// Shared by all locks. ShuffleCatgoriesForRandom fills it, and OnGameStart takes one category
    /// per Random lock.
    /// </summary>
    private static Queue<Category> s_reservedRandomCategoryQueue;

    #region Member Variables

    public Action OnBreak;

    [SerializeField]
    private tk2dTextMesh _durability = null;

    [SerializeField]
    private tk2dSprite _block = null;

    private Action _blockScoreObservingCanceller = null;

    private Action _blockMergeObservingCanceller = null;

    private readonly float _breakScaleSeconds = 0.2f;

    private readonly Vector3 _breakScaleFactorToLock = new Vector3(1.2f, 1.2f, 1.0f);

    private readonly Vector3 _breakScaleFactorToWhitening = new Vector3(1.3f, 1.3f, 1.0f);

    private Category _category = Category.Random;

    #endregion

    /// <summary>
    /// 잠금에 대한 처리를 수행하기 전에 호출하여 무작위로 제공할 잠금의 카테고리들을 섞습니다.
    /// 무작위 카테고리 잠금에 무작위 카테고리를 제공할 때 카테고리 섞기의 순서는 항상 동일성이 보장됩니다.
    /// </summary>
    public static void ShuffleCatgoriesForRandom()
    {
        List<Category> categories = new List<Category>();
        // Relies on enum order: every value from Yellow up to, but not including, Random is a
        // colour, and each appears once.
        for (Category category = Category.Yellow; category < Category.Random; category = category + 1)
        {
            categories.Add(category);
        }
        categories.Shuffle();
        Lock.s_reservedRandomCategoryQueue = new Queue<Category>(categories);
    }

    #region Public Methods

    /// <summary>
    /// 잠금의 카테고리를 반환하거나 설정합니다.
    /// </summary>
    public Category category 
    {
        get { return this._category; }
        // 잠금의 기본 블럭 카테고리를 설정하여 잠금 자물쇠 스프라이트 교체 및
        // 기본 블럭 스프라이트를 보여줌/숨김 함
        set
        {
            this._category = value;
            // Random hides the base block. Any colour shows it with that colour's sprite.
            if (this._category == Category.Random)
            {
                if (this._block.gameObject.activeSelf)
                {
                    this._block.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!this._block.gameObject.activeSelf)
                {
                    this._block.gameObject.SetActive(true);
                }
                this._block.SetJewelSprite(SpriteNames.Block.BlockPrefix, this._category, SpriteNames.Block.DefaultPostFixOfAnimationBlock);
            }
        }
    }

    /// <summary>
    /// 잠금이 갖는 내구도를 반환하거나 설정합니다.
    /// </summary>
    public int durability
    {
        // Durability lives only in the text mesh. The getter parses it, so the text must hold an
        // integer.
        get { return Convert.ToInt32(this._durability.text); }
        set { this._durability.text = value.ToString(); }
    }

    public override void OnGameStart()
    {
        if(this.category == Category.Random)
        {
            // 무작위 카테고리에 카테고리를 제공합니다.
            this.category = Lock.s_reservedRandomCategoryQueue.Dequeue();
        }
    }

    public override void OnInitialize(GameObject stageObject, Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);

        // arguments[0] holds the category of the broken block.
        this._blockScoreObservingCanceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockBreaked,
            (notiType, arguments) => {
                this.TakeDamage((Category)arguments[0]);
            });

        // An I-type hyper also damages a lock whose category matches the jewel's previous
        // category.
        this._blockMergeObservingCanceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMergedToHyper, (notiType, arguments) =>
        {
            Jewel jewel = (Jewel)arguments[0];
            this.TakeDamage(jewel.category, jewel.hyperCategory, jewel._prevCategory);
        });
    }

    public override void OnRemove()
    {
        base.OnRemove();
        if(null != this._blockScoreObservingCanceller)
        {
            this._blockScoreObservingCanceller();
        }

        if(null != this._blockMergeObservingCanceller)
        {
            this._blockMergeObservingCanceller();
        }
    }

    /// <summary>
    /// 잠금이 차감에 성공하여 파괴되었을 때 부수 효과를 처리합니다.
    /// </summary>
    public override void OnPared()
    {
        // OnPared()는 StageObjectAttachment.Damage()에서 잠금이 차감되었을 때 호출된다.
        // 이 메서드의 수행 전에 잠금은 스테이지 객체에서 제거된다.
        // 그리고 이 메서드가 잠금 제거를 요청한다. (항등적으로 성공할 수 있도록 가드)
        // 따라서 이 메서드는 이 잠금이 스테이지 객체에 해당하는 경우에만 수행한다.
        if (!this._linkedStageObject.ContainObject(PrefabNames.Lock))
        {
            return;
        }

        // Observers are cancelled before the break animation, so blocks broken during it do no
        // further damage.
        if (null != this._blockScoreObservingCanceller)
        {
            this._blockScoreObservingCanceller();
        }
        if (null != this._blockMergeObservingCanceller)
        {
            this._blockMergeObservingCanceller();
        }
        AudioController.Play(AudioNames.InGame.BreakLock);
        // The lock grows to 1.2x while a whitened copy fades in and grows to 1.3x over 0.2 s.
        // Everything else waits for that tween.
        LeanTween.scale(this.gameObject, this._breakScaleFactorToLock, this._breakScaleSeconds);
        GameObject whiteningObject = this._linkedBaseHold.CreateFlyweightObject(
            PrefabNames.WhiteningLevelElement,
            Vector3.zero);
        tk2dSprite whiteningSprite = whiteningObject.GetComponent<tk2dSprite>();
        whiteningSprite.SetSprite(SpriteNames.Block.Lock);
        whiteningSprite.FadeIn(this._breakScaleSeconds);
        LeanTween.scale(whiteningObject, this._breakScaleFactorToWhitening, this._breakScaleSeconds).setOnComplete(() =>
        {
            // The whitened copy is released before the lock is removed and the hold reset.
            this._linkedBaseHold.ReleaseFlyweightObject(whiteningObject);
            // 잠금 파괴 연출 효과
            this._linkedBaseHold.CreateVertexColorAniEffectWithoutHeightAdjust(
                "BreakLock",
                Vector3.zero);

            // 스테이지의 이 부속 오브젝트 제거
            this._linkedStageObject.RemoveObject(PrefabNames.Lock);

            // 잠금 초기화
            this._linkedBaseHold.RemoveFixtureState();

            // 체인 끊어짐 처그
            DelegationWorker.DriveCoroutineWaitForSeconds(0.2f, () =>
            {
                // Neighbouring chains break 0.2 s after the lock is gone, so they can no longer
                // find it through this hold.
                this._linkedBaseHold.BreakNeighborLockChains();
            });

        });
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Example: a Yellow lock at durability 3 needs three Yellow breaks. Each call lowers
    /// durability by at most 1.
    /// </summary>
    private void TakeDamage(Category blockCategory, HyperCategory blockHyperCategory = HyperCategory.Normal, Category blockPrevCategory = Category.None)
    {
        if (this.category == blockCategory || (blockHyperCategory == HyperCategory.I && this.category == blockPrevCategory))
        {
            if (this.durability > 1)
            {
                this.durability -= 1;
            }
            else
            {
                // Durability stops at 0. OnBreak fires once and is cleared, so later matching
                // blocks do nothing.
                this.durability = 0;
                if (null != this.OnBreak)
                {
                    this.OnBreak();
                    this.OnBreak = null;
                }
            }
        }
    }
    #endregion
}
