/*
 * Drives the match-3 stage's turn loop as queued steps and turns pointer input into swaps. Each
 * IEvent step does its work in Process(Stage), removes itself with s.Remove, and queues what
 * follows with AddFirst or AddLast. A turn goes Fall → Match → CheckCombo or the judge's Apply,
 * and TurnEnd phases loop back through Match or a fall. The static Jewel.readyCount is the shared
 * gate: while it is above zero, effects are still playing, and WaitForEffect holds the queue until
 * it drops to zero. Pointer input goes PickLhs → PickRhs → Stage.CheckSwapForInput, and
 * special-jewel pairs are resolved by HyperCombination's coroutines.
 */
using System;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;
using EasyFileSave;

using UniRx;

/// <summary>
/// 가로 maxColumn 세로 maxRow개의 마나를 담는 틀
/// 매치 3 스테이지
/// </summary>
public partial class Stage : MonoBehaviour
{
    public partial class TurnEnd : IEvent
    {
        /// <summary>
        /// Runs one turn-end phase. Every branch queues its follow-up before the Remove at the end,
        /// so each TurnEnd instance acts once and the queued step carries the loop on.
        /// </summary>
        public void Process(Stage s)
        {
            // When this flag is set, the phase switch is skipped. The big hammer is cleared, and
            // the stage then either waits for effects to finish or goes straight to matching.
            if (_checkCheckMultiBaseObjects)
            {
                s.ClearBigHammer();
                
                // readyCount above zero means effects are still running. WaitForEffect goes to the
                // front of the queue and calls AddFallFirstly only once the count reaches zero.
                // This keeps a fall from starting while jewels are still being broken.
                if (Jewel.readyCount > 0)
                {
                    s.AddFirst(new WaitForEffect(() =>
                     {
                         s.AddFallFirstly();
                     }));
                }
                else
                {
                    s.AddLast(new Match());
                }
            }
            else
            {
                switch(_turnEndProcess)
                {
                    case TurnEndState.CHECK_BUJANG:
                    {
                        // DevourNeighbor can start breaks, so readyCount is checked only after it
                        // has run.
                        s.DevourNeighbor();
                        if (Jewel.readyCount > 0)
                        {
                            s.AddFirst(new WaitForEffect(() =>
                            {
                                s.AddFallFirstly();
                            }));
                        }
                        else
                        {
                            s.AddLast(new Match());
                        }
                    }
                    break;

                    case TurnEndState.CHECK_END_ACTION:
                    {
                        if (s._turnEndAction != null)
                            s._turnEndAction.Invoke();

                        if (Jewel.readyCount > 0)
                        {
                            // This phase differs from its neighbours. When effects are pending,
                            // the Match is queued from inside the coroutine built by _delay
                            // instead of through WaitForEffect, and no fall is queued in either
                            // case.
                            s.StartCoroutine(s._delay(() =>
                            {
                                s.AddLast(new Match());
                            }));
                        }
                        else
                        {
                            s.AddLast(new Match());
                        }
                    }
                    break;

                    case TurnEndState.CHECK_CONVEYOR:
                    {
                        // The conveyor action runs before the readyCount check, so any breaks it
                        // starts make the stage wait and then fall.
                        if (s._conveyorAction != null)
                            s._conveyorAction.Invoke();

                        if (Jewel.readyCount > 0)
                        {
                            s.AddFirst(new WaitForEffect(() =>
                            {
                                s.AddFallFirstly();
                            }));
                        }
                        else
                        {
                            s.AddLast(new Match());
                        }
                    }
                    break;

                    case TurnEndState.CHECK_FREEZE_SNOWFLAKE:
                    {
                        if (s._freezeSnowFlakeAction != null)
                            s._freezeSnowFlakeAction.Invoke();

                        // The Match is queued without checking readyCount. Match returns early
                        // without removing itself while HasJewelsToBreak is true, so it retries on
                        // its next Process call.
                        s.AddLast(new Match());
                    }
                    break;

                    case TurnEndState.CHECK_MULTIPLY_SNOWFLAKE:
                    {
                        if (s._multiplySnowFlakeAction != null)
                        {
                            s._multiplySnowFlakeAction.Invoke();
                            // The multiply action is cleared after it runs, so it fires only once.
                            // The freeze, conveyor, end and bomb actions are left set and fire
                            // again on later turn ends.
                            s._multiplySnowFlakeAction = null;
                        }

                        if (Jewel.readyCount > 0)
                        {
                            s.AddFirst(new WaitForEffect(() =>
                            {
                                s.AddFallFirstly();
                            }));
                        }
                        else
                        {
                            s.AddLast(new Match());
                        }
                    }
                    break;

                    case TurnEndState.CHECK_FIREFLY:
                    {
                        if (s._equipFireflyLightAction != null)
                        {
                            s._equipFireflyLightAction.Invoke();
                            // Like the multiply action, the firefly action is consumed on its
                            // first use.
                            s._equipFireflyLightAction = null;
                        }

                        if (Jewel.readyCount > 0)
                        {
                            s.AddFirst(new WaitForEffect(() =>
                            {
                                s.AddFallFirstly();
                            }));
                        }
                        else
                        {
                            s.AddLast(new Match());
                        }
                    }
                    break;

                    case TurnEndState.CHECK_BOMB_ACTION:
                    {
                        if (s._bombEndAction != null)
                        {
                            s._bombEndAction.Invoke();
                        }
 
                        s.AddLast(new Match());
                    }
                    break;

                    // CHECK_CLEAR and any state not listed above both end in the clear check.
                    case TurnEndState.CHECK_CLEAR:
                    default:
                    {
                        s.AddEvent_CheckClear();
                    }
                    break;
                }
            }

            // The removal happens after the follow-up is queued, whichever branch ran.
            s.Remove(this);
        }
    }

