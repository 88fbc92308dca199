/*
 * Serializes and restores the board's baseholds, keeps a queue of reserved refill colors for each
 * column, reopens the start popup for a retry, and plays most in-game visual effects. Burst and
 * effect requests are mostly wrapped as passive objects and added to _passiveListToAddImmediately;
 * one kind goes to the front of _passives instead. Other Stage code runs these passives. Short
 * sprite effects are taken from the shared _flyweights pool and released when their animation
 * ends, with any sorting-order change undone first. Boost-item visuals are loaded from Resources
 * as new instances and destroyed when their play-in sequence finishes.
 */
using Momo;
using DorroRa;
using DorroRa.InGame;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorroRa.Scene;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    /// <summary>
    /// Read-only view of _distributeTime; nothing in this part assigns it.
    /// </summary>
    public float distributeTime { get { return _distributeTime; } }

    #region callbackevents

    /// <summary>
    /// Opens the start popup for another try at the current map, filled with this run's missions,
    /// grade point, score, chapter and map data. The mode is worked out again from mapIndex, so a
    /// bonus map retried here still opens in GameMode.Bonus.
    /// </summary>
    void OnRetryNormalStage()
    {
        PopupManager.Instance.OpenPopup<GameStartPopupController>("GameStartPopupController", (popup) =>
        {
            // The popup callback can receive null, for example when the popup could not be opened,
            // and then nothing is filled in.
            if (popup == null)
                return;

            var playerStageData = DorroRa.GameDataExtensions.GetStageData(DorroRa.Repository.Data.player, mapIndex);
            bool isBonusStage = StageDataHelper.IsBonusStage(mapIndex);

            popup.SetGameStartPopupControllerOnInGame(isBonusStage ? GameMode.Bonus : GameMode.Normal, Scoreboard.instance.MissionInfoList.Select(m => m.MissionType),
             mapIndex, Scoreboard.instance.gradePointThree, Scoreboard.instance.Score, this._controls.LinkedChapterInfo, Data.InGameMapData, playerStageData.clear_medal);
        },
        null);
    }

    /// <summary>
    /// Same as OnRetryNormalStage, except the mode is always GameMode.Bonus and StageDataHelper is
    /// not consulted.
    /// </summary>
    void OnRetryBonusStage()
    {
        PopupManager.Instance.OpenPopup<GameStartPopupController>("GameStartPopupController", (popup) =>
        {
            if (popup == null)
                return;

            var playerStageData = DorroRa.GameDataExtensions.GetStageData(DorroRa.Repository.Data.player, mapIndex);
            popup.SetGameStartPopupControllerOnInGame(GameMode.Bonus, Scoreboard.instance.MissionInfoList.Select(m => m.MissionType),
                 mapIndex, Scoreboard.instance.gradePointThree, Scoreboard.instance.Score, this._controls.LinkedChapterInfo, Data.InGameMapData, playerStageData.clear_medal);
        },
        null);
    }

    void ReturnToLobby()
    {
        SceneController.Instance.LoadLobbyFromIngame();
    }
    #endregion

    #region mapdata serialize
    /// <summary>
    /// Walks _baseholds column by column and collects what each hold's Write returns. Holds that
    /// return null, for example when includeNonFixed excludes them, are left out. The list is
    /// therefore not a dense grid, and each entry must carry its own coordinates for SetMapData to
    /// place it.
    /// </summary>
    public List<object> GetMapData(bool includeNonFixed)
    {
        var baseholdsObjectList = new List<object>();

        foreach (var line in _baseholds)
        {
            foreach (var baseHold in line)
            {
                var obj = baseHold.Write(includeNonFixed);
                if (obj != null)
                    baseholdsObjectList.Add(obj);
            }
        }

        return baseholdsObjectList;
    }
    #endregion

    /// <summary>
    /// Expects each entry to be a Dictionary&lt;string, object&gt; holding at least "x" and "y".
    /// For example, an entry with x 3 and y 5 goes to _baseholds[3][5].Read, which receives the
    /// whole dictionary. Entries at or beyond MAX_BASE_WIDTH or MAX_BASE_HEIGHT are logged and
    /// skipped, and the loop carries on.
    /// </summary>
    public void SetMapData(List<object> bases)
    {
        for (int i = 0; i < bases.Count; ++i)
        {
            var bh = (Dictionary<string, object>)bases[i];
            // The coordinates are stored boxed as long, as JSON parsers commonly produce. A boxed
            // value must be unboxed to its exact type before narrowing, so a value boxed as int
            // here would throw InvalidCastException.
            var coordx = (int)(long)bh["x"];
            var coordy = (int)(long)bh["y"];

            if (coordx < Stage.MAX_BASE_WIDTH && coordy < Stage.MAX_BASE_HEIGHT)
            {
                _baseholds[coordx][coordy].Read(bh);
            }
            else
            {
                Logger.LogError("error basehold init");
            }
        }
    }

    public void OneTimeDistribute()
    {
    }

    /// <summary>
    /// Empties the whole reserved-color table, dropping the queues of every column.
    /// </summary>
    public void InitReservedBlockTable()
    {
        reservedBlockTable.Clear();
    }

    /// <summary>
    /// With needClear true, the default, the table is wiped once, and then every entry is added
    /// with needClear false. That way several entries for the same column add to one queue instead
    /// of clearing each other. A null list after the wipe leaves the table empty.
    /// </summary>
    public void ReserveBlockColor(List<ReserveBlockColorData> dataList, bool needClear = true)
    {
        if (needClear) //ingame에 초기화 
            InitReservedBlockTable();

        if (dataList != null)
            dataList.ForEach((data) =>
            {
                ReserveBlockColor(data, false);// 클리어 하지 말것
            });
    }

    /// <summary>
    /// When needClear is true, only this entry's own column queue is emptied. The entry's colors
    /// are then added in the order of data.blocks, each cast to Category.
    /// </summary>
    public void ReserveBlockColor(ReserveBlockColorData data, bool needClear)
    {
        if (data != null)
        {
            if (needClear && reservedBlockTable.ContainsKey(data.coordX))
                reservedBlockTable[data.coordX].Clear();

            data.blocks.ForEach((category) =>
            {
                ReserveBlockColor(data.coordX, (Category)category);
            });
        }
    }

    public void ReserveBlockColor(int coordX, Category category)
    {
        // A column's queue is created on its first reservation.
        if (!reservedBlockTable.ContainsKey(coordX))
            reservedBlockTable.Add(coordX, (new Queue<Category>()));

        reservedBlockTable[coordX].Enqueue(category);
    }

    /// <summary>
    /// The queue for each column is first in, first out, and each call removes what it returns. For
    /// example, after reserving A and then B on column 2, three calls return A, then B, then None.
    /// None is also returned for a column that never had a reservation.
    /// </summary>
    public Category GetReservedBlockColor(int coordX)
    {
        //조금 특이하다. 이웃 기둥 영향으로 리필해야할 블록색의 기둥이 사라졌을때 None이 리턴된다.
        if (!reservedBlockTable.ContainsKey(coordX))
            return Category.None;

        if (reservedBlockTable[coordX].Count <= 0)//큐에 아이템이 없을 경우
            return Category.None;

        return reservedBlockTable[coordX].Dequeue();
    }
    private bool _defaultBurstOnCurtain = false;
    /// <summary>
    /// Plain wrapper around _defaultBurstOnCurtain; this part of the class never reads it.
    /// </summary>
    public bool DefaultBurstOnCurtain
    {
        get { return _defaultBurstOnCurtain; }
        set { _defaultBurstOnCurtain = value; }
    }

    //consume effect
    public void ShowBaseHoldMarker(List<BaseHold> holds, int addOrder = 0, bool setJewelDrawingOrder = true)
    {
        // For each hold, shows its marker raised by addOrder. With setJewelDrawingOrder, the jewel
        // and its attachments are first reverted to their base drawing order, and only then offset
        // by addOrder.
        holds.ForEach(jewel =>
        {
            jewel.ShowBaseHoldMarker(addOrder);

            if (setJewelDrawingOrder)
            {
                jewel.RevertDrawingOrderWithAttachment();
                jewel.SetJewelSpriteDrawingOrderWithAttachments(addOrder, true);
            }
        });
    }

    /// <summary>
    /// Hides each marker over time seconds. Unless revertJewelDrawingOrder is false, the jewel's
    /// drawing order is then reverted and set again with order, which is 0 by default.
    /// </summary>
    public void HideBaseHoldMarker(List<BaseHold> holds, float time = 0.25f, bool revertJewelDrawingOrder = true, int order = 0)
    {
        holds.ForEach(jewel =>
        {
            jewel.HideBaseHoldMark(time);

            if (revertJewelDrawingOrder)
            {
                jewel.RevertDrawingOrderWithAttachment();
                jewel.SetJewelSpriteDrawingOrderWithAttachments(order, true);
            }
        });
    }

    /// <summary>
    /// Passing an integer literal as the second argument picks the overload above, because int
    /// matches addOrder exactly. A float picks this timed one. With hideTime at 0 or below, the
    /// markers stay until something else hides them.
    /// </summary>
    public void ShowBaseHoldMarker(List<BaseHold> holds, float hideTime, int addOreder = 0)
    {
        holds.ForEach(jewel =>
        {
            jewel.ShowBaseHoldMarker(addOreder);
        });

        if (hideTime > 0f)
        {
            // The delayed hide works on the list object as it is when the timer fires. Holds added
            // to or removed from the list before then change which markers get hidden.
            DelegationWorker.DriveCoroutineWaitForSeconds(hideTime, () =>
            {
                holds.ForEach(jewel => jewel.HideBaseHoldMark());
            });
        }
    }

    /// <summary>
    /// 선택된 타일 이미지 표시
    /// </summary>
    public void ShowBaseHoldSelectionMarker(BaseHold target, int addOrder = 0)
    {
        // Fetches the selection-mark object attached to the target and shows it at the target's
        // position, above the BaseHoldSelectionMarker order by addOrder. A null target, a missing
        // mark or a mark without BaseHoldMarker makes the call do nothing.
        if (target != null)
        {
            var mark = target.GetObject(PrefabNames.BaseholdSelectionMark);
            if (mark != null)
            {
                var component = mark.GetComponent<BaseHoldMarker>();
                if (component != null)
                {
                    component.Show(target.transform.position, ConstantValues.SpriteSortingOrder.Block.BaseHoldSelectionMarker + addOrder);
                }
            }
        }
    }

    /// <summary>
    /// Detaches the selection-mark object from the hold; a null target is ignored.
    /// </summary>
    public void HideBaseHoldSelectionMarker(BaseHold target)
    {
        if (target != null)
        {
            target.RemoveObject(PrefabNames.BaseholdSelectionMark, null);
        }
    }

    public MatchedBlockBurst ShowMatchedBlockBurst(BaseHold[] matchedJewels, bool enableBurstHyper = false, bool hideHyper = false,
        bool useItem = false,
        bool disableDamagePropagation = false,
        bool blockScaleEffect = true, bool drawingTile = false)
    {
        // The burst is only queued here. It is returned so the caller can keep a reference to it,
        // and it acts when Stage processes _passiveListToAddImmediately.
        var passive = new MatchedBlockBurst(this, matchedJewels, enableBurstHyper, hideHyper, useItem, disableDamagePropagation, blockScaleEffect, drawingTile);
        _passiveListToAddImmediately.Add(passive);

        return passive;
    }

    public void ShowMergingBlocksToHyper(Sequence matchedSequence)
    {
        // Unlike the other effects, the merge goes straight to the front of _passives, ahead of
        // every passive already in that list.
        _passives.AddFirst(new BlockMergingToHyper(this, matchedSequence));
    }

    public void ShowRocketBurst(Jewel rocketJewel, Category category, HyperCategory HyperCategory,
        BaseHold[] baseHoldToBreakFromHead, BaseHold[] baseHoldToBreakFromTail, bool useItem = false)
    {
        _passiveListToAddImmediately.Add(new RocketBurst(this, rocketJewel, category, HyperCategory, baseHoldToBreakFromHead, baseHoldToBreakFromTail, useItem));
    }

    public void ShowDoubleRocketBurst(BaseHold bursthold)
    {
        _passiveListToAddImmediately.Add(new DoubleRocketBurst(this, bursthold));
    }

    public void ShowSpecialBlockBurst(Jewel hyperJewel, BaseHold[] blocksToBreak, bool useItem)
    {
        _passiveListToAddImmediately.Add(new SpecialBlockBurst(this, hyperJewel, blocksToBreak, useItem));
    }

    public void ShowTargetBallBurst(Jewel hyperJewel, Jewel combi, bool useItem, System.Action onBurstComplete = null, Jewel startPoint = null)
    {
        _passiveListToAddImmediately.Add(new TargetBallBurst(this, startPoint, hyperJewel, combi, useItem, onBurstComplete));
    }

    public void ShowDoubleTargetBallBurst(Jewel hyperJewel, Jewel combi, System.Action onBurstComplete = null)
    {
        _passiveListToAddImmediately.Add(new DoubleTargetBallBurst(this, hyperJewel, combi, onBurstComplete));
    }

    public void ShowRainbowBallBurst(BaseHold rainbowBall, BaseHold combiBall, List<BaseHold> baseHoldsToBreak, HyperCategory typeToHyperize, System.Action onBurstComplete, bool useItem)
    {
        _passiveListToAddImmediately.Add(new RainbowBurst(this, rainbowBall, combiBall, baseHoldsToBreak, typeToHyperize, onBurstComplete, useItem));
    }

    public void ShowBigRocketBurst(BaseHold bursthold, Jewel combiJewel, Category category, HyperCategory rocketHyperCategory, System.Action onBurstComplete)
    {
        _passiveListToAddImmediately.Add(new BigRocketBurst(this, bursthold, combiJewel, category, rocketHyperCategory, onBurstComplete));
    }

    public void ShowDoubleBoomBallBurst(Jewel boomBall_1, Jewel boomBall_2, List<BaseHold> baseHoldsToBreak, System.Action onBurstComplete)
    {
        _passiveListToAddImmediately.Add(new DoubleBoomBallBurst(this, boomBall_1, boomBall_2, baseHoldsToBreak, onBurstComplete));
    }

    public void ShowDoubleRainbowBurst(System.Action onBurstComplete, BaseHold rainbowBall_1, BaseHold rainbowBall_2)
    {
        _passiveListToAddImmediately.Add(new DoubleRainbowBurst(this, onBurstComplete, rainbowBall_1, rainbowBall_2));
    }

    public void BurstQuestionBox(BaseHold target, bool useScaleEffect = true, bool damagedToNeighbors = true)
    {
        // A hold without a jewel has no box to open, so nothing is queued.
        if (null == target.jewel)
        {
            return;
        }

        _passiveListToAddImmediately.Add(new OpenQuestionBox(this, target, useScaleEffect, damagedToNeighbors));
    }

    /// <summary>
    /// Returns true only when the rock actually breaks. That needs a jewel on the hold, IsBaram
    /// set, a breakable jewel, the question box not open, and no earlier damage to this coordinate
    /// during the current match. A null target, a missing jewel or a hold that is not Baram returns
    /// false without touching any fixture.
    /// </summary>
    public bool BurstRock(BaseHold target)
    {
        #region __DEBUG_LOG__ [cover error log]
        if (null == target
            || target.jewel == null)
        {
            return false;
        }
        #endregion

        if (false == target.IsBaram)
        {
            return false;
        }

        if (target.isJewelBreakable && false == target.QuestionBoxOpen && false == ContainsDamagedBlockThisMatch(target.IDbyCoord))
        {
            // The notification sends the coordinate ID, so listeners can tell which tornado
            // cleared.
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnTornadoClear, target.IDbyCoord);

            target.jewel.Hide(true);

            target.PlayMomoEffect(PrefabNames.Effect.eff_block_tornado, target.jewel.Pivot.position);

            AudioController.Play(AudioNames.InGame.BreakRock);
            if (target.isDamagedFixture)
            {
                target.DamageAttachment(false, false);
            }

            // Records the coordinate so a second hit in the same match fails the check above and
            // does not break it again.
            AddDamagedBlockThisMatch(target.IDbyCoord);

            return true;
        }
        else
        {
            // If the rock does not break, a damaged fixture on the hold is still damaged.
            if (target.isDamagedFixture)
            {
                target.DamageAttachment(false, false);
            }
        }

        return false;
    }

    /// <summary>
    /// Plays the UFO effect at the jewel's pivot, tinted with the jewel's own category color. The
    /// hold must have a jewel.
    /// </summary>
    public void BurstStar(BaseHold target)
    {
        target.PlayMomoEffect(PrefabNames.Effect.eff_block_ufo, target.jewel.Pivot.position, (fx) =>
        {
            fx.SetColor(target.jewel.category.BlockColor());
        });
    }

    public void BreakNeighborLockChains(BaseHold target)
    {
        _passiveListToAddImmediately.Add(new LockChain.Breaker(this, target));
    }

    public void ShowBonusTimeByMissionClear(int selectionCount, System.Action<Jewel> onSelectedBaseHold)
    {
        _passiveListToAddImmediately.Add(new ClearBonusShow(this, selectionCount, onSelectedBaseHold));
    }

    /// <summary>
    /// Checks run in this order: a null hold or a hold with no jewel, then a cupcake, then
    /// Chameleon equipment, then a hidden jewel, then the normal effect. The first three cases
    /// never call onComplete. A hidden jewel calls it at once. In the normal case it is passed on
    /// to the effect. The tint comes from the category argument, not from the jewel.
    /// </summary>
    public void PlayDefaultBurstEffect(BaseHold burstTargetBaseHold, Category category, System.Action onComplete = null)
    {
        if (null == burstTargetBaseHold)
            return;

        if (burstTargetBaseHold.HasJewel())
        {
            if (burstTargetBaseHold.jewel.IsCupCake)
                return; //컵케이크는 블럭 이팩트를 호출하지 않는다.

            if (burstTargetBaseHold.jewel.equipment == Equipment.Chameleon)
            {
                // Chameleon blocks swap the normal effect for the hold's star burst.
                burstTargetBaseHold.BurstStar();
                return;
            }

            if (burstTargetBaseHold.jewel.IsHide)
            {
                if (onComplete != null)
                    onComplete();
                return;
            }

            burstTargetBaseHold.PlayMomoEffect(PrefabNames.Effect.eff_block_normal, burstTargetBaseHold.jewel.Pivot.position, (fx) =>
            {
                fx.SetColor(category.BlockColor());
            }, onComplete);
        }
    }

    //FYI
    //샤인은 effect layer에 타겟하여 sorting order를 설정한다.
    public void ShineBaseHolds(BaseHold targetHold, List<BaseHold> shiningBaseHoldList)
    {
        // Attaches a rainbow shine animator to the target and moves it onto the hold. If the list
        // already has holds, the new shine is synced to the first one's animation so all shines
        // stay in step; otherwise it starts fresh. The target joins the list only when an animator
        // was obtained. The caller owns the list and passes it to ReleaseShineBaseHolds later.
        var targetAnimator = targetHold.GetObject<tk2dSpriteAnimator>(PrefabNames.RainbowShineBasehold);
        if (targetAnimator != null)
        {
            targetAnimator.transform.position = targetHold.transform.position;

            if (shiningBaseHoldList.Count > 0)
            {
                var ani = shiningBaseHoldList[0].GetObject<tk2dSpriteAnimator>(PrefabNames.RainbowShineBasehold);
                targetAnimator.PlaySync(ani);
            }
            else
            {
                targetAnimator.Play();
            }

            //if open tutorial
            if (PopupManager.Instance.IsOpenedPopup("TutorialPopup"))
            {
                // While the tutorial popup is open, the shine is placed one order above BlockDim
                // so it shows through the dimming.
                targetAnimator.Sprite.SortingOrder = ConstantValues.SpriteSortingOrder.BlockDim + 1;
            }

            shiningBaseHoldList.Add(targetHold);
        }
    }

    /// <summary>
    /// Sets the shine back to the Block.Effect order before detaching it, undoing the tutorial
    /// raise so the detached object does not keep that order. The list itself is not cleared, so
    /// the caller must empty it before reuse.
    /// </summary>
    public void ReleaseShineBaseHolds(List<BaseHold> shiningBaseHoldList)
    {
        shiningBaseHoldList.ForEach((baseHold) =>
        {
            //if open tutorial
            if (PopupManager.Instance.IsOpenedPopup("TutorialPopup"))
            {
                var ani = baseHold.ExistObject<tk2dSpriteAnimator>(PrefabNames.RainbowShineBasehold);
                if (ani != null)
                {
                    ani.Sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.Effect;
                }
            }

            baseHold.RemoveObject(PrefabNames.RainbowShineBasehold);
        });
    }

    /// <summary>
    /// Bonus-time variant of ShineBaseHolds. It uses the vertex-color animator, starts the
    /// "BonusTimeBlockShine" clip when no shine is running yet, and sets the sprite to the BlockBg
    /// order. The hold's marker is shown even when no animator could be obtained.
    /// </summary>
    public void ShineBaseHoldsOnBonusTime(BaseHold targetHold, List<BaseHold> shiningBaseHoldList)
    {
        var targetAnimator = targetHold.GetObject<tk2dSpriteAnimator>(PrefabNames.VertexColorAniEffect);
        if (targetAnimator != null)
        {
            targetAnimator.transform.position = targetHold.transform.position;

            if (shiningBaseHoldList.Count > 0)
            {
                var ani = shiningBaseHoldList[0].GetObject<tk2dSpriteAnimator>(PrefabNames.VertexColorAniEffect);
                targetAnimator.PlaySync(ani);
            }
            else
            {
                targetAnimator.Play("BonusTimeBlockShine");
            }

            shiningBaseHoldList.Add(targetHold);

            var sprite = targetAnimator.gameObject.GetComponent<tk2dSprite>();

            //tk2dSpriteAnimator.GetOrAddComponent<tk2dSprite>() 는 포함되면 안됨
            //연관된 초기화로직..
            sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.BlockBg;
        }

        targetHold.ShowBaseHoldMarker(0);
    }

    public void ReleaseShineBaseHoldsOnBonusTime(List<BaseHold> shiningBaseHolds)
    {
        // Markers start hiding at once. The shine effects are removed 0.25 seconds later, after
        // their order is reset from BlockBg to Block.Effect.
        shiningBaseHolds.ForEach(baseHold => baseHold.HideBaseHoldMark());

        DelegationWorker.DriveCoroutineWaitForSeconds(0.25f, () =>
        {
            shiningBaseHolds.ForEach(baseHold =>
            {
                var effect = baseHold.ExistObject<tk2dSprite>(PrefabNames.VertexColorAniEffect);
                if (effect != null)
                {
                    effect.SortingOrder = ConstantValues.SpriteSortingOrder.Block.Effect;
                    baseHold.RemoveObject(PrefabNames.VertexColorAniEffect);
                }
            });
        });
    }

    /// <summary>
    /// Keeps the jewel that is on the hold at call time. When the booster-selection animation
    /// finishes, that same jewel's frame is refreshed and then onAction runs.
    /// </summary>
    public void AttachTransportBoosterItemEffect(BaseHold baseHold, System.Action onAction = null)
    {
        var jewel = baseHold.jewel;
        baseHold.PlayMomoEffect(PrefabNames.Effect.eff_block_boosteritem);
        jewel.Animator.SelectedAsBoosterItem(() =>
        {
            if (jewel != null)
                jewel.UpdateFrame();

            if (onAction != null)
                onAction();
        });
    }

    /// <summary>
    /// Raises the jewel to the Combo order for the animation. When the animation finishes, it
    /// refreshes whatever jewel the hold has at that point, which may be null.
    /// </summary>
    private void BoosterItemEffect(BaseHold baseHold)
    {
        baseHold.PlayMomoEffect(PrefabNames.Effect.eff_block_boosteritem);

        baseHold.jewel.SetSpriteOrder(ConstantValues.SpriteSortingOrder.Combo);
        baseHold.jewel.Animator.PlayBoosterItemEffectAnimation(() =>
        {
            if (null != baseHold.jewel)
            {
                baseHold.jewel.UpdateFrame();
            }
        });
    }

    /// <summary>
    /// Stores the category and type in boostCategory and _boostType for other Stage code to read,
    /// then starts the staggered throws. Each landing calls onShooted first and then plays the
    /// booster effect on that hold.
    /// </summary>
    public void BoostItemBurst(
        eBoostCategory category,
        eBoostType boostType,
        List<BaseHold> baseholds,
        List<HyperCategory> hyperCategoryList,
        System.Action<BaseHold, HyperCategory> onShooted
        )
    {
        boostCategory = category;
        _boostType = boostType;

        SpecialBlockThrow(baseholds, hyperCategoryList, (basehold, hyperCategory) =>
        {
            if (onShooted != null)
            {
                onShooted(basehold, hyperCategory);
            }

            BoosterItemEffect(basehold);
        });
    }

    /// <summary>
    /// Any category without a case maps to an empty path, which CreateBoostItemEffect logs and
    /// turns into null.
    /// </summary>
    private string GetBoostItemPrefabPath(eBoostCategory category)
    {
        switch (category)
        {
            case eBoostCategory.SpecialBlock:
                return "InGameBoostItem/SpecialBlock/BoostItemSpecialBlock";
            case eBoostCategory.TurnPlus:
                return "InGameBoostItem/TurnPlus/BoostItemTurnPlus";
            case eBoostCategory.PlusStar:
                return "InGameBoostItem/PlusStar/InGamePlusStar";
        }
        return string.Empty;
    }

    /// <summary>
    /// Loads the prefab from Resources on every call and creates a new, unpooled instance with a
    /// reset local transform. The caller is responsible for destroying it; the throw methods below
    /// do so in the PlayIn finish callback.
    /// </summary>
    private GameObject CreateBoostItemEffect(eBoostCategory boostType)
    {
        string path = GetBoostItemPrefabPath(boostType);

        if (string.IsNullOrEmpty(path))
        {
            Logger.LogError("[InGameBoostItem]not found prefab path - " + boostType);
            return null;
        }

        GameObject prefab = Resources.Load(path) as GameObject;
        if (null == prefab)
        {
            Logger.LogError("[InGameBoostItem]not found prefab path - " + path);
            return null;
        }

        var gameObj = GameObject.Instantiate(prefab);
        if (gameObj != null)
        {
            gameObj.SetActive(true);
            gameObj.transform.localPosition = Vector3.zero;
            gameObj.transform.localScale = Vector3.one;
            gameObj.transform.localRotation = Quaternion.identity;
        }

        return gameObj;
    }

    /// <summary>
    /// Lifts the jewel to the Curtain order during its booster animation. When the animation ends,
    /// a pooled pop effect is played at the jewel's position, above the curtain.
    /// </summary>
    public void AttachBoosterItemEffect(BaseHold baseHold)
    {
        var baseJewel = baseHold.jewel;

        baseJewel.SetSpriteOrder(ConstantValues.SpriteSortingOrder.Curtain);
        baseJewel.Animator.PlayBoosterItemEffectAnimation(() =>
        {
            //아이템 보소터 연출
            var twinkleObject = (GameObject)_flyweights.Acquire(PrefabNames.BoosterPop);
            var popAnimator = twinkleObject.GetComponent<tk2dSpriteAnimator>();

            if (null != popAnimator)
            {
                popAnimator.Sprite.SortingOrder = ConstantValues.SpriteSortingOrder.EffectOnCurtain;
                popAnimator.transform.position = baseJewel.transform.position;
                popAnimator.Play();
                popAnimator.AnimationCompleted += (animator, clip) =>
                {
                    if (twinkleObject != null)
                    {
                        _flyweights.Release(twinkleObject);
                        twinkleObject = null;
                    }
                    // The pooled animator keeps its event handlers across reuse. Clearing them
                    // stops this release from running again for whoever acquires the object next.
                    popAnimator.AnimationCompleted = null;
                };
            }
        });
    }

    /// <summary>
    /// Creates a new PlusStar instance and plays it in with 1 as the last argument. The start
    /// position from the first callback is ignored and only onShooted is called; the second
    /// callback destroys the instance.
    /// </summary>
    public void PlusStarThrow(System.Action onShooted)
    {
        GameObject prefab = CreateBoostItemEffect(eBoostCategory.PlusStar);
        if (null == prefab)
        {
            Logger.LogError("[ShootAnimation]prefab not find - " + eBoostCategory.PlusStar);
            return;
        }

        var component = prefab.GetComponent<BoostItemEvent>();
        if (component != null)
        {
            component.PlayIn((startPosition) =>
            {
                onShooted();
            }, () =>
            {
                GameObject.Destroy(prefab);
                prefab = null;
            }, 1);
        }
    }

    /// <summary>
    /// TurnPlus version of PlusStarThrow, with the same callback order and destruction.
    /// </summary>
    public void TurnPlusThrow(System.Action onShooted)
    {
        GameObject prefab = CreateBoostItemEffect(eBoostCategory.TurnPlus);
        if (null == prefab)
        {
            Logger.LogError("[InGameBoostItem]prefab not find - " + eBoostCategory.TurnPlus);
            return;
        }

        var component = prefab.GetComponent<BoostItemEvent>();
        if (component != null)
        {
            component.PlayIn((startPosition) =>
            {
                onShooted();
            }, () =>
            {
                GameObject.Destroy(prefab);
                prefab = null;
            }, 1);
        }
    }

    /// <summary>
    /// One throw: wait time seconds, mark the hold, play the first sound, then run the BoostItem
    /// effect with the hold's category and hyper. When the effect reports its landing, the second
    /// sound plays, onShooted runs, and the marker is hidden. The effect must be a
    /// MomoEffect_BoostItem.
    /// </summary>
    protected IEnumerator SpecialBlockThrow(float time, BaseHold basehold, HyperCategory hyper , System.Action<BaseHold, HyperCategory> onShooted)
    {
        yield return new WaitForSeconds(time);
        basehold.ShowBaseHoldMarker(0);

        AudioController.Play("SFX_BoostItem_1");

        basehold.PlayMomoEffect(PrefabNames.Effect.BoostItem, fx =>
         {
             var effect = fx as MomoEffect_BoostItem;
             effect.SetBoostItem(basehold.category, hyper, () =>
             {
                 AudioController.Play("SFX_BoostItem_2");
                 if (onShooted != null)
                 {
                     onShooted(basehold, hyper);
                 }

                 basehold.HideBaseHoldMark();
             });
         }, () =>
         {
         });
    }

    /// <summary>
    /// The i-th hold waits i × 0.2 s, so the delays are 0, 0.2 and 0.4 for three holds. The delay
    /// and hyperCategoryList[i] are read when StartCoroutine is called, before i++, so each
    /// coroutine gets its own values. hyperCategoryList needs at least as many entries as
    /// baseholds.
    /// </summary>
    public void SpecialBlockThrow(List<BaseHold> baseholds, List<HyperCategory> hyperCategoryList, System.Action<BaseHold, HyperCategory> onShooted)
    {
        int i = 0;
        baseholds.ForEach(bh =>
        {
            StartCoroutine(SpecialBlockThrow(i * 0.2f, bh, hyperCategoryList[i], onShooted));
            i++;
        });
    }

    #region effect
    /// <summary>
    /// These four wrappers only choose the pooled prefab and whether the sprite is shifted by its
    /// image height: VertexColor and Addative shift it, while WithoutHeightAdjust and Overray do
    /// not.
    /// </summary>
    public GameObject CreateVertexColorAniEffect(string animationName, Vector3 position, System.Action onComplete = null)
    {
        return CreateSpriteAnimationEffect("VertexColorAniEffect", animationName, true, position, onComplete);
    }

    public GameObject CreateVertexColorAniEffectWithoutHeightAdjust(string animationName, Vector3 position, System.Action onComplete = null)
    {
        return CreateSpriteAnimationEffect("VertexColorAniEffect", animationName, false, position, onComplete);
    }

    public GameObject CreateAddativeColorAniEffect(string animationName, Vector3 position, System.Action onComplete = null)
    {
        return CreateSpriteAnimationEffect("AddativeColorAniEffect", animationName, true, position, onComplete);
    }

    public GameObject CreateOverrayColorAniEffect(string animationName, Vector3 position, System.Action onComplete = null)
    {
        return CreateSpriteAnimationEffect("OverrayColorAniEffect", animationName, false, position, onComplete);
    }

    /// <summary>
    /// Takes an instance from the shared pool and places it at the world position. A failed acquire
    /// is logged and returns null.
    /// </summary>
    public GameObject CreateFlyweightObject(GameObject prefab, Vector3 position)
    {
        var obj = (GameObject)_flyweights.Acquire(prefab);
        if (null == obj)
        {
            Logger.LogError("[Stage+Effect/CreateSpriteEffect]FAILED - " + prefab.name);
            return null;
        }

        obj.transform.position = position;
        return obj;
    }

    public GameObject CreateFlyweightObject(string prefabName, Vector3 position)
    {
        var obj = (GameObject)_flyweights.Acquire(prefabName);
        if (null == obj)
        {
            Logger.LogError("[Stage+Effect/CreateSpriteEffect]FAILED - " + prefabName);
            return null;
        }

        obj.transform.position = position;
        return obj;
    }

    /// <summary>
    /// Takes the pooled bomb object, grows it from the start scale to the end scale over 0.5 s with
    /// ease-in, and releases it when the tween ends. A BreakBomb sprite effect plays at the same
    /// spot without a height shift.
    /// </summary>
    public void ActivateBombExplosion(Category blockCategory, Vector3 position)
    {
        var explosionObject = (GameObject)_flyweights.Acquire("BombExplosion");

        explosionObject.transform.localScale = ConstantValues.Bomb.ExplosionStartScale;
        explosionObject.transform.position = position;
        LeanTween.scale(explosionObject, ConstantValues.Bomb.ExplosionEndScale, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            _flyweights.Release(explosionObject);
        });

        CreateVertexColorAniEffectWithoutHeightAdjust("BreakBomb", position);
    }
    #endregion

    /// <summary>
    /// Raises the pooled sprite's order by Curtain while it plays and lowers it by the same amount
    /// before release. For example, a base order B becomes B + Curtain during play and B again
    /// afterwards, so repeated use never piles up the offset. onComplete runs before the object
    /// returns to the pool.
    /// </summary>
    private GameObject CreateSpriteAnimationEffect(string prefabName, string animationName, bool adjustPostionByImageHeight, Vector3 position, System.Action onComplete)
    {
        GameObject effectObject = CreateFlyweightObject(prefabName, position);

        tk2dSprite sprite = effectObject.GetComponent<tk2dSprite>();
        sprite.SortingOrder += ConstantValues.SpriteSortingOrder.Curtain; //공용 flyweight에 관련되어있기에 설정하는 식으로 되어있다.
        if (adjustPostionByImageHeight)
        {
            sprite.AdjustPositionOfEffectSequenceSprite(); // 위치.
        }

        tk2dSpriteAnimator animator = effectObject.GetComponent<tk2dSpriteAnimator>();
        animator.Play(animationName);
        // Assigning the handler, rather than adding one with +=, replaces any handler left on the
        // pooled animator. Setting it to null afterwards keeps it from firing on the next use.
        animator.AnimationCompleted = (complatedAnimator, clip) =>
        {
            if (onComplete != null)
                onComplete();

            sprite.SortingOrder -= ConstantValues.SpriteSortingOrder.Curtain;
            _flyweights.Release(effectObject);
            animator.AnimationCompleted = null;
        };

        return effectObject;
    }
}
