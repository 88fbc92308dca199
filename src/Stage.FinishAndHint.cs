/*
 * Stage logic that runs between turns and at the end of play. Item activations set the selected
 * item and draw order, then hand input to an item-specific input object. At turn end, the check
 * steps (refresh, bujang, magic pot) each finish by calling their next action, and EnableStage
 * reopens input. Stage clear goes to a boss clear, party-time bonuses or a result notification
 * through the shared event queue (AddFirst/AddLast). Valid-move and hint searches swap
 * neighbouring holds to test for matches and reuse shared lists. Network handlers react to
 * NotiCenter notifications and send clear, fail or quit reports by game mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Opencoding.Console;
using Momo;
using DorroRa.Data;
using DorroRa.Service.Contents;

/// <summary>
/// DorroRa InGame에 필요한 스테이지의 모든 정보를 표현하는 클래스
/// </summary>
public partial class Stage : MonoBehaviour
{
    #region skill event
    /// <summary>
    /// Marks DancingArms as the selected item and moves selected holds to the curtain sorting order
    /// before DanmaArms takes over input. The predicate accepts every non-movable hold. A movable
    /// hold is accepted only if its jewel carries equipment other than None or Bomb.
    /// </summary>
    public void ActivateDanmaArms(Action onRequested, Action onFinish, bool test)
    {
        _selectedItem = ItemTypeInGame.DancingArms;
        // For a movable hold the predicate reads baseHold.jewel.equipment, so that branch depends
        // on the hold having a jewel.
        SetDrawingOrder(ConstantValues.SpriteSortingOrder.Curtain, (baseHold) => {
            if (baseHold.isMovable)
                return baseHold.jewel.equipment != Equipment.None && baseHold.jewel.equipment != Equipment.Bomb;
            return true;
        });
        NewInput(new DanmaArms(this, onRequested, onFinish, test));
    }

    /// <summary>
    /// Same setup as ActivateDanmaArms, with two differences. The predicate also rejects
    /// default(Equipment). The test input gets no callbacks and always runs with test set to true.
    /// </summary>
    public void ActivateDanmaArmsForHyperBlockTest()
    {
        _selectedItem = ItemTypeInGame.DancingArms;
        SetDrawingOrder(ConstantValues.SpriteSortingOrder.Curtain, (baseHold) => {
            if (baseHold.isMovable)
                return baseHold.jewel.equipment != Equipment.None && baseHold.jewel.equipment != Equipment.Bomb && baseHold.jewel.equipment != default(Equipment);
            return true;
        });

        NewInput(new DanmaAramsForHyperBlockTest(this, null, null, true));
    }

    /// <summary>
    /// Unlike the DancingArms variants, this draws all breakable objects over the curtain, with no
    /// per-hold filter.
    /// </summary>
    public void ActivateMomoPunch(Action onRequested, Action onFinish, bool test)
    {
        _selectedItem = ItemTypeInGame.MomoPunch;
        SetDrawingOrderOfBreakableObjects(ConstantValues.SpriteSortingOrder.Curtain);
        NewInput(new MomoPunch(this, onRequested, onFinish, test));
    }

    /// <summary>
    /// Same pattern as ActivateMomoPunch. Only the selected item and the input object differ.
    /// </summary>
    public void ActivateSamBomb(Action onRequested, Action onFinish, bool test)
    {
        _selectedItem = ItemTypeInGame.SamBomb;
        SetDrawingOrderOfBreakableObjects(ConstantValues.SpriteSortingOrder.Curtain);
        NewInput(new SamBomb(this, onRequested, onFinish, test));
    }
    #endregion

    #region Item
    /// <summary>
    /// Acts only when ResultNotification.canNotify accepts this result, so a call it rejects
    /// changes nothing. When it is accepted, input is shut off and the stage is marked finished.
    /// Pending events are removed before the notification is queued, so the notification is queued
    /// after that removal.
    /// </summary>
    public void FinishMission(eStageJudge finishResult)
    {
        if (ResultNotification.canNotify(finishResult))
        {
            Logger.Log("FinishMission");
            inputEnabled = false;
            isFinished = true;
            RemoveAllEvent();
            AddLast(new ResultNotification(this, finishResult));
        }
    }

    /// <summary>
    /// 더이상 매치시킬 수 있는 블록이 없을 때
    /// </summary>
    /// <param name="next">다음에 수행할 일</param>
    public void NoMoreMoves(Action next)
    {
        // The no-match UI appears after a 0.8 second delay. The popup-close listener below is
        // registered right away, so it is ready before the popup can open.
        DelegationWorker.DriveCoroutineWaitForSeconds(0.8f, () =>
        {
            InGameUI.ShowNoMatch();
        });

        // canceller is declared before it is assigned so the lambda can call the handle that
        // RegisterReceiver returns. The listener stays registered until a NoMatch popup closes.
        Action canceller = null;
        canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClosePopup, (notiName, dataArray) =>
        {
            // The first notification argument carries the type of the popup that closed. Closing
            // any other popup type leaves the listener in place.
            eInGamePopupType popup = (eInGamePopupType)dataArray[0];
            if (popup == eInGamePopupType.NoMatch)
            {
                Refresh(next);
                // The listener unregisters itself once the refresh is queued, so a later NoMatch
                // close cannot queue a second refresh.
                canceller?.Invoke();
            }
        });
    }

    /// <summary>
    /// 블럭을 새로고침 하는 함수.
    /// param : RefreshBlock의 콜백 정달용
    /// </summary>
    /// <param name="next">next action</param>
    public void Refresh(Action next)
    {
        // RefreshBlock gets two callbacks: next, which continues the turn, and a failure path. The
        // failure path ends the stage with MissionFailed_ByNoMatch.
        AddLast(new RefreshBlock(next, () =>
        {
            FinishMission(eStageJudge.MissionFailed_ByNoMatch);
        }));
    }

    public void ShowCheerUpPopup()
    {
        // AddFirst puts the popup ahead of any events already waiting in the queue.
        AddFirst(new CheerUpPopup(this));
    }

    /// <summary>
    /// 시뮬레이션 모드라면 시뮬레이션 체크를 하고, 아니면 클리어 체크 이벤트를 등록.
    /// </summary>
    public void AddEvent_CheckClear()
    {
        // In simulation, no CheckClear event is queued. HoneyCheck gets EnableStage as its
        // continuation, input is closed, and listeners are told the simulated turn ended.
        if (isSimulation)
        {
            HoneyCheck(EnableStage);
            inputEnabled = false;
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnTurnEnd_Simulation);
        }
        else{
            AddLast(new CheckClear());
        }
    }

    /// <summary>
    /// 붐박스를 착용시 작동할 이벤트
    /// </summary>
    IEnumerator PlaySkill(Stage s, Action onComplete)
    {
        // Both receivers are registered before the skill starts, so end notifications raised
        // during PlayActivateByMountedTransport still clear the flags. If the skill does not
        // start, onComplete runs immediately. Otherwise the coroutine waits for the apply end,
        // then for the effect end, one frame at a time.
        bool waiting = true, waiting_effect = true;
        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnSkillApplyEnd, () => { waiting = false; });
        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnSkillEffectEnd, () => { waiting_effect = false; });

        if (!skill.PlayActivateByMountedTransport())
        {
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        while (waiting)
        {
            yield return null;
        }

        // Resets the OnSkillApplyEnd notification once its flag has been cleared, before waiting
        // on the effect-end flag.
        NotiCenter.Instance.Reset(NotiCenter.eNotification.OnSkillApplyEnd);

        while (waiting_effect)
        {
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion

    /// <summary>
    /// 미션이 만족되었을 때 처리. 파티 타임이라면 파티타임 진행.
    /// </summary>
    public void ProcessStageClear()
    {
        // A boss clear takes priority whenever a boss exists and BossClear is a mission.
        // Otherwise, party time runs only when isPartyTime is set, and anything else ends the
        // stage as MissionCleared.
        if (_boss != null && Scoreboard.instance.HasMission(MissionType.BossClear))
        {
            ClearBoss();
        }
        else if (isPartyTime)
        {
            // Game speed rises to 1.3 for the bonus phase. OnStageClear sets it back to 1.0.
            TimeScaleRate = 1.3f;
            Logger.Log($"isPartyTime TimeScale :{Time.timeScale}");
            // 파티타임으로 들어온 경우.
            // 남은 턴 보너스.
            if (turn > 0 && HasJewel())
            {
                // turn 처리 
                Data.maxCategory = 7;
                // Remaining turns are handled first. Data.maxCategory is set to 7 before TurnBonus
                // is queued. Hyper blocks are paid out only when no turns or jewels remain.
                AddLast(new TurnBonus());
            }
            // j블록이 없으면 h블록 보너스.
            else if (HasHyper())
            {
                AddLast(new HyperBonus(this, false));
            }
            // 나머지 경우에는 파티 타임부터.
            else if (!HasEvent(typeof(LaunchClear)))
            {
                // The HasEvent check keeps this branch from queuing a second LaunchClear when one
                // is already waiting.
                AddLast(new LaunchClear());
            }
        }
        else
        {
            FinishMission(eStageJudge.MissionCleared);
        }
    }



    /// <summary>
    /// 턴 종료 시 메치할 수 있는 여부 판단
    /// </summary>
    public void CheckRefresh(Action next)
    {
        // Input is closed in both branches. With no valid move, next runs only after the NoMatch
        // popup closes and the refresh is queued. Otherwise next runs immediately. A null next is
        // allowed.
        inputEnabled = false;
        if (!hasValidMove)
        {
            NoMoreMoves(() => { if (next != null) next(); });
        }
        else
        {
            if (next != null)
                next();
        }
    }

    /// <summary>
    /// 부장 인터랙션 체크하기
    /// </summary>
    /// <param name="next"></param>
    public void CheckBujang(Action next)
    {
        // Every branch passes control on to next, either directly or through the callback given to
        // BujangTarget. When bujangTurn is 0, the bujang is removed without a countdown.
        inputEnabled = false;
        if (Data.bujangTurn == 0)
        {
            RemoveBujang();
            if (next != null) next();
            return;
        }

        // The bujang is created lazily. If SetBujang still leaves it null, the turn simply
        // continues.
        if (_bujang == null)
            SetBujang();
        if (_bujang != null)
        {
            // If RemoveTurn returns true, the bujang acts before the turn continues. If it returns
            // false, the bujang is removed and the turn continues without targeting.
            if (_bujang.RemoveTurn())
                _bujang.BujangTarget(() => { if (next != null) next(); });
            else
            {
                RemoveBujang();
                if (next != null) next();
            }
        }
        else
        {
            if (next != null) next();
        }
    }

    #region Magic Pot
    /// <summary>
    /// 마법 냄비에 대한 기능 수행을 실제 카테고리 변경 이후 마무리 처리.
    /// </summary>
    public void CheckMagicPot(Action next)
    {
        // The stored reset action runs at most once, because it is cleared right after being
        // invoked. Later calls only forward to next.
        if (_resetMagicPotAction != null)
        {
            _resetMagicPotAction();
            _resetMagicPotAction = null;
        }
        if (next != null)
            next();
    }
    #endregion
    /// <summary>
    /// 매칭 스테이지 활성화
    /// </summary>
    public void EnableStage()
    {
        // 마법 냄비에 대한 기능 수행을 실제 카테고리 변경 이후 마무리 처리.
        CheckMagicPot(null);

        // Input reopens only if all three hold: the skill gauge is not full, the board has more
        // than only moving blocks, and no tutorial is active. The turn flags below are reset in
        // every case.
        if (!skill.GaugeFulled)
        {
            if (!HasOnlyMovingBlock())
            {
                if (!StageControl.instance.IsEnableTutorial)
                    inputEnabled = true;
            }
        }
        _turnStart = false;
        _turnEndProcess = TurnEndState.NONE;
    }

    public void ContinueLevel(int itemtype)
    {
    }

    /// <summary>
    /// Adds count to the bombTimer of every jewel equipped with a bomb, across all rows. For
    /// example, a timer of 3 with count 5 becomes 8. Holds without a jewel are skipped by the Unity
    /// null check. isBombed is cleared afterwards.
    /// </summary>
    private void PlusBombCount(int count)
    {
        for (int i = 0; i < _baseholds.Length; ++i)
        {
            for (int j = 0; j < _baseholds[i].Length; ++j)
            {
                Jewel jewel = _baseholds[i][j].jewel;
                if (jewel && jewel.equipment == Equipment.Bomb)
                {
                    jewel.bombTimer += count;
                }
            }
        }

        isBombed = false;
    }

    /// <summary>
    /// 남은 턴을 제거한다.
    /// </summary>
    void _bangRemainTurn()
    {
        // The isRemainBlockBanging guard stops a second bonus run from starting while one is
        // active. Each callback uses up one turn, records a RemainTurnBonus score and plays a
        // sound. The guard is released only when turn drops to 0 or below. If the callback runs
        // once per remaining turn, a turn of 3 releases the guard on the third call.
        if (isRemainBlockBanging)
        {
            return;
        }
        isRemainBlockBanging = true;
        InGameUI.MarkToLevelClear();
        ShowBonusTimeByMissionClear(turn, (jewel) =>
        {
            if (jewel != null)
            {
                // A null jewel still uses up a turn. Only the highlight and peripheral removal
                // depend on having a jewel.
                jewel.basehold.highlighted = true;
                jewel.basehold.RemoveAllPeripherals();
            }

            --turn;
            Scoreboard.instance.Record(ConstantValues.InGameScoreDefine.RemainTurnBonus);
            AudioController.Play("SFX_UI_BonusTime_1");

            if (turn <= 0)
            {
                isRemainBlockBanging = false;
                Logger.Log("_bangRemainTurn: end");
            }
        });
    }

    // 쌓인 Hyper를 제거
    IEnumerator _bangRemainHyper(bool remainTurn)
    {
        // Shares the isRemainBlockBanging guard with _bangRemainTurn, so turn and hyper bonuses
        // cannot run at once. Jewel.readyCount and hyperBangCount go up for the whole sequence and
        // come back down at the end.
        if (isRemainBlockBanging)
        {
            yield break;
        }
        isRemainBlockBanging = true;

        ++Jewel.readyCount;
        ++hyperBangCount;

        // Every hyper hold is collected into remainHyperBangList first and banged afterwards. This
        // keeps the list fixed while the bangs change the board.
        remainHyperBangList.Clear();
        BaseHold basehold = null;
        for (int i = 0; i < _baseholds.Length; ++i)
        {
            for (int j = 0; j < _baseholds[i].Length; ++j)
            {
                basehold = _baseholds[i][j];
                if (basehold.IsHyper)
                {
                    remainHyperBangList.Add(basehold);
                    // Each collected hyper is recorded as damaged in the current match, by its
                    // coordinate ID.
                    AddDamagedBlockThisMatch(basehold.IDbyCoord);
                }
            }
        }


        foreach (var bh in remainHyperBangList)
        {
            bh.RemoveFixtureState();
            bh.Bang(false, true, false);
            bh.DamageAllAttachment();

            // ClearBounsEffect 를 제거를 잘 못하여 계속 돌아가는 경우가 있어서 강제로 제거하도록 함
            bh.StopClearBonusEffect();

            // Bangs are spaced 0.15 seconds apart. Four hypers take about 0.6 seconds before the
            // final frame.
            yield return new WaitForSeconds(0.15f);
        }

        // Waits one more frame before maxCategory is set and the counters and guard are restored.
        yield return null;

        Data.maxCategory = 7;
        --hyperBangCount;
        --Jewel.readyCount;
        isRemainBlockBanging = false;
    }
    #region Clear
    /// <summary>
    /// Queries the Scoreboard on every read, so the value tracks the current mission state.
    /// </summary>
    public bool cleared => Scoreboard.instance.IsAchieved();
    #endregion

    #region HINT
    public void Hint()
    {
        // Hints are queued at the front of the event queue, and only while the missions are not
        // yet achieved.
        if (!cleared)
            AddFirst(new Skills.Hint());
    }

    /// <summary>
    /// 좌표를 받아 방향값을 변경해준다.
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public static void Coordinate(LPDirection dir, ref int x, ref int y)
    {
            // The neighbour offset depends on column parity. In odd columns, NorthWest and
            // NorthEast keep y while the South diagonals lower it. In even columns, the North
            // diagonals raise y while the South diagonals keep it. For example, (3,5) NorthWest
            // gives (2,5), and (2,5) NorthWest gives (1,6). A negative odd x gives a remainder of
            // -1, so it takes the even branch.
            bool isOdd = x % 2 == 1;
            if (isOdd)
            {
                switch (dir)
                {
                    case LPDirection.North:
                        ++y;
                        break;
                    case LPDirection.NorthWest:
                        --x;
                        break;
                    case LPDirection.NorthEast:
                        ++x;
                        break;
                    case LPDirection.SouthWest:
                        --x;
                        --y;
                        break;
                    case LPDirection.SouthEast:
                        ++x;
                        --y;
                        break;
                    case LPDirection.South:
                        --y;
                        break;
                    default:
                        // Any other direction sets both coordinates to -1.
                        x = -1;
                        y = -1;
                        break;
                }
            }
            else
            {
                switch (dir)
                {
                    case LPDirection.North:
                        ++y;
                        break;
                    case LPDirection.NorthWest:
                        --x;
                        ++y;
                        break;
                    case LPDirection.NorthEast:
                        ++x;
                        ++y;
                        break;
                    case LPDirection.SouthWest:
                        --x;
                        break;
                    case LPDirection.SouthEast:
                        ++x;
                        break;
                    case LPDirection.South:
                        --y;
                        break;
                    default:
                        x = -1;
                        y = -1;
                        break;
                }
            }
    }

    #endregion

    #region 턴에 가능한 모든 쌍 찾기
    /// <summary>
    /// 서로 교환했을 때 매칭이 가능한 "쌍"이 배열에 있는지 판단한다.
    /// </summary>
    public bool hasValidMove
    {
        get
        {
            List<BaseHold> hold;
            // A threshold of 1 stops at the first pair found. The pairs land in the shared
            // _pairsForMatching list and are discarded here.
            return FindValidMatch(out hold, 1);
        }
    }

    public bool FindValidMatch(out List<BaseHold> pairs, int threshold)
    {
        // pairs refers to the shared _pairsForMatching list, not a new one. Callers must finish
        // with it before the next search clears it.
        pairs = _pairsForMatching;
        pairs.Clear();

        Jewel jewel;
        //모든 블럭을 순회하면서 매칭 가능한 경우가 존재하는지 판단
        for (int i = 0; i < baseholds.Length; ++i)
        {
            for (int j = 0; j < baseholds[i].Length; ++j)
            {
                jewel = baseholds[i][j].jewel;
                // Holds that are null, hold an immovable jewel, or are blocked from swapping by a
                // fixture are not used as the starting hold.
                if (!baseholds[i][j] || (jewel != null && !jewel.IsMovable)) continue; // 이동불가한 보석인경우
                if (baseholds[i][j].isNotSwapByFixture) continue;

                // The search returns as soon as a hold reaches the threshold. Otherwise pairs keep
                // accumulating across holds. Because each hold is scanned against its neighbours,
                // the same two holds can appear again in the opposite order.
                if (_MatchNeighbors(pairs, threshold, baseholds[i][j]))
                {
                    return (pairs.Count > 0);
                }
            }
        }

        return (pairs.Count > 0);
    }

    /// <summary>
    /// Appends each matching pair as two consecutive entries (bh, then nb) and decrements threshold
    /// per pair. It returns true only when threshold reaches exactly 0. A threshold of 0 or less
    /// never reaches 0, so the whole neighbourhood is collected and false is returned.
    /// </summary>
    bool _MatchNeighbors(List<BaseHold> pairs, int threshold, BaseHold bh)
    {
        BaseHold[] neighbors = bh.CollectNeighbors();

        //게임 필드를 구성하는 블럭을 순회하면서 매칭 처리하는 코드
        foreach (BaseHold nb in neighbors)
        {
            if (!nb || nb.jewel != null && !nb.jewel.IsMovable) continue;    // 스왑 대상이 이동불가한 보석인경우

            if (bh && nb && bh.hasWall(nb)) { continue; }

            if ((bh.hyperCategory == HyperCategory.I || bh.hyperCategory == HyperCategory.P) && nb.category != Category.None ||
                (nb.hyperCategory == HyperCategory.I || nb.hyperCategory == HyperCategory.P) && bh.category != Category.None)
            {
                pairs.Add(bh);
                pairs.Add(nb);

                if ((--threshold) == 0) return true;  // 3개 매치 가능한 케이스를 발견할때까지 처리하면서 리스트에 매칭가능한 케이스 저장
            }
            else if (bh.IsHyper && nb.IsHyper)
            {
                pairs.Add(bh);
                pairs.Add(nb);

                if ((--threshold) == 0) return true;  // 3개 매치 가능한 케이스를 발견할때까지 처리하면서 리스트에 매칭가능한 케이스 저장
            }
            else
            {
                // Swapping two blocks of the same category cannot change the board, so that
                // neighbour is skipped.
                if (bh.category == nb.category)
                    continue;
                // 각각의 블럭을 실제 두 블럭의 카테고리 정보를 바꿔치기하여 매치시키는 코드
                bh.Exchange(nb);
                // The board is swapped for the test and swapped back in both outcomes, so the
                // search leaves the board unchanged. Only bh's new position is tested for a match.
                if (bh.IsMatched())
                {
                    bh.Exchange(nb);
                    pairs.Add(bh);
                    pairs.Add(nb);

                    if ((--threshold) == 0) return true;  // 3개 매치 가능한 케이스를 발견할때까지 처리하면서 리스트에 매칭가능한 케이스 저장
                }
                else
                    bh.Exchange(nb);    // 원복시키는 코드
            }
        }
        return false;
    }
    #endregion

    #region 턴에 가능한 힌트 찾기
    /// <summary>
    /// 힌트 찾기
    /// </summary>
    public bool FindHint(ref List<BaseHold> hint)
    {
        // Resets the best-priority marker, so each hint search starts fresh. Within one search, a
        // later match replaces the hint only if its priority compares as not lower.
        beforMatchedDataForHint = HyperCategory.Normal;
        hint.Clear();

        // The parity of turn alternates the row scan: rows run forward on odd turns and backward
        // on even turns. Columns always run forward, so different hints can come up on alternate
        // turns.
        if ((turn & 1) != 0)
        {
            for (int i = 0; i < baseholds.Length; ++i)
            {
                for (int j = 0; j < baseholds[i].Length; ++j)
                {
                    if (FindHint(ref hint, baseholds[i][j])) return true;
                }
            }
        }
        else
        {
            for (int i = baseholds.Length - 1; i > -1; --i)
            {
                for (int j = 0; j < baseholds[i].Length; ++j)
                {
                    if (FindHint(ref hint, baseholds[i][j])) return true;
                }
            }
        }

        // Reaches here when no hold returned true. Normal swap matches leave a hint without
        // returning true, so the result can still be true.
        return hint.Count > 0;
    }

    /// <summary>
    /// 힌트에서 처리하기
    /// </summary>
    /// <param name="hint">List</param>
    /// <param name="basehold">Basehold</param>
    /// <returns></returns>
    bool FindHint(ref List<BaseHold> hint, BaseHold basehold)
    {
        // Holds outside the map, without a movable jewel or blocked by a fixture cannot start a
        // hint.
        if (!basehold.isMap)
            return false;

        Jewel jewel = basehold.jewel;
        if (!basehold || jewel != null && !jewel.IsMovable)
        {
            return false;
        }

        if (basehold.isNotSwapByFixture)
        {
            return false;
        }

        // Returns true only when an immediate hyper combination was found. Normal swap matches
        // keep the scan going in FindHint.
        return _MatchNeighborsForHint(hint, basehold) && hint.Count > 0;
    }

    /// <summary>
    /// 힌트에 표시될 블럭 처리하기
    /// </summary>
    bool _MatchNeighborsForHint(List<BaseHold> hint, BaseHold j)
    {
        // Hyper combinations return at once with the list [j, nb, j, nb]. A normal swap match
        // replaces the hint with the matched sequence's holds followed by nb and j, then keeps
        // checking other neighbours. A better or equal match found later overwrites it.
        BaseHold[] neighbors = j.CollectNeighbors();

        foreach (BaseHold nb in neighbors)
        {
            if (nb == null || nb.jewel != null && !nb.jewel.IsMovable) continue;    // 스왑 대상이 이동불가한 보석인경우

            if (nb.isNotSwapByFixture)
            {
                continue;
            }

            if (j && nb && j.hasWall(nb)) { continue; }

            // A neighbour of the same category is skipped unless both holds are hyper, since two
            // hypers always form a combination.
            if ((j.category == nb.category) && !(j.IsHyper && nb.IsHyper))
            {
                continue;
            }
            else if ((j.hyperCategory == HyperCategory.I || j.hyperCategory == HyperCategory.P)
                && nb.category != Category.None ||
                (nb.hyperCategory == HyperCategory.I || nb.hyperCategory == HyperCategory.P)
                 && j.category != Category.None)
            {
                hint.Clear();
                hint.Add(j);
                hint.Add(nb);
                hint.Add(j);
                hint.Add(nb);
                return true;
            }
            else if (j.IsHyper && nb.IsHyper)
            {
                hint.Clear();
                hint.Add(j);
                hint.Add(nb);
                hint.Add(j);
                hint.Add(nb);
                return true;
            }

            // 정방향 탐색
            j.Exchange(nb);
            _sequenceForHint.Clear();
            // Only matches whose priority, compared with the best found so far, is not negative
            // pass HasMatchedForHint and replace the hint.
            if (HasMatchedForHint(j.jewel, j.category, _sequenceForHint))
            {
                hint.Clear();
                _sequenceForHint.ForEach((hintJewel) => { hint.Add(hintJewel.basehold); });

                // The swap is undone before nb and j are appended, so the board is restored on
                // both the success and failure paths.
                j.Exchange(nb);
                hint.Add(nb);
                hint.Add(j);
                continue;
            }  // 정방향 탐색 실패

            j.Exchange(nb);
        }
        return false;
    }
    #endregion

    #region 블럭의 매칭 가능한 블럭 리스트 수집 처리
    /// <summary>
    /// A None category never matches. Each neighbour is judged by checkedMatchFunc when one is
    /// given, otherwise by category equality, and a null neighbour never matches. On a hit, the
    /// match sequence is copied into sequence if one was passed. On a miss, the passed list is
    /// cleared.
    /// </summary>
    Momo.BlockMatchData HasMatch(Jewel j, Category category, List<Jewel> sequence, Func<Jewel, bool> checkedMatchFunc = null)
    {
        if (category == Category.None) return null;

        var result = matchCheckedData.HasBlockMatch(
            j,
            category,
            (neighbor)=>
            {   
                if(neighbor)
                    return checkedMatchFunc == null ? neighbor.category == category : checkedMatchFunc(neighbor);

                return false;
            });

        if (result != null)
        {
            if (sequence != null)
                result.SaveSequence(ref sequence);

            return result;
        }
        else if (sequence != null)
            sequence.Clear();

        return null;
    }
    /// <summary>
    /// 보석을 넘겨받아 매치가 가능한지 판단한다.
    /// </summary>
    /// <param name="sequence"></param>
    /// <returns></returns>
    public bool HasMatchedForHint(Jewel j, Category category, List<Jewel> sequence)
    {
        // No list is passed here, so a match that fails the priority test leaves the caller's
        // sequence untouched.
        Momo.BlockMatchData res = HasMatch(j, category, null);

        if (res != null && Momo.BlockMatchData.ComparerMatchingPriority(beforMatchedDataForHint, res.MatchedHyper) >= 0)
        {
            sequence.Clear();
            // The new match's hyper type becomes the bar that later matches in the same FindHint
            // call must meet.
            beforMatchedDataForHint = res.MatchedHyper;
            res.SaveSequence(ref sequence);

            return sequence.Count > 0;
        }

        return false;
    }

    /// <summary>
    /// 보석을 넘겨받아 매치가 가능한지 판단한다.
    /// </summary>
    public bool HasMatch(Jewel j, Category category)
    {
        // Convenience form that reports only whether a match exists, without a sequence or custom
        // predicate.
        return HasMatch(j, category,null) != null;
    }
    #endregion

    #region Network

    void BindToNetworkEvent()
    {
        // Maps five notifications to handlers. OnMissionFail goes to OnMissionResult, and
        // OnStageClear uses the parameterless receiver form.
        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClosePopup, OnClosePopupInNetwork);

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnGameOver, OnGameOver);
        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnGiveUp, OnGiveUp);

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMissionFail, OnMissionResult);

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnStageClear, OnStageClear);
    }

    void OnClosePopupInNetwork(NotiCenter.eNotification eventName, object[] arguments)
    {
        // arguments[0] must carry the popup type. For Continue, arguments[1] must be a boxed long
        // product id, because the cast is unboxing. Other popup types are ignored.
        switch ((eInGamePopupType)arguments[0])
        {
            case eInGamePopupType.MissionClear:
                OnStageClear();
                break;
            case eInGamePopupType.Continue:
                OnContinue((long)arguments[1]);
                break;
        }
    }

    void OnStageClear()
    {
        // Without user data, as in test mode, nothing is recorded or sent.
        if (Singleton<UserManager>.Instance.userData == null)
        {
            Logger.LogWarning("[StageNetwork/OnStageClear]Not available on test mode");
            return;
        }

        Singleton<UserManager>.Instance.userData.IsClearStageLevel = true;
        /*
		 * 플레이 화면 클리어 팝업 클로즈 후, 인게임 로비로 돌아가는 동안 서버에 다른 API 콜이 발생할 수 있어서
		 * State마다 coroutine으로 delay를 줘서 순서를 보장
		 */
        TimeScaleRate = 1.0f;
        Logger.Log($"OnStageClear TimeScale :{Time.timeScale}");
        // The report uses the current Mode and is sent after RequestStageClear's delay.
        StartCoroutine(RequestStageClear(Mode));
    }

    IEnumerator RequestStageClear(GameMode mode, float delay = 0.5f)
    {
        // The default delay is 0.5 seconds. Event mode only logs a warning, and unknown modes log
        // an error.
        yield return new WaitForSeconds(delay);

        switch (mode)
        {
            case GameMode.Normal:
                RequestNormalStageClear();
                break;
            case GameMode.Bonus:
                RequestBonusStageClear();
                break;
            case GameMode.Event:
                RequestEventStageClear();
                break;
            default:
                Logger.LogError("[StageNetwork/OnStageClear]Not supported mode - " + Mode.ToString());
                break;
        }
    }

    public int ContinueCount
    {
        get; private set;
    }

    void OnMissionResult(NotiCenter.eNotification eventName, object[] arguments)
    {
        if (eventName != NotiCenter.eNotification.OnMissionFail)
            return;

        // Failure details are collected only while ContinueCount is 0.
        if (ContinueCount != 0)
            return;

        foreach (MissionTable.MissionInfo info in Scoreboard.instance.MissionInfoList)
        {
            // A mission is skipped only when it has a MissionObject and is achieved. Missions
            // without a MissionObject are always recorded, with their current count.
            if (info.MissionObject != null && Scoreboard.instance.IsAchieved(info.MissionType)) continue;

            FailMissionInfo fmi = new FailMissionInfo();
            fmi.MissionType = info.MissionType;
            fmi.MissionCount = Scoreboard.instance.GetMissionCount(info.MissionType);
            MissionFailInfoList.Add(fmi);
            Logger.Log("[StageNetwork/OnMissionResult]ContinueCount: 0, MissionFailInfo missionType: " + fmi.MissionType + ", Count: " + fmi.MissionCount);
        }
    }

    void ContinueWithoutCost()
    {
        Logger.Log("[StageNetwork]Conitnued without cost");

        // Turn Boost
        List<BoostInfo> boosterList = new List<BoostInfo>();
        // Continuing for free grants one TurnPlus boost worth 5 turns. Equipping it attaches the
        // booster effect to each basehold the callback receives.
        BoostInfo boost = new BoostInfo();
        boost.Category = eBoostCategory.TurnPlus;
        boost.BoostType = eBoostType.TurnPlus;
        boost.BoostCount = 5;
        boosterList.Add(boost);
        _controls.EquipBoost(this, boosterList.ToArray(), basehold => AttachBoosterItemEffect(basehold));

        // ResultNotification and isFinished are reset before NotifyContinue, so the finish state
        // of the ended attempt is cleared when play resumes.
        ResultNotification.Reset();

        isFinished = false;

        NotifyContinue();
    }

    void OnGameOver(NotiCenter.eNotification eventName, object[] arguments)
    {
        // Fail text is never shown from here, because false is passed. This common step runs
        // before the user-data check below.
        CommonProcessOnGameOver(false);

        if (UserManager.IsAvailableUserData == false)
        {
            return;
        }

        foreach (MissionTable.MissionInfo info in Scoreboard.instance.MissionInfoList)
        {
            if (info.MissionObject != null && Scoreboard.instance.IsAchieved(info.MissionType)) continue;

            FailMissionInfo fmi = new FailMissionInfo();
            fmi.MissionType = info.MissionType;
            fmi.MissionCount = Scoreboard.instance.GetMissionCount(info.MissionType);
            MissionFailInfoList.Add(fmi);
            Logger.Log("[StageNetwork/OnMissionResult]ContinueCount: 0, MissionFailInfo missionType: " + fmi.MissionType + ", Count: " + fmi.MissionCount);
        }

        // arguments[0] must be a boxed bool. It becomes the isGiveup argument of the fail request.
        bool forceEnterLobby = (bool)arguments[0];
        switch (Mode)
        {
            case GameMode.Normal:
                RequestNormalStageFail(forceEnterLobby);
                break;
            case GameMode.Bonus:
                RequestBonusStageFail(forceEnterLobby);
                break;
            case GameMode.Event:
                RequestEventStageFail(forceEnterLobby);
                break;
            default:
                Logger.LogError("[StageNetwork/OnGameOver]Not supported mode - " + Mode.ToString());
                break;
        }
    }

    void OnGiveUp(NotiCenter.eNotification eventName, object[] arguments)
    {
        // Same flow as OnGameOver, except that no notification argument is read and give-up
        // requests are sent instead of fail requests.
        CommonProcessOnGameOver(false);

        if (UserManager.IsAvailableUserData == false)
        {
            return;
        }

        foreach (MissionTable.MissionInfo info in Scoreboard.instance.MissionInfoList)
        {
            if (info.MissionObject != null && Scoreboard.instance.IsAchieved(info.MissionType)) continue;

            FailMissionInfo fmi = new FailMissionInfo();
            fmi.MissionType = info.MissionType;
            fmi.MissionCount = Scoreboard.instance.GetMissionCount(info.MissionType);
            MissionFailInfoList.Add(fmi);
            Logger.Log("[StageNetwork/OnGiveUp]ContinueCount: 0, MissionFailInfo missionType: " + fmi.MissionType + ", Count: " + fmi.MissionCount);
        }

        switch (Mode)
        {
            case GameMode.Normal:
                RequestNormalStageGiveUp();
                break;
            case GameMode.Bonus:
                RequestBonusStageGiveUp();
                break;
            case GameMode.Event:
                RequestEventStageGiveUp();
                break;
            default:
                Logger.LogError("[StageNetwork/OnGiveUp]Not supported mode - " + Mode.ToString());
                break;
        }
    }

    /// <summary>
    /// Both callers in this section pass false, so only the default path would show the fail text.
    /// Either way it marks the stage finished, closes input, clears IsClearStageLevel and plays the
    /// fail music and the continue popup sound.
    /// </summary>
    void CommonProcessOnGameOver(bool showFailText = true)
    {
        if (showFailText)
            InGameUI.ShowFailText();

        isFinished = true;
        inputEnabled = false;
        Singleton<UserManager>.Instance.userData.IsClearStageLevel = false;

        CommonSceneHandler.PlayBgm(AudioNames.BGM.Fail);
        AudioController.Play(AudioNames.Popup.Continue);
    }

    #region Request
    // The normal and bonus requests send the reports that Stage.Network builds.
    void RequestNormalStageClear() => SendStageClearInfo();

    void RequestBonusStageClear() => SendBonusStageClearInfo();

    /// <summary>
    /// isGiveup receives the forceEnterLobby value read in OnGameOver.
    /// </summary>
    void RequestNormalStageFail(bool isGiveup) => SendFailStageInfo(isGiveup);

    void RequestBonusStageFail(bool isGiveup) => SendBonusStageFailInfo(isGiveup);

    void RequestNormalStageGiveUp() => SendQuitStageInfo();

    void RequestBonusStageGiveUp() => SendBonusStageQuitInfo();

    /// <summary>
    /// The continue popup was closed with a product to buy.
    /// </summary>
    void OnContinue(long productId) => RequestBuyContinue(productId);

    /// <summary>
    /// A stage quit from the pause menu goes back to the lobby once the server has it.
    /// </summary>
    void HandleStageQuitResponse() => ReturnToLobby();

    void RequestEventStageClear()
    {
        // Event mode only logs a warning here and sends no request. The same holds for the two
        // event handlers below.
        Logger.LogWarning("[StageNetwork]It needs to restore RequestEventStageClear()");
    }

    void RequestEventStageFail(bool isGiveup)
    {
        Logger.LogWarning("[StageNetwork]It needs to restore RequestEventStageFail()");
    }

    void RequestEventStageGiveUp()
    {
        Logger.LogWarning("[StageNetwork]It needs to restore RequestEventStageGiveUp()");
    }

    void HandleStageFailResponse(bool forceEnterLobby = false, List<StageScoreRanking> rankerList = null)
    {
        Logger.Log("HandleStageFailResponse");

        // forceEnterLobby only produces a warning. The fail popup is shown in every case.
        if (forceEnterLobby)
        {
            Logger.LogWarning("[StageNetwork/OnMissionFail]forceEnterLobby needs to restore");
        }

        ShowFailNotifyPopup(rankerList);
    }

    void ShowFailNotifyPopup(List<StageScoreRanking> rankerList)
    {
        const string fileName = "UIGameResultPopup_Fail";
        // Loads the UIGameResultPopup_Fail prefab from Prefabs/UI/Popup/ and sets it up in the
        // open callback.
        PopupManager.Instance.OpenPopup<DorroRa.UI.UIGameResultPopup_Fail>(fileName, (resultPopup) =>
        {
            inputEnabled = false;
            int score = 0;
            // A null or empty ranking leaves score at 0. If several entries match the current user
            // ID, the last one's score is kept.
            if (!rankerList.IsNullOrEmpty())
            {
                foreach (var rankData in rankerList)
                {
                    if (rankData.userID == Singleton<UserManager>.Instance.userData.UserID)
                    {
                        score = rankData.score;
                    }
                }
            }

            // Binds the popup to the current map. Retry waits 0.25 seconds through
            // DelegationWorker before calling OnRetryNormalStage, and the second callback hides
            // Momo.
            resultPopup.Bind(mapIndex, () =>
            {
                DelegationWorker.CreateReservedJob(0.25f, OnRetryNormalStage);
            }, () =>
            {
                InGameUI.HideMomo();
            });
        }, null, null, "Prefabs/UI/Popup/");
    }
    #endregion

    #endregion
}
