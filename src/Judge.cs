/*
 * Finds matches on the jewel board and turns them into Sequence records plus a set of jewels to
 * bang. Query first searches around each jewel in falledBlockInThisTurn, then empties that set and
 * sweeps the columns; Apply then plays effects, records scores and bangs the jewels. All matching
 * goes through BlockMatchData with the acceptance test held in acceptable, which SimulateQuery
 * relaxes. QueryForBaseHoldSequence separately looks for runs of matchable board cells.
 */
using System;
using System.Collections.Generic;
using Momo;
using UniRx;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class Judge
    {
        List<Sequence> _setOfSequences = new List<Sequence>();
        List<BaseHoldSequence> _setOfBaseHoldSequences = new List<BaseHoldSequence>();

        private readonly Stage stage;
        /// <summary>
        /// Shared result set, cleared at each query. The out parameter of Query hands back this
        /// same set, not a copy.
        /// </summary>
        private HashSet<Jewel> _bangs = new HashSet<Jewel>();
        /// <summary>
        /// Jewels moved this turn. Query adds any swapped pair, searches around each jewel, then
        /// empties the set.
        /// </summary>
        public HashSet<Jewel> falledBlockInThisTurn = new HashSet<Jewel>();

        /// <summary>
        /// Acceptance test used by every Accumulate; SimulateQuery swaps it only for the length of
        /// one Query.
        /// </summary>
        private Func<Jewel, bool> acceptable;

        // to acquire neighbor.
        private BlockMatchData blockMatchData = new BlockMatchData();

        public Judge(Stage s)
        {
            acceptable = AvailableTest;
            stage = s;
            falledBlockInThisTurn.Clear();
        }

        public List<Sequence> setOfSequences
        {
            get { return _setOfSequences; }
        }

        public List<BaseHoldSequence> setOfBaseHoldSequences
        {
            get { return _setOfBaseHoldSequences; }
        }

        public HashSet<Jewel> bangs
        {
            get { return _bangs; }
        }

        /// <summary>
        /// Runs Query with AvailablePass, which ignores the jewel's available flag, then restores
        /// AvailableTest. It still empties falledBlockInThisTurn and overwrites the shared results.
        /// </summary>
        public bool SimulateQuery(out HashSet<Jewel> bangs)
        {
            acceptable = AvailablePass;
            var result = Query(out bangs);
            acceptable = AvailableTest;
            return result;
        }

        // 어떤 블럭이 터질 것인가
        public bool Query(out HashSet<Jewel> bangs, Jewel swapLeft = null, Jewel swapRight = null)
        {
            _bangs.Clear();
            _setOfSequences.Clear();
            bangs = _bangs;

            // Swapped jewels are searched the same way as fallen ones.
            if (swapLeft != null && !falledBlockInThisTurn.Contains(swapLeft))
            {
                falledBlockInThisTurn.Add(swapLeft);
            }

            if (swapRight != null && !falledBlockInThisTurn.Contains(swapRight))
            {
                falledBlockInThisTurn.Add(swapRight);
            }

            foreach (var movedBlock in falledBlockInThisTurn)
            {
                Accumulate(movedBlock);
            }

            // The fallen set is emptied before the column sweep, which can still find matches the
            // local searches missed. Jewels already in _bangs are skipped throughout.
            falledBlockInThisTurn.Clear();
            CheckVertical();
            return _bangs.Count > 0;
        }

        /// <summary>
        /// Column sweep only; falledBlockInThisTurn is left untouched.
        /// </summary>
        public bool Query()
        {
            _bangs.Clear();
            _setOfSequences.Clear();
            CheckVertical();
            return _bangs.Count > 0;
        }

        /// <summary>
        /// Uses the results of the last Query: effects play for each sequence, the scoreboard
        /// records the match and every sequence, then each banged jewel that has a cell bangs that
        /// cell.
        /// </summary>
        public void Apply()
        {
            ShowMatchEffect();

            Scoreboard.instance.Match();

            foreach (var seq in setOfSequences)
            {
                Scoreboard.instance.Record(seq);
            }

            foreach (var jewel in bangs)
            {
                if (jewel != null && jewel.basehold != null)
                {
                    jewel.basehold.Bang(false, false, false);
                }
            }
        }

        void CheckDiagonal()
        {
            for (int x = 9; x >= 0; x--)
            {
                Accumulate(0, x, LPDirection.SouthEast);
            }

            for (int y = 2; y < 9; y += 2)
            {
                Accumulate(y, 9, LPDirection.SouthEast);
            }

            for (int x = 9; x >= 0; x--)
            {
                Accumulate(8, x, LPDirection.SouthWest);
            }

            for (int y = 0; y < 8; y += 2)
            {
                Accumulate(y, 9, LPDirection.SouthWest);
            }
        }

        void CheckVertical()
        {
            for (int x = 0; x < stage.baseholds.Length; x++)
            {
                // 8 * 10
                // y는 사용하지 않는 값, x는 각 컬럼으로 호출되죠
                Accumulate(x, 10, LPDirection.South);
            }
        }

        /// <summary>
        /// Accepts any non-null jewel whose category is neither None nor Random, whatever its
        /// available flag.
        /// </summary>
        bool AvailablePass(Jewel j)
        {
            return j != null && j.category != Category.None && j.category != Category.Random;
        }

        /// <summary>
        /// The default test: also requires the jewel to be available.
        /// </summary>
        bool AvailableTest(Jewel j)
        {
            return j != null && j.available && j.category != Category.None && j.category != Category.Random;
        }

        /// <summary>
        /// 입력값과 블럭들의 속성을 비교해서 동일한 속성을 가진 블럭을 반환한다.
        /// </summary>
        /// <param name="x">검색할 블럭의 x값</param>
        /// <param name="y">검색할 블럭의 y값</param>
        /// <param name="checkFunc">블럭의 속성을 체크할 함수</param>
        /// <param name="saveAction">Block Match결과값을 처리할 액션 함수</param>
        public bool CalculateBlockMatch(int x, int y, Func<Jewel, bool> checkFunc, Action<BlockMatchData> saveAction)
        {
            // A non-null result from the shared BlockMatchData means a match was found; only then
            // does saveAction run and true come back.
            var matchData = blockMatchData.CalculateBlockMatch(x, y, checkFunc);
            if (matchData != null)
            {
                saveAction?.Invoke(matchData);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 넘어온 Jewel의 위치값을 이용해서 상하좌우 검사 및 Jewel들의 좌표를 저장한다.
        /// </summary>
        /// <param name="jewel">가운데 기준이 되는 Jewel</param>
        void Accumulate(Jewel jewel)
        {
            if (jewel == null)
            {
                return;
            }

            Jewel.Offset offset;

            offset.x = jewel.x;
            offset.y = jewel.y;

            // Invalid coordinates and jewels already banging are skipped. The check function also
            // rejects jewels already in _bangs, so a jewel taken by an earlier match is not
            // matched again.
            if (!offset.isValid || _bangs.Contains(jewel))
            {
                return;
            }

            CalculateBlockMatch(offset.x, offset.y, (j) => acceptable(j) && !_bangs.Contains(j), (matchData) => { matchData.SaveSequence(ref _setOfSequences, ref _bangs); });
        }


        /// <summary>
        /// 넘어온 좌표값을 이용해서 상하좌우 검사하고 Jewel들의 좌표를 저장한다.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="dir"></param>
        void Accumulate(int x, int y, LPDirection dir)
        {
            // Walks from (x, y) in dir until the offset is invalid, matching at each cell whose
            // jewel is not yet in _bangs. Jewel.Offset converts implicitly to the jewel at that
            // cell.
            Jewel.Offset offset;

            offset.x = x;
            offset.y = y;

            Jewel jewel = offset;
            while (offset.isValid)
            {
                if (!_bangs.Contains(jewel))
                {
                    CalculateBlockMatch(offset.x, offset.y, (item) => acceptable(item) && !_bangs.Contains(item), (matchData) => { matchData.SaveSequence(ref _setOfSequences, ref _bangs); });
                }

                offset = offset.GetDirection(dir);
                jewel = offset;
            }
        }

        /// <summary>
        /// Drops runs shorter than MIN_MATCH. A fresh, unmerged run of more than four jewels
        /// becomes HyperCategory.I. If no overlapping saved sequence is found, the run is stored as
        /// new, and the caller's reference is nulled.
        /// </summary>
        void SaveSequence(ref Sequence sequence)
        {
            if (sequence.Count < MIN_MATCH)
            {
                sequence.Clear();
                return;
            }

            Sequence alreadySaved = null;

            if (sequence.merged == false && sequence.Count > 4)
            {
                sequence.hyperCategory = HyperCategory.I;
            }

            foreach (var j in sequence)
            {
                if (_bangs.Add(j))
                    continue;

                alreadySaved = _setOfSequences.Find((seq) => seq.Contains(j));

                if (null != alreadySaved)
                {
                    // do merge
                    if ((alreadySaved.merged == false && alreadySaved.Count > 4) || sequence.hyperCategory == HyperCategory.I)
                    {
                        alreadySaved.hyperCategory = HyperCategory.I;
                    }

                    alreadySaved.Merge(j, sequence);
                }
            }

            if (alreadySaved == null)
            {
                _setOfSequences.Add(sequence);
            }

            sequence = null;
        }

        /// <summary>
        /// Rebuilds the list of cell runs from scratch; ignoreJewel lets cells without a jewel
        /// count.
        /// </summary>
        public bool QueryForBaseHoldSequence(bool ignoreJewel = false)
        {
            _setOfBaseHoldSequences.Clear();
            CheckBaseHoldSequence(ignoreJewel);

            return _setOfBaseHoldSequences.Count > 0;
        }

        /// <summary>
        /// Starts a run at every cell in three directions, so overlapping runs are recorded
        /// separately.
        /// </summary>
        void CheckBaseHoldSequence(bool ignoreJewel)
        {
            for (int x = 0; x < Stage.MAX_BASE_WIDTH; x++)
            {
                for (int y = 0; y < Stage.MAX_BASE_HEIGHT; y++)
                {
                    AccumulateBaseHold(x, y, LPDirection.SouthEast, ignoreJewel);
                    AccumulateBaseHold(x, y, LPDirection.SouthWest, ignoreJewel);
                    AccumulateBaseHold(x, y, LPDirection.South, ignoreJewel);
                }
            }
        }

        /// <summary>
        /// Collects up to three consecutive matchable cells walking in dir from (x, y). A cell
        /// qualifies only if it holds a jewel or ignoreJewel is set.
        /// </summary>
        void AccumulateBaseHold(int x, int y, LPDirection dir, bool ignoreJewel)
        {
            BaseHoldSequence sequence = null;

            BaseHold baseHold = stage.GetBaseHold(x, y);
            while (baseHold && baseHold.isValid)
            {
                if (sequence == null)
                    sequence = new BaseHoldSequence();

                // Until the first qualifying cell is found, the walk keeps moving. For cells
                // [unmatchable, M, M, M, M], the run skips the first cell, takes three M cells,
                // and stops at the fourth.
                if (sequence.Count == 0)
                {
                    if (baseHold.jewel || ignoreJewel)
                        if (baseHold.isMatchable)
                            sequence.AddLast(baseHold);

                    baseHold = baseHold.GetDirection(dir);
                }
                else
                {
                    // After the run has started, the first non-qualifying cell or a fourth cell
                    // ends it and saves it.
                    if (baseHold.jewel || ignoreJewel)
                        if (baseHold.isMatchable && sequence.Count < 3)
                        {
                            sequence.AddLast(baseHold);
                            baseHold = baseHold.GetDirection(dir);
                            continue;
                        }

                    SaveBaseHoldSequence(ref sequence);
                    break;
                }
            }

            if (sequence != null)
                SaveBaseHoldSequence(ref sequence);
        }

        /// <summary>
        /// Keeps runs of at least MIN_MATCH and nulls the caller's reference; shorter runs are only
        /// cleared.
        /// </summary>
        void SaveBaseHoldSequence(ref BaseHoldSequence sequence)
        {
            if (sequence.Count < MIN_MATCH)
            {
                sequence.Clear();
                return;
            }

            _setOfBaseHoldSequences.Add(sequence);
            sequence = null;
        }

        /// <summary>
        /// For each sequence, plays the remove sound, then either the merge-to-hyper animation for
        /// a non-Normal hyperCategory or a plain burst.
        /// </summary>
        private void ShowMatchEffect()
        {
            int count = _setOfSequences.Count;
            for (int i = 0; i < count; ++i)
            {
                Sequence sequence = _setOfSequences[i];
                stage.PlayRemoveBlockSound(sequence.blocks);
                if (sequence.hyperCategory != HyperCategory.Normal)
                {
                    stage.ShowMergingBlocksToHyper(sequence);
                }
                else
                {
                    stage.ShowMatchedBlockBurst(sequence.blocks, false, false, false, false, true, false);
                }
            }
        }
    }
}