    /// <summary>
    /// A gate step: it stays in the queue, doing nothing, until Jewel.readyCount reaches zero, and
    /// then runs its continuation exactly once.
    /// </summary>
    public class WaitForEffect : IEvent
    {
        private System.Action _next;

        /// <summary>
        /// next may be null; in that case the step only waits and then removes itself.
        /// </summary>
        public WaitForEffect(System.Action next)
        {
            _next = next;
        }

        public void Process(Stage s)
        {
            // The count is polled on each Process call instead of being awaited, so the step costs
            // one check per call while effects play.
            if (Jewel.readyCount > 0)
                return;

            // The step removes itself before running the callback, so anything the callback queues
            // is added after this step is already gone.
            s.Remove(this);

            if (_next != null)
                _next();
        }
    }

    public class Match : IEvent
    {
        /// <summary>
        /// Asks the judge for matches once no jewel is still waiting to break. The step is either
        /// handed on to Apply or replaced by a CheckCombo.
        /// </summary>
        public void Process(Stage s)
        {
            // Returning without Remove keeps this Match in the queue, so it retries until all
            // pending breaks are done.
            if (s.HasJewelsToBreak())
                return;

            HashSet<Jewel> bangs;

            var query = s.judge.Query(out bangs);

            // When the query is true, the judge applies the result and input is switched off. This
            // branch queues no next step itself.
            if (query)
            {
                s.judge.Apply();
                s.inputEnabled = false;
                s.Remove(this);
            }
            else
            {
                // With nothing to match, CheckCombo goes to the front so it runs before anything
                // else in the queue.
                s.AddFirst(new CheckCombo());
                s.Remove(this);
            }
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method outside editor builds.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        void LoggingCount(HashSet<Jewel> bangs)
        {
            Logger.Log("breaks : " + bangs.Count);
        }
    }

    public class Fall : IEvent
    {
        /// <summary>
        /// Building a Fall already has side effects: it clears the damaged-block record for the
        /// match, may notify listeners, and clears every cell's highlight.
        /// </summary>
        public Fall(Stage s, bool bypassNotify = false)
        {
            s.ClearDamagedBlockThisMatch();

            // With no grid there is nothing to move, so the constructor returns early and skips
            // both the notification and the highlight reset.
            if (s._baseholds == null)
            {
                Logger.Log("BaseHold is not Initialized.");
                s.Remove(this);

                return;
            }

            // bypassNotify lets a caller start a fall without raising the start-of-fall
            // notification.
            if (!bypassNotify)
                s.NotifyStartFall();

            //Check High Light
            for (int i = 0; i < s._baseholds.Length; i++)
            {
                // _baseholds is jagged, so each row's own Length is used.
                for (int j = 0; j < s._baseholds[i].Length; j++)
                {
                    s._baseholds[i][j].highlighted = false;
                }
            }
        }

        public void Process(Stage s)
        {
            // Each call moves jewels by the frame's elapsed time. The returned count is what keeps
            // the fall going.
            int count = s.MoveJewel(Time.deltaTime);

            // A count of zero ends the fall, and the step is replaced by a Match on the settled
            // board.
            if (count == 0)
            {
                s.Remove(this);
                s.AddLast(new Match());
            }
        }
    }

