/*
 * Resolves the burst of two combined hyper jewels, the one on bursthold and combiJewel, set off by
 * a rocket category. The constructor gathers the holds on three parallel lines through the burst
 * hold, clears fixtures on both hyper holds and hands the targets to SetSpecialBlockBurst as a
 * CombFB burst. When the effect plays, ShowSpecialBlockBurstEffect makes sure onBang is reached.
 * Bang then normalizes and scores both hypers, bursts the gathered holds and finally removes this
 * event from the stage. hyper_1 and hyper_2 are set once in the constructor and read again in
 * Bang, so they must remain the two combined jewels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Momo;
using CustomTool;

public partial class Stage : MonoBehaviour
{
    class BigRocketBurst : SpecialBlockBurst
    {
        /// <summary>
        /// A set rather than a list, so a hold reached by more than one of the three lines is burst
        /// only once.
        /// </summary>
        HashSet<BaseHold> baseHoldsToBreak = new HashSet<BaseHold>();
        Jewel hyper_1;
        Jewel hyper_2;
        /// <summary>
        /// Records whether the effect's event callback has already run onBang during the current
        /// play.
        /// </summary>
        bool callEvent;

        public BigRocketBurst(Stage stage, BaseHold bursthold, Jewel combiJewel, Category category, HyperCategory rocketHyperCategory, Action onComplete)
        {
            hyper_1 = bursthold.jewel;
            hyper_2 = combiJewel;

            //연결되는 라인 계산
            baseHoldsToBreak.Clear();
            AddBreakBlocks(ref baseHoldsToBreak, stage, bursthold, rocketHyperCategory);

            //블럭 파괴 하이퍼에 걸쳐있으면 하이퍼의 붙은 거 파괴해줘야함
            //직접 해줘야 하는 이유는 DamageHyper 류의 함수가 재귀 호출하면서 자신이 타입의 하이퍼만 파괴하도록 되어있음
            if(bursthold.isDamagedFixture)
            {
                bursthold.DamageAttachment(false, false);
            }
            if (combiJewel.basehold.isDamagedFixture)
            {
                combiJewel.basehold.DamageAttachment(false, false);
            }

            // Both hyper holds are taken out of the targets because a gathered line can pass over
            // either of them; the two jewels are banged directly in Bang instead.
            if (baseHoldsToBreak.Contains(bursthold))
                baseHoldsToBreak.Remove(bursthold);
            if (baseHoldsToBreak.Contains(combiJewel.basehold))
                baseHoldsToBreak.Remove(combiJewel.basehold);

            // The last delegate hides each jewel it receives and resets it to normal, skipping
            // null.
            SetSpecialBlockBurst(stage, hyper_1, HyperCategory.CombFB, MomoExtension.GetHyperRotation(rocketHyperCategory), baseHoldsToBreak.ToArray(), false, onComplete, hyper_2, j => { if(j != null) { j.Hide(true); j.SetNormal(); } });

            if (null != burstEffect)
                burstEffect.SetJewel(category, rocketHyperCategory);
        }

        /// <summary>
        /// Returns true on every call, whatever the burst's progress.
        /// </summary>
        public override bool HoldStageUpdate()
        {
            return true;
        }

        protected override string GetBurstEffectName(Jewel hyperJewel)
        {
            return "BigRocketBurst";
        }

        protected override void ShowSpecialBlockBurstEffect(Stage stage, Jewel hyperJewel, Action onBang)
        {
            callEvent = false;
            // The first delegate is the effect's event callback and the second is its finish
            // callback. The finish callback calls onBang only when the event never fired, so
            // onBang still runs if the effect ends without raising it. The effect is then returned
            // to the flyweight pool.
            burstEffect.Play((c) => 
            {
                callEvent = true;
                if (null != onBang)
                    onBang();
            },
            () =>
            {
                if (false == callEvent)
                {
                    if (null != onBang)
                        onBang();
                }

                stage.flyweights.Release(burstEffect);
            });
        }

        protected override void Bang(Stage stage, Jewel hyperJewel, BaseHold[] blocksToBurst, bool useItem, Action onComplete = null)
        {
            // Both hyper jewels are banged and scored here because the constructor removed their
            // holds from blocksToBurst.
            hyper_1.SetNormal();
            hyper_2.SetNormal();

            hyper_1.NormalBang();
            hyper_2.NormalBang();

            hyper_1.RecordScore(Equipment.Hyper);
            hyper_2.RecordScore(Equipment.Hyper);

            //연결되는 부스트 블럭 파괴하고 하이퍼 삭제해준다...
            BurstTargets(stage, blocksToBurst, isDrawingTile, false, () => 
            {
                // Runs once BurstTargets finishes: it clears both hold marks, calls onComplete and
                // only then removes this event from the stage.
                hyper_1.basehold.HideBaseHoldMark();
                hyper_2.basehold.HideBaseHoldMark();

                if (null != onComplete)
                    onComplete();

                stage.Remove(this);
            }, true);
        }

        /// <summary>
        /// Adds the holds on both sides of pivot along dir, but not pivot itself, and sets
        /// CheckedColorTile on each. The colour-tile flag spreads outward: once the incoming flag,
        /// the pivot or any hold nearer the pivot has an active colour tile, every hold beyond it
        /// on that side is marked. Example: a pivot without a tile and line0 = A (none), B (tile),
        /// C (none) gives A false, B true, C true.
        /// </summary>
        void AddBreakBlockLines(ref HashSet<BaseHold> list, BaseHold pivot, LPDirection dir, bool drawingTile)
        {
            var line0 = new List<BaseHold>();
            var line1 = new List<BaseHold>();

            pivot.CollectLine(dir, out line0, out line1);

            drawingTile |= pivot.IsActiveColorTile;
            bool pivotDrawingTile = drawingTile;
            pivot.CheckedColorTile = drawingTile;

            //양끝 두방향 날아간다...
            foreach (var b in line0)
            {
                if (null != b)
                {
                    drawingTile |= b.IsActiveColorTile;
                    b.CheckedColorTile = drawingTile;
                    list.Add(b);
                }
            }

            // Restarts from the pivot's value so that a tile found on line0 does not mark holds on
            // line1.
            drawingTile = pivotDrawingTile;
            foreach (var b in line1)
            {
                if (null != b)
                {
                    drawingTile |= b.IsActiveColorTile;
                    b.CheckedColorTile = drawingTile;
                    list.Add(b);
                }
            }
        }

        BaseHold target_L;
        BaseHold target_R;

        /// <summary>
        /// Only the first direction from Sequence.GetDirections is used. For North, the side pivots
        /// are the NorthEast (else SouthEast) and NorthWest (else SouthWest) neighbours. For
        /// NorthWest and NorthEast, they are the North and South neighbours. Each side line and
        /// then the center line is added, all starting from the burst hold's colour-tile state. Any
        /// other direction adds nothing, which leaves the target set empty.
        /// </summary>
        void AddBreakBlocks(ref HashSet<BaseHold> list, Stage stage, BaseHold bursthold, HyperCategory rocketHyper)
{
            LPDirection[] dirs = Sequence.GetDirections(rocketHyper);

            bool drawingTile = bursthold.IsActiveColorTile;
            BaseHold temp = null;

            var block = bursthold;
            switch (dirs[0])
            {
                case LPDirection.North:
                    target_L = block.GetDirection(LPDirection.NorthEast) ??
                        block.GetDirection(LPDirection.SouthEast);

                    target_R = block.GetDirection(LPDirection.NorthWest) ??
                        block.GetDirection(LPDirection.SouthWest);

                    // A side pivot is null when that neighbour does not exist, and its line is
                    // then skipped.
                    if (target_L)
                        AddBreakBlockLines(ref list, target_L, dirs[0], drawingTile);

                    if (target_R)
                        AddBreakBlockLines(ref list, target_R, dirs[0], drawingTile);

                    AddBreakBlockLines(ref list, block, dirs[0], drawingTile);

                    temp = stage.GetBaseHold(block.posX, 10, false);
                    break;
                case LPDirection.NorthWest:
                    target_L = block.GetDirection(LPDirection.North);
                    target_R = block.GetDirection(LPDirection.South);

                    if (target_L)
                        AddBreakBlockLines(ref list, target_L, dirs[0], drawingTile);

                    if (target_R)
                        AddBreakBlockLines(ref list, target_R, dirs[0], drawingTile);

                    AddBreakBlockLines(ref list, block, dirs[0], drawingTile);

                    temp = block;
                    while (temp.GetDirection(LPDirection.SouthEast) &&
                        temp.GetDirection(LPDirection.SouthEast).isValid)
                    {
                        temp = temp.GetDirection(LPDirection.SouthEast);
                    }
                    break;
                case LPDirection.NorthEast:
                    target_L = block.GetDirection(LPDirection.North);
                    target_R = block.GetDirection(LPDirection.South);

                    if (target_L)
                        AddBreakBlockLines(ref list, target_L, dirs[0], drawingTile);

                    if (target_R)
                        AddBreakBlockLines(ref list, target_R, dirs[0], drawingTile);

                    AddBreakBlockLines(ref list, block, dirs[0], drawingTile);

                    temp = block;
                    while (temp.GetDirection(LPDirection.NorthEast) &&
                        temp.GetDirection(LPDirection.NorthEast).isValid)
                    {
                        temp = temp.GetDirection(LPDirection.NorthEast);
                    }
                    break;
            }
        }
    }
}