    /// <summary>
    /// Resolves an activated special jewel, alone or swapped with a partner. It picks the combined
    /// effect from the two hyperCategory values and runs most effects as stage coroutines.
    /// </summary>
    public class HyperCombination : Stage.IEvent
    {
        private readonly Jewel lhs;
        private readonly Jewel rhs;
        private Stage _stage;
        /// <summary>
        /// When set, _trigger forces the colour a rainbow ball clears. Category.None lets the
        /// colour be chosen by count.
        /// </summary>
        private Category _trigger;
        /// <summary>
        /// Passed through to the rainbow and target-ball bursts.
        /// </summary>
        private bool _useItem;

        public HyperCombination(Jewel lhs, Jewel rhs, Category trigger, bool useItem = false)
        {
            this.lhs = lhs;
            this.rhs = rhs;
            this._trigger = trigger;
            this._useItem = useItem;
        }

        public void Process(Stage s)
        {
            _stage = s;
            // The step removes itself at once, so the coroutines it starts run on after it has
            // left the queue.
            s.Remove(this);

            var seqs = _stage.judge.setOfSequences;

            // If lhs or rhs is the joint of a pending match sequence, it is taken out so it is not
            // also used as an ordinary match.
            foreach (var seq in seqs)
            {
                if (seq.joint == lhs)
                {
                    seq.Remove(lhs);
                }
                else if (rhs && seq.joint == rhs)
                {
                    seq.Remove(rhs);
                }
            }

            if (rhs)
            {
                // 조합1 + 조합1 ( 레인보우볼 + 레인보우볼 )
                if (lhs.hyperCategory == HyperCategory.I && rhs.hyperCategory == HyperCategory.I)
                {
                    _stage.AchieveHyper(HyperCategory.CombII, lhs.basehold);
                    _stage.StartCoroutine(_BreakAllJewels(_stage, lhs.basehold, rhs.basehold));

                    _stage.breakHyperTurn |= HyperCategory.CombII;

                    return;
                }
                // 레인보우 볼 + 일반 젬 교환 시
                else if (lhs.hyperCategory == HyperCategory.I || rhs.hyperCategory == HyperCategory.I)
                {
                    var target = lhs.hyperCategory != HyperCategory.I ? rhs : lhs;
                    var remainder = lhs.hyperCategory == HyperCategory.I ? rhs : lhs;

                    _stage.AchieveHyper(HyperCategory.I, target.basehold);
                    s.StartCoroutine(BreakSameCategoryJewels(s, target.basehold, remainder.basehold, _useItem));

                    return;
                }
                // 서로 타겟볼끼리 조합 시
                else if (lhs.hyperCategory == HyperCategory.TargetBall && rhs.hyperCategory == HyperCategory.TargetBall)
                {
                    s.StartCoroutine(ShowBurstDoubleTagetBall(s, lhs, rhs));
                    return;
                }
                // 타겟볼과 다른 인자와 교체 시
                else if (lhs.hyperCategory == HyperCategory.TargetBall || rhs.hyperCategory == HyperCategory.TargetBall)
                {
                    s.StartCoroutine(ShowTagetBallCombi(s, lhs, rhs));
                    return;
                }
                // 레인보우 볼 자체 블록 + 로켓(4줄)
                else if (IsFiveSequence(lhs) && (rhs.hyperCategory & HyperCategory.Four) == HyperCategory.Four)
                {
                    // The Five bit set is combined with Four and Comb so the turn records a
                    // combined burst.
                    _stage.breakHyperTurn |= lhs.hyperCategory | HyperCategory.Four | HyperCategory.Comb;

                    // In this branch the rocket and combo arguments are both rhs, and the burst is
                    // centred on lhs's cell.
                    BreakThreeLines(rhs, rhs, lhs.basehold);
                }
                // 로켓 + 레인보우 볼 자체 블록 ( 3줄 교환 )
                else if (IsFiveSequence(rhs) && (lhs.hyperCategory & HyperCategory.Four) == HyperCategory.Four)
                {
                    _stage.breakHyperTurn |= rhs.hyperCategory | HyperCategory.Four | HyperCategory.Comb;

                    BreakThreeLines(lhs, rhs, lhs.basehold);
                }
                // 폭탄볼 + 폭탄볼
                else if (lhs.hyperCategory == HyperCategory.BoomBall && rhs.hyperCategory == HyperCategory.BoomBall)
                {
                    // If either cell has an active colour tile, both cells paint it and are marked
                    // unchecked before the burst.
                    var checkTile = lhs.basehold.IsActiveColorTile || rhs.basehold.IsActiveColorTile;
                    if (checkTile)
                    {
                        lhs.basehold.DrawingColorTile();
                        lhs.basehold.CheckedColorTile = false;

                        rhs.basehold.DrawingColorTile();
                        rhs.basehold.CheckedColorTile = false;
                    }

                    _stage.StartCoroutine(SetBurstDoubleBoomBall(_stage, lhs, rhs));
                }
                // 로켓 + 로켓
                else if (IsFiveSequence(lhs) && IsFiveSequence(rhs))
                {
                    // Two jewels that both carry the Five bits use the same double-burst coroutine
                    // as two BoomBalls.
                    _stage.StartCoroutine(SetBurstDoubleBoomBall(_stage, lhs, rhs));
                    return;
                }
                // 로켓 + 폭탄
                else
                {
                    // This is the fallback for any remaining pair. Both jewels are hidden and
                    // their cells banged without chaining, and the cells are flagged as targeted
                    // by a special block before the double rocket burst plays at lhs.
                    _stage.AchieveHyper(HyperCategory.CombFF, lhs.basehold);

                    _stage.breakHyperTurn |= HyperCategory.CombFF;

                    var checkTile = lhs.basehold.IsActiveColorTile || rhs.basehold.IsActiveColorTile;
                    if (checkTile)
                    {
                        lhs.basehold.DrawingColorTile();
                        lhs.basehold.CheckedColorTile = false;

                        rhs.basehold.DrawingColorTile();
                        rhs.basehold.CheckedColorTile = false;
                    }

                    _stage.AchieveHyper(lhs.hyperCategory, lhs.basehold);
                    _stage.AchieveHyper(rhs.hyperCategory, rhs.basehold);

                    lhs.basehold.jewel.Hide(true);
                    rhs.basehold.jewel.Hide(true);
                    lhs.basehold.NormalBang(false, false);
                    rhs.basehold.NormalBang(false, false);
                    lhs.basehold.SpecialBlockTargetedBlock = true;
                    rhs.basehold.SpecialBlockTargetedBlock = true;

                    _stage.ShowDoubleRocketBurst(lhs.basehold);
                }
            }
            else
            {
                if (lhs.hyperCategory == HyperCategory.I)
                {
                    s.StartCoroutine(BreakSameCategoryJewels(s, lhs.basehold, null, _useItem));
                    return;
                }
                else if (lhs.hyperCategory == HyperCategory.P)
                {
                    _stage.StartCoroutine(_BreakNeighborJewels(lhs.basehold, null));
                    return;
                }
                else
                {
                    var strL = "NULL";
                    var strR = "NULL";

                    if (lhs != null)
                    {
                        var tLhs = lhs.hyperCategory;
                        strL = tLhs.ToString();
                    }

                    if (rhs != null)
                    {
                        strR = rhs.hyperCategory.ToString();
                    }

                    var msg = string.Format(
                        "[StageHyper]Unknown Hyper combination - L : {0}, R : {1}", strL, strR);
                    Logger.LogError(msg);
                }
            }
        }

        bool IsFiveSequence(Jewel j)
        {
            // This is a full bit-mask test, so any category that contains every Five bit passes,
            // including combined values such as Five|I|Comb.
            return (j.hyperCategory & HyperCategory.Five) == HyperCategory.Five;
        }

        /// <summary>
        /// Handles rainbow + rainbow. Both jewels are flagged while the burst plays, the coroutine
        /// waits each frame until the burst callback fires, and then both cells are banged and
        /// their flags cleared.
        /// </summary>
        IEnumerator _BreakAllJewels(Stage stage, BaseHold target, BaseHold remainder)
        {
            target.jewel.breakIHyper = true;
            remainder.jewel.breakIHyper = true;

            // When either cell has a colour tile, target paints it and is marked unchecked, while
            // remainder is marked checked.
            bool drawingTile = target.IsActiveColorTile;
            if (remainder != null)
            {
                drawingTile |= (remainder.IsActiveColorTile);
            }

            if (drawingTile)
            {
                target.DrawingColorTile();
                target.CheckedColorTile = false;

                if (remainder != null)
                {
                    remainder.CheckedColorTile = true;
                }
            }

            bool burstCompleted = false;

            stage.ShowDoubleRainbowBurst(() =>
            {
                burstCompleted = true;
                stage.NotifyBurstHyperBlock(HyperCategory.CombII);
            }, target, remainder);

            while(!burstCompleted)
            {
                yield return null;
            }

            target.NormalBang(false, false);
            remainder.NormalBang(false, true);

            target.jewel.breakIHyper = false;
            remainder.jewel.breakIHyper = false;

            // There is a half-second pause after the bangs before the coroutine ends.
            yield return new WaitForSeconds(.5f);
        }

        /// <summary>
        /// A set _trigger wins. Otherwise categories 0 to maxCategory-1 are scanned, skipping any
        /// in exceptionList, and the one with the most breakable jewels is chosen. Because the
        /// comparison is strict, ties keep the lower index: counts {3,7,7} pick 1. If every count
        /// is zero, the result stays Yellow.
        /// </summary>
        void SelectedRainBowTargetCategory(ref Category _selCategory, List<int> exceptionList = null)
        {
            if (_trigger != Category.None)
            {
                _selCategory = _trigger;
            }
            else
            {
                _selCategory = Category.Yellow;
                int jewelCount = 0;
                int maxCount = 0;

                for (int i = 0; i < _stage.Data.maxCategory; ++i)
                {
                    if (exceptionList != null && exceptionList.Contains(i))
                        continue;

                    jewelCount = _stage.GetBreakableCount((Category)i);

                    if (maxCount < jewelCount)
                    {
                        maxCount = jewelCount;
                        _selCategory = (Category)i;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a rainbow ball alone or with a partner. It picks one colour, collects the
        /// matching cells as targets, plays the burst, and then records the combination on
        /// breakHyperTurn.
        /// </summary>
        IEnumerator BreakSameCategoryJewels(Stage stage, BaseHold target, BaseHold remainder, bool useItem)
        {
            if (target.jewel != null)
            {
                target.jewel.breakIHyper = true;
            }

            bool drawingTile = target.IsActiveColorTile;
            if (remainder != null)
            {
                drawingTile |= remainder.IsActiveColorTile;
            }

            if (drawingTile)
            {
                target.DrawingColorTile();
                target.CheckedColorTile = false;

                if (remainder != null)
                {
                    remainder.CheckedColorTile = true;
                }
            }

            var IsHyper = remainder && remainder.IsHyper;
            var hyperCategory = remainder == null ? HyperCategory.Normal : remainder.hyperCategory;

            // Any category that holds the Four bits, other than TargetBall, is reduced to plain
            // Four before it is passed to the burst. For example, Four|Comb becomes Four.
            if (hyperCategory != HyperCategory.TargetBall
                && (hyperCategory & HyperCategory.Four) == HyperCategory.Four)
            {
                hyperCategory = HyperCategory.Four;
            }

            target.highlighted = true;

            Category _selCategory = Category.None;
            // The partner's own colour is used when it has one. A colourless partner, or no
            // partner at all, falls back to the most plentiful colour.
            if (remainder != null)
            {
                if (remainder.category == Category.None)
                {
                    SelectedRainBowTargetCategory(ref _selCategory);
                }
                else
                {
                    _selCategory = remainder.category;
                }
            }
            else
            {
                SelectedRainBowTargetCategory(ref _selCategory);
            }

            // The lambda is the negation of "a live, visible, not yet banged jewel of the chosen
            // colour", so it is true for every cell that fails any of those tests. The returned
            // cells are taken as the burst targets.
            var list = _stage.CollectBaseHold(bh => !(
                bh != null &&
                bh.HasJewel() &&
                !bh.jewel.isAlreadyBang &&
                !bh.jewel.IsHide &&
                bh.category == _selCategory));

            var targets = new List<BaseHold>();

            foreach (var bh in list)
            {
                targets.Add(bh);
            }

            if (IsHyper && hyperCategory == HyperCategory.P)
            {
                // With a P partner, the chosen colour is stored in _trigger, so later calls to
                // SelectedRainBowTargetCategory return it.
                _trigger = _selCategory;
                targets.Add(remainder);
            }

            // Whatever the steps above added, the partner cell is not in the final target list.
            if (targets.Contains(remainder))
                targets.Remove(remainder);

            bool burstCompleted = false;

            stage.ShowRainbowBallBurst(target, remainder, targets, hyperCategory, () =>
            {
                burstCompleted = true;
            }, useItem);

            while (!burstCompleted)
            {
                yield return null;
            }

            // The combination code replaces breakHyperTurn outright instead of adding to it. The
            // tests run in the order TargetBall, Four, Five, P, so the first one that fits
            // decides.
            if (IsHyper)
            {
                if (remainder.hyperCategory == HyperCategory.TargetBall)
                {
                    _stage.breakHyperTurn = HyperCategory.CombTI;
                }
                else if ((remainder.hyperCategory & HyperCategory.Four) == HyperCategory.Four)
                {
                    _stage.breakHyperTurn = HyperCategory.CombFI;
                }
                else if ((remainder.hyperCategory & HyperCategory.Five) == HyperCategory.Five)
                {
                    _stage.breakHyperTurn = HyperCategory.Five | HyperCategory.I | HyperCategory.Comb;
                }
                else if ((remainder.hyperCategory & HyperCategory.P) == HyperCategory.P)
                {
                    _stage.breakHyperTurn = HyperCategory.I | HyperCategory.P | HyperCategory.Comb;
                }

                _stage.AchieveHyper(_stage.breakHyperTurn, target);
            }
            else
            {
                _stage.breakHyperTurn |= HyperCategory.I;
            }

            if (target != null)
            {
                target.NormalBang(false, false);

                if (target.jewel != null)
                {
                    target.jewel.breakIHyper = false;
                }
            }
        }

        /// <summary>
        /// Handles a lone P jewel. It raises hyperBangCount and readyCount for about 1.2 seconds
        /// (0.5 + 0.4 + 0.3), so WaitForEffect and TurnEnd hold back until the neighbours and the
        /// centre have broken.
        /// </summary>
        IEnumerator _BreakNeighborJewels(BaseHold target, BaseHold remainder)
        {
            target.jewel.breakIHyper = true;
            _stage.hyperBangCount += 1;
            Jewel.readyCount++;

            yield return new WaitForSeconds(.5f);

            var neighbors = target.CollectNeighbors();

            foreach (var bh in neighbors)
            {
                if (bh == null)
                    continue;

                // Neighbours that are already banging are skipped so they do not break twice.
                if (bh.HasJewel() && bh.jewel.isAlreadyBang)
                    continue;

                // Special neighbours get Bang so their own effect can run. Plain neighbours get
                // NormalBang.
                if (bh.IsHyper)
                {
                    bh.Bang(true, true, false);
                }
                else
                {
                    bh.NormalBang(false, true);
                }
            }

            yield return new WaitForSeconds(.4f);

            target.NormalBang(false, false);

            target.jewel.breakIHyper = false;

            yield return new WaitForSeconds(.3f);

            // The decrements mirror the increments at the start. If they are left out, readyCount
            // never returns to zero and every WaitForEffect stalls.
            Jewel.readyCount--;
            _stage.hyperBangCount -= 1;
            yield return null;
        }

        /// <summary>
        /// Paints any colour tile on both cells, records both jewels' categories, and then starts
        /// the big rocket burst.
        /// </summary>
        private void BreakThreeLines(Jewel rocket, Jewel combi, BaseHold burst)
        {
            var targetBH = burst;
            var CombiSwapBH = combi.basehold;

            var checkTile = targetBH.IsActiveColorTile || CombiSwapBH.IsActiveColorTile;
            if (checkTile)
            {
                targetBH.DrawingColorTile();
                CombiSwapBH.DrawingColorTile();

                targetBH.CheckedColorTile = false;
                CombiSwapBH.CheckedColorTile = false;
            }

            _stage.AchieveHyper(burst.jewel.hyperCategory, burst);
            _stage.AchieveHyper(combi.hyperCategory, combi.basehold);

            _stage.StartCoroutine(_ShowThreeLineEff(_stage, rocket, burst, combi));
        }

        /// <summary>
        /// The burst takes its colour from the jewel on the burst cell and its line pattern from
        /// the rocket's hyperCategory. The coroutine waits each frame until the callback fires.
        /// </summary>
        IEnumerator _ShowThreeLineEff(Stage stage, Jewel rocket, BaseHold burst, Jewel combi)
        {
            bool burstCompleted = false;

            stage.ShowBigRocketBurst(burst, combi, burst.jewel.category, rocket.hyperCategory, () =>
            {
                burstCompleted = true;
            });

            while (!burstCompleted)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Whichever jewel is the TargetBall is recorded and passed first to ShowTargetBallBurst,
        /// with the other jewel second. The callbacks are empty, and the coroutine ends after one
        /// frame, without waiting for the burst.
        /// </summary>
        IEnumerator ShowTagetBallCombi(Stage stage, Jewel lhs, Jewel rhs)
        {
            var checkTile = lhs.basehold.IsActiveColorTile || rhs.basehold.IsActiveColorTile;
            if (checkTile)
            {
                lhs.basehold.DrawingColorTile();
                rhs.basehold.DrawingColorTile();
                
                lhs.basehold.CheckedColorTile = false;
                rhs.basehold.CheckedColorTile = false;
            }

            Jewel combi = null;

            if (lhs.hyperCategory == HyperCategory.TargetBall)
            {
                stage.AchieveHyper(HyperCategory.TargetBall, lhs.basehold);
                _stage.ShowTargetBallBurst(lhs, rhs, _useItem, () =>
                {

                }, lhs);
                combi = rhs;
            }
            else
            {
                stage.AchieveHyper(HyperCategory.TargetBall, rhs.basehold);

                _stage.ShowTargetBallBurst(rhs, lhs, _useItem, () =>
                {

                }, lhs);
                combi = lhs;
            }

            yield return null;
        }

        IEnumerator ShowBurstDoubleTagetBall(Stage stage, Jewel lhs, Jewel rhs)
        {
            var checkTile = lhs.basehold.IsActiveColorTile || rhs.basehold.IsActiveColorTile;
            if (checkTile)
            {
                lhs.basehold.DrawingColorTile();
                rhs.basehold.DrawingColorTile();

                lhs.basehold.CheckedColorTile = false;
                rhs.basehold.CheckedColorTile = false;
            }

            // This is an assignment, so any bits already set this turn are replaced by CombTT.
            _stage.breakHyperTurn = HyperCategory.CombTT;

            _stage.ShowDoubleTargetBallBurst(lhs, rhs, () =>
            {

            });

            yield return null;
        }

        /// <summary>
        /// The target list comes from lhs, using lhs's colour-tile state, and lhs's own cell is
        /// added to it. BoomBall is recorded for both cells and CombBB for lhs, and the coroutine
        /// then waits for the burst callback.
        /// </summary>
        IEnumerator SetBurstDoubleBoomBall(Stage stage, Jewel lhs, Jewel rhs)
        {
            var targets = lhs.GetBreakDoubleBoomBallTargets(lhs.basehold.IsActiveColorTile);
            targets.Add(lhs.basehold);

            bool burstCompleted = false;

            stage.AchieveHyper(HyperCategory.BoomBall, lhs.basehold);
            stage.AchieveHyper(HyperCategory.BoomBall, rhs.basehold);
            stage.AchieveHyper(HyperCategory.CombBB, lhs.basehold);
            stage.ShowDoubleBoomBallBurst(lhs, rhs, targets, ()=>
            {
                burstCompleted = true;
            });

            while(!burstCompleted)
            {
                yield return null;
            }
        }
    }

    private class PickLhs : IInput
    {
        /// <summary>
        /// The previous selection marker is hidden on every call. Only a cell that holds a jewel
        /// becomes the new selection and moves input on to PickRhs.
        /// </summary>
        public void Process(Stage s)
        {
            // Stage를 참조한다.
            var lastSelectedJewel = s.LastSelectedJewel;
            var lastSelectedJewelTime = s.LastSelectedJewelTime;

            BaseHold _curBaseHold = s.PollMouse();
            Jewel bhJewel = null;

            if (_curBaseHold != null)
            {
                bhJewel = _curBaseHold.jewel;
            }

            s.HideBaseHoldSelectionMarker(s._lastSelectedBaseHold);
            if (bhJewel)
            {
                // When only moving blocks are allowed, any other cell is ignored. The old marker
                // has already been hidden at this point.
                if (s.HasOnlyMovingBlock() && !s.IsOnlyFirstMovingBlock(_curBaseHold))
                {
                    return;
                }

                s.ShowBaseHoldSelectionMarker(_curBaseHold, 0);

                s._lastSelectedBaseHold = _curBaseHold;

                var pickRhs = new PickRhs(bhJewel);
                bhJewel.CollectNeighbors();
                // From here on, input goes to PickRhs, which holds the chosen jewel as lhs.
                s.NewInput(pickRhs);
            }
        }
    }

    private class PickRhs : IInput
    {
        /// <summary>
        /// secondLhs holds the jewel under the pointer when a swap attempt with it was refused.
        /// </summary>
        Jewel secondLhs;

        public PickRhs(Jewel lhs)
        {
            this.lhs = lhs;
            secondLhs = null;
            // The picked jewel is focused as soon as PickRhs is created.
            lhs.OnFocusIn();
        }

        public Jewel lhs { get; private set; }

        public void Process(Stage s)
        {
            BaseHold _curBaseHold = s.PollMouse();
            Jewel nextLhs = null;

            if (_curBaseHold != null)
            {
                nextLhs = _curBaseHold.jewel;
            }

            // While the pointer is dragged, the refused jewel becomes the new lhs, so the drag
            // carries on from it. Right after this, the call returns without doing anything when
            // there is no cell under the pointer, when it is the same jewel (this includes both
            // being null), or when a wall lies between the two cells.
            if(s.touchDraged && secondLhs != null)
            {
                lhs = secondLhs;
            }

            // 이전에 선택한 보석과 새로 선택한 보석이 같거나
            // 유리벽으로 막혀 있으면 아무 일도 하지 않는다.
            if (_curBaseHold == null || lhs == nextLhs || (lhs != null && lhs.basehold != null && lhs.basehold.hasWall(_curBaseHold)))
                return;

            // rhs가 lhs와 인접해 있는 경우에만 
            // Swap한다.
            if (lhs != null && lhs.basehold != null && lhs.basehold.IsNeighbor(_curBaseHold))
            {
                // An adjacent cell triggers a swap attempt. On success, lhs loses focus. On
                // refusal, the jewel under the pointer is kept for the drag case above.
                if (s.CheckSwapForInput(lhs.basehold, _curBaseHold))
                    lhs.OnFocusOut();
                else
                    secondLhs = nextLhs;
            }
            // 인접해 있지 않으면 lhs를 rhs로 설정한다.
            else
            {
                // A cell that is not adjacent starts a new selection: it becomes lhs, and the
                // marker moves to it.
                lhs = nextLhs;
                secondLhs = null;
                s.HideBaseHoldSelectionMarker(s._lastSelectedBaseHold);

                if (_curBaseHold)
                {
                    s.ShowBaseHoldSelectionMarker(_curBaseHold, 0);

                    s._lastSelectedBaseHold = _curBaseHold;
                }
            }
        }
    }

    /// <summary>
    /// A plain serializable pair of jewel references.
    /// </summary>
    [System.Serializable]
    class PickedJewels
    {
        public Jewel _lhs;
        public Jewel _rhs;
    }

#region Swap
    private partial class Swap : IEvent
    {
        //출발
        public Swap(BaseHold bh_l, BaseHold bh_r, bool magicSwap = false)
        {
            // Both cells and the jewels on them at construction time are captured. Exchange later
            // swaps the cell references, but it leaves lhs and rhs alone.
            this.baseHold_rhs = bh_r;
            this.baseHold_lhs = bh_l;

            this.lhs = bh_l.jewel;
            this.rhs = bh_r.jewel;

            // This assignment overrides the field initializer of true, so a Swap is non-magic
            // unless the caller asks for it.
            _magicSwap = magicSwap;

            // Process only forwards to _action, so what a Swap does on each call is whatever
            // delegate _action currently holds, starting with _Swap.
            _action = _Swap;
        }

        //도착.
        public BaseHold baseHold_lhs { get; private set; }
        /// <summary>
        /// After Exchange, baseHold_lhs and baseHold_rhs name each other's former cells.
        /// </summary>
        public BaseHold baseHold_rhs { get; private set; }
        public Jewel lhs { get; private set; }
        public Jewel rhs { get; private set; }

        bool IsExchangedData = false;

        System.Action<Stage> _action;

        MomoEffectBase swapEffect_lhs;
        MomoEffectBase swapEffect_rhs;

        protected Stage _stage;

        private bool _magicSwap = true;

        public void Process(Stage s)
        {
            _action(s);
        }

        void Exchange()
        {
            //데이터를 교환
            baseHold_lhs.Exchange(baseHold_rhs);

            BaseHold nCurBH = baseHold_lhs;
            // The references are swapped after the data, so baseHold_lhs keeps following the data
            // that came from the first cell. Calling Exchange twice brings both back to where they
            // started.
            baseHold_lhs = baseHold_rhs;
            baseHold_rhs = nCurBH;
        }

        /// <summary>
        /// cha and chb are static, so they are shared by every Swap instance, not held per swap.
        /// </summary>
        private static System.Action<Stage> cha;
        private static System.Action<Stage> chb;
        /// <summary>
        /// The scale is 1.2 on x and y, and z is 0.
        /// </summary>
        private Vector3 scaleVector = new Vector3(1.2f, 1.2f);


    }
#endregion
}
