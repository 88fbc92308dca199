/*
 * Builds and drives the Stage's board. ResetBaseHold creates one parent object per column and a
 * grid of BaseHold instances, with odd columns shifted down. InitValue and Initialize clear flags
 * and static counters. InitStageObjects then fills free cells: PlaceRandomJewels tries to rewrite
 * one of _judge's sequences so that _judge.Query() returns false, and AddJewelInBaseHolds gives
 * each remaining cell the first shuffled category that HasMatch rejects. Each frame Update calls
 * OnUpdate, which runs input, the head event and the passives, then applies all pending breaks in
 * one pass and queues a Fall; ReadyToAchievementRecord resets counters and subscribes notification
 * handlers that skip simulations.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Momo;
using SRF.Collections;
using I2;
using Opencoding.CommandHandlerSystem;
using UniRx;
using System.Linq;
using InGame;
using DorroRa;
using GameDataEditor;
using Random = UnityEngine.Random;

public partial class Stage : MonoBehaviour
{
    #region Reset/Init Stage, BaseHolds

    void AddTutorialControl()
    {
    }

    /// <summary>
    /// Creates one empty GameObject per _line entry under _anchor, then a jagged array of
    /// MAX_BASE_WIDTH columns by MAX_BASE_HEIGHT rows. Each cell is parented to _line[i], so _line
    /// must have at least MAX_BASE_WIDTH entries or the parent lookup throws.
    /// </summary>
    public void ResetBaseHold()
    {
        for (var i = 0; i < this._line.Length; i++)
        {
            // Each column parent sits at _anchor's local origin, so a cell's localPosition below
            // is its offset inside the board.
            this._line[i] = new GameObject();
            this._line[i].transform.parent = this._anchor;
            this._line[i].transform.localPosition = Vector3.zero;
            this._line[i].name = string.Format("line[{0}]", i);
            // The layer is set on the column parent only; the instantiated cells keep the layer
            // their prefab has.
            this._line[i].layer = 14;
        }

        this._baseholds = new BaseHold[MAX_BASE_WIDTH][];
        for (var i = 0; i < this._baseholds.Length; i++)
        {
            this._baseholds[i] = new BaseHold[MAX_BASE_HEIGHT];
            for (var x = 0; x < this._baseholds[i].Length; x++)
            {
                this._baseholds[i][x] = UnityEngine.Object.Instantiate(this._baseholdPrefab);
                this._baseholds[i][x].name = string.Format("Base[{0}][{1}]", i, x);
                this._baseholds[i][x].transform.parent = this._line[i].transform;
                // The first index is the column and the second the row, the same order the indexer
                // this[x, y] uses.
                this._baseholds[i][x].SetXY(i, x);
                bool isOdd = false;
                // Odd columns are lowered by BASE_DIS_Y_HALF to stagger the grid: column 3, row 2
                // lands at (3*BASE_DIS_X, 2*BASE_DIS_Y - BASE_DIS_Y_HALF), while column 2, row 2
                // lands at (2*BASE_DIS_X, 2*BASE_DIS_Y).
                if ((i % 2) == 1)
                    isOdd = true;

                if (isOdd)
                {
                    this._baseholds[i][x].transform.localPosition = new Vector3(i * BASE_DIS_X, x * BASE_DIS_Y - BASE_DIS_Y_HALF);
                    this._baseholds[i][x].isOdd = true;
                }
                else
                {
                    this._baseholds[i][x].transform.localPosition = new Vector3(i * BASE_DIS_X, x * BASE_DIS_Y);
                    this._baseholds[i][x].isOdd = false;
                }
            }
        }
    }

    /// <summary>
    /// Empties the queued events; does nothing when the queue was never created.
    /// </summary>
    public void RemoveEvent()
    {
        if (_events != null)
            _events.Clear();
    }

    /// <summary>
    /// Tears down round state: the item delegate, the boss reference, the static shield and armor
    /// counters, every pending break list, the events, the boundary and Bujang objects, and finally
    /// the content of every cell. The grid objects themselves are kept.
    /// </summary>
    public void RemoveAll()
    {
        useItemDelegate = null;
        _boss = null;

        /// Fixes Shild, Armor count bug.
        /// Those values are paired static. Shoud be 'unloaded' manually.
        Shild.shildCount = 0;
        Armor.armorCount = 0;

        if (_multiBaseObjects != null)
            _multiBaseObjects.Clear();

        if (_breakJewels != null)
            _breakJewels.Clear();
        if (_breakBaseHolds != null)
            _breakBaseHolds.Clear();
        if (_impacted != null)
            _impacted.Clear();
        if (_pared != null)
            _pared.Clear();

        if (_breakMisteryBox != null)
            _breakMisteryBox.Clear();

        RemoveEvent();

        RemoveBoundary();
        RemoveBujang();

        // Returns before the cell loops when the grid was never built, so the lists above are
        // still cleared.
        if (_baseholds == null)
            return;

        // Every cell is unloaded first; the info refresh happens in a separate full pass
        // afterwards.
        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                BaseHold each = _baseholds[i][x];
                each.Unload();
            }
        }

        UpdateBaseHoldInfo();
    }

    /// <summary>
    /// Resets per-round flags and the static counters on Jewel and BaseHold. Being static, those
    /// counters carry over from one stage to the next unless they are reset here.
    /// </summary>
    public void InitValue()
    {
        _isRefreshed = false;
        isFinished = false;
        isPartyTime = false;
        isRemainBlockBanging = false;

        makeHoneyTurn = true;

        // Jewel.readyCount gates both the break flush in OnUpdate and isBusy, so a leftover count
        // from an earlier stage would keep the board busy.
        Jewel.readyCount = 0;

        Jewel.cupCakeCountA = 0;
        Jewel.cupCakeCountB = 0;
        Jewel.cupCakeCountC = 0;

        BaseHold.jellyCount = 0;
        BaseHold.StoneCount = 0;
        BaseHold.IceCount = 0;
        BaseHold.ColorTileCount = 0;

        hyperBangCount = 0;

        Logger.Log("InitValue");
    }

    /// <summary>
    /// Resets Data, clears isBombed and tears the board down through RemoveAll. It does not call
    /// InitValue, so the counters reset there are left to the caller.
    /// </summary>
    public void Initialize()
    {
        Data.Initialize();
        isBombed = false;
        RemoveAll();
    }

    /// <summary>
    /// Adds count to the bombTimer of every jewel whose equipment is Bomb and calls onActionToBomb
    /// on each one after its increment. Returns false when count is 0, when CollectJewels yields
    /// null or nothing, or when no bomb is found. Negative counts are applied as given. Example:
    /// count 3 with bombs at timers 5 and 2 leaves them at 8 and 5 and returns true.
    /// </summary>
    public bool ActivateAddingBombCount(int count, Action<Jewel> onActionToBomb = null )
    {
        if (count == 0)
            return false;

        List<Jewel> jewels = CollectJewels();
        if (jewels != null && jewels.Count > 0)
        {
            List<Jewel> bombs = new List<Jewel>();
            for (int i = 0; i < jewels.Count; i++)
            {
                if (jewels[i].equipment == Equipment.Bomb)
                    bombs.Add(jewels[i]);
            }
            if (bombs.Count == 0)
            {
                Logger.Log("can not find bomb Jewel. ");
                return false;
            }
            for (int i = 0; i < bombs.Count; i++)
            {
                bombs[i].bombTimer += count;

                if (onActionToBomb != null)
                    onActionToBomb(bombs[i]);
            }

            //when add count on new bomb , shoud update States
            isBombed = false;
            return true;
        }

        return false;
    }

    #endregion

    #region DamagedBlock ManageThisMatch
    /// <summary>
    /// Returns true only the first time a block ID is added within the current set and false on a
    /// repeat, so callers can tell a first hit from a later one.
    /// </summary>
    public bool AddDamagedBlockThisMatch(int blockID)
    {
        if (damagedBlockIdSetThisMatch.Contains(blockID))
            return false;

        damagedBlockIdSetThisMatch.Add(blockID);
        return true;
    }

    /// <summary>
    /// Must run between matches; until it does, AddDamagedBlockThisMatch keeps rejecting every ID
    /// already recorded.
    /// </summary>
    public void ClearDamagedBlockThisMatch()
    {
        damagedBlockIdSetThisMatch.Clear();
    }

    public bool ContainsDamagedBlockThisMatch(int blockID)
    {
        return damagedBlockIdSetThisMatch.Contains(blockID);
    }
    #endregion

    public int[][] GetPseudoMapForThief()
    {
        Logger.LogWarning("[BaseHold/Theif]It needs to restore GetPseudoMapForThief()");
        return null;
    }

    public void CalculateThiefArea()
    {
        Logger.LogWarning("[Stage/Theif]It needs to restore CalculateThiefArea()");
    }

    /// <summary>
    /// Runs in a fixed order: the reserved block table is set up, random jewels are placed and lock
    /// categories are shuffled, then each cell's OnGameStart runs, and the mission-specific setup
    /// comes last. Only one of thief or boss setup runs, and ThiefClear wins when a stage has both
    /// missions.
    /// </summary>
    public void InitStageObjects()
    {
        InitReservedBlockTable();

        PlaceRandomJewels();
        Lock.ShuffleCatgoriesForRandom();

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                BaseHold each = _baseholds[i][x];
                each.OnGameStart();
            }
        }

        if (Scoreboard.instance.HasMission(MissionType.ThiefClear))
        {
            CalculateThiefArea();
        }
        else if (Scoreboard.instance.HasMission(MissionType.BossClear))
        {
            InitBoss();
        }
    }

    /// <summary>
    /// Collects into baseholdList every matchable cell that is empty or holds a Random-category
    /// jewel; these are the cells still free to receive a category. It seeds a random jewel on
    /// conveyor entrances and turns Empty non-matchable cells into Normal. It then runs two
    /// randomised passes over _judge's sequences. Cells used by a successful attempt leave
    /// baseholdList, and whatever is left goes to AddJewelInBaseHolds.
    /// </summary>
    public void PlaceRandomJewels()
    {
        List<BaseHold> baseholdList = new List<BaseHold>();
        for (int x = 0; x < _baseholds.Length; x++)
        {
            for (int y = 0; y < _baseholds[x].Length; y++)
            {
                BaseHold each = _baseholds[x][y];
                if (each.isMatchable)
                {
                    if (!each.HasJewel() || each.jewel.category == Category.Random)
                        baseholdList.Add(each);

                    if (each.isConveyorEntrance)
                        each.AddRandomJewelToConveyor();
                }
                else
                {
                    if (each.baseState == BaseHoldState.Empty)
                        each.baseState = BaseHoldState.Normal;
                }
            }
        }

        // change marks a sequence that has just been altered. It is reset before the category
        // trial and set again only when Query accepts, which is what ends the while loop.
        bool change = false;

        if (_judge.QueryForBaseHoldSequence(true))
        {
            // choiceTable holds the sequence indices not tried yet. tempList holds the cells that
            // received a new jewel during the current attempt, so those jewels can be unloaded if
            // the attempt fails.
            List<int> choiceTable = new List<int>();
            List<BaseHold> tempList = new List<BaseHold>();

            for (int i = 0; i < _judge.setOfBaseHoldSequences.Count; i++)
                choiceTable.Add(i);

            while (!change && (choiceTable.Count > 0))
            {
                // A random remaining index is picked and removed on every iteration, so each
                // sequence is tried at most once, in random order. With 4 sequences that all fail,
                // the loop runs 4 times.
                int indexOfTable = UnityEngine.Random.Range(0, choiceTable.Count);
                BaseHoldSequence lineOfBaseHold = _judge.setOfBaseHoldSequences[choiceTable[indexOfTable]];

                // In this first pass a sequence is usable only when every one of its cells is
                // still free in baseholdList.
                bool hasObstruction = false;
                foreach (BaseHold each in lineOfBaseHold)
                {
                    if (!baseholdList.Contains(each))
                        hasObstruction = true;
                }

                if (hasObstruction)
                {
                    choiceTable.RemoveAt(indexOfTable);
                    continue;
                }

                // Swaps out the first Normal cell that has a qualifying neighbour. The neighbour
                // must exist, lie outside the sequence, still be free, be Normal, and have no wall
                // between it and the cell. The cell is removed and the neighbour appended, which
                // edits _judge's sequence in place, and only one swap is made per attempt.
                foreach (BaseHold each in lineOfBaseHold)
                {
                    if (each.baseState == BaseHoldState.Normal)
                    {
                        BaseHold[] neighbors = each.CollectNeighbors();

                        foreach (BaseHold a in neighbors)
                        {
                            if (a == null)
                                continue;

                            if (lineOfBaseHold.Contains(a))
                                continue;

                            if (!baseholdList.Contains(a))
                                continue;

                            if (a.baseState != BaseHoldState.Normal)
                                continue;
                            
                            if (each.hasWall(a))
                                continue;

                            lineOfBaseHold.Remove(each);
                            lineOfBaseHold.AddLast(a);
                            change = true;
                            break;
                        }
                    }

                    if (change)
                        break;
                }

                // Tries category 0 up to Data.maxCategory - 1 on every cell of the altered
                // sequence, creating jewels where a cell has none. The first category for which
                // _judge.Query() is false is kept, and those cells leave baseholdList. Example:
                // with 5 categories, if Query is true for 0 and 1 but false for 2, the cells end
                // in category 2.
                if (change)
                {
                    change = false;

                    for (int i = 0; i < Data.maxCategory; i++)
                    {
                        foreach (BaseHold each in lineOfBaseHold)
                        {
                            if (!each.HasJewel())
                            {
                                each.AddJewel((Category)i);
                                tempList.Add(each);
                            }
                            else
                                each.jewel.category = (Category)i;
                        }

                        if (!_judge.Query())
                        {
                            foreach (BaseHold each in lineOfBaseHold)
                            {
                                if (baseholdList.Contains(each))
                                    baseholdList.Remove(each);
                            }

                            change = true;
                            break;
                        }
                    }
                }

                choiceTable.RemoveAt(indexOfTable);

                // When no category was accepted, the jewels created during this attempt are
                // unloaded again.
                if (!change)
                {
                    foreach (BaseHold each in tempList)
                        each.UnloadJewel();
                }

                tempList.Clear();
            }

            choiceTable.Clear();

            /// 기믹 블럭이 NORMAL이 없는 조각을 찾습니다. 이전에 찾았던 (NORMAL을 바꾸는 시도를 했던) 조각은 제외합니다.
            /// 그 조각과 그 조각을 구성하는 아이템으로 퍼즐상태를 바꾸는지를 조사 합니다.
            /// 바꾸지 않는다면 해당 내역을 _BHSequence에서 제거 합니다.
            /// 퍼즐상태를 바꾼다면, 새로운 퍼즐상태를 만듭니다.
            if (!change)
            {
                for (int i = 0; i < _judge.setOfBaseHoldSequences.Count; i++)
                    choiceTable.Add(i);

                // This second pass accepts sequences that mix fixed jewels with free cells. It
                // looks for one cell that can be moved out so the sequence can be rebuilt around
                // it.
                while (!change && (choiceTable.Count > 0))
                {
                    int indexOfTable = UnityEngine.Random.Range(0, choiceTable.Count);
                    BaseHoldSequence lineOfBaseHold = _judge.setOfBaseHoldSequences[choiceTable[indexOfTable]];
                    BaseHold changableBaseHold = null;
                    BaseHold temp1BaseHold = null;
                    BaseHold temp2BaseHold = null;
                    BaseHold vacantBaseHold = null;
                    Category categoryOfJewel = Category.None;

                    bool hasObstruction = false;
                    // Sorts the cells. The first two that hold a jewel but are not free become
                    // temp1 and temp2; any later such cell, and every free cell, overwrites
                    // vacantBaseHold; a cell that is neither free nor holding a jewel marks the
                    // sequence as obstructed. Example: fixed, free, fixed gives temp1 = first,
                    // vacant = second, temp2 = third.
                    foreach (BaseHold each in lineOfBaseHold)
                    {
                        if (!baseholdList.Contains(each) && each.HasJewel())
                        {
                            if (temp1BaseHold == null)
                                temp1BaseHold = each;
                            else if (temp2BaseHold == null)
                                temp2BaseHold = each;
                            else
                                vacantBaseHold = each;
                        }
                        else if (baseholdList.Contains(each))
                            vacantBaseHold = each;
                        else
                        {
                            hasObstruction = true;
                            break;
                        }
                    }

                    // Picks the cell to move out. With one fixed cell, that cell is chosen if it
                    // is not Normal. With two fixed cells of the same non-None category, the
                    // vacant cell is chosen if it is Normal, and their shared category is kept.
                    // Otherwise the second fixed cell is chosen when the first agrees with the
                    // vacant cell (or the vacant cell is free), or the first fixed cell when the
                    // second does, and the kept cell's category is recorded.
                    if (!hasObstruction && temp1BaseHold != null)
                    {
                        if (temp2BaseHold == null)
                        {
                            if (temp1BaseHold.baseState != BaseHoldState.Normal)
                                changableBaseHold = temp1BaseHold;
                        }
                        else if (vacantBaseHold != null)
                        {
                            if (temp1BaseHold.category != Category.None && temp1BaseHold.category == temp2BaseHold.category)
                            {
                                if (vacantBaseHold.baseState == BaseHoldState.Normal)
                                {
                                    changableBaseHold = vacantBaseHold;
                                    categoryOfJewel = temp1BaseHold.category;
                                }
                            }
                            else
                            {
                                if (temp1BaseHold.category != Category.None && (baseholdList.Contains(vacantBaseHold) || temp1BaseHold.category == vacantBaseHold.category))
                                {
                                    if (temp2BaseHold.baseState == BaseHoldState.Normal)
                                    {
                                        changableBaseHold = temp2BaseHold;
                                        categoryOfJewel = temp1BaseHold.category;
                                    }
                                }
                                else if (temp2BaseHold.category != Category.None && (baseholdList.Contains(vacantBaseHold) || temp2BaseHold.category == vacantBaseHold.category))
                                {
                                    if (temp1BaseHold.baseState == BaseHoldState.Normal)
                                    {
                                        changableBaseHold = temp1BaseHold;
                                        categoryOfJewel = temp2BaseHold.category;
                                    }
                                }
                            }
                        }
                    }

                    // A sequence with no movable cell is dropped here; otherwise its index is
                    // removed at the end of the attempt, so either way each index is tried once.
                    if (changableBaseHold == null)
                        choiceTable.RemoveAt(indexOfTable);
                    else
                    {
                        // The neighbour rules are the same as in the first pass, applied to the
                        // chosen cell instead of the first Normal one.
                        BaseHold[] neighbors = changableBaseHold.CollectNeighbors();

                        foreach (BaseHold a in neighbors)
                        {
                            if (a == null)
                                continue;

                            if (lineOfBaseHold.Contains(a))
                                continue;

                            if (!baseholdList.Contains(a))
                                continue;

                            if (a.baseState != BaseHoldState.Normal)
                                continue;

                            if (changableBaseHold.hasWall(a))
                                continue;

                            lineOfBaseHold.Remove(changableBaseHold);
                            lineOfBaseHold.AddLast(a);
                            change = true;
                            break;
                        }

                        if (change)
                        {
                            change = false;

                            // With a known category, only the free cells of the altered sequence
                            // are set to it; the fixed cells keep their own categories.
                            if (categoryOfJewel != Category.None)
                            {
                                foreach (BaseHold each in lineOfBaseHold)
                                {
                                    if (baseholdList.Contains(each))
                                    {
                                        if (!each.HasJewel())
                                        {
                                            each.AddJewel(categoryOfJewel);
                                            tempList.Add(each);
                                        }
                                        else
                                            each.jewel.category = categoryOfJewel;
                                    }
                                }

                                // When the moved-out cell is itself free and has a category, Query
                                // runs while that jewel's backing _category field is None, and the
                                // saved category is written back whatever the result.
                                if (baseholdList.Contains(changableBaseHold) && changableBaseHold.category != Category.None)
                                {
                                    Category replace = changableBaseHold.category;
                                    
                                    changableBaseHold.jewel._category = Category.None;

                                    if (!_judge.Query())
                                    {
                                        foreach (BaseHold each in lineOfBaseHold)
                                        {
                                            if (baseholdList.Contains(each))
                                                baseholdList.Remove(each);
                                        }

                                        change = true;
                                    }

                                    changableBaseHold.jewel._category = replace;
                                }
                                else
                                {
                                    if (!_judge.Query())
                                    {
                                        foreach (BaseHold each in lineOfBaseHold)
                                        {
                                            if (baseholdList.Contains(each))
                                                baseholdList.Remove(each);
                                        }

                                        change = true;
                                    }
                                }
                            }
                            else
                            {
                                // Without a recorded category, this falls back to the same full
                                // category sweep used in the first pass.
                                for (int i = 0; i < Data.maxCategory; i++)
                                {
                                    foreach (BaseHold each in lineOfBaseHold)
                                    {
                                        if (!each.HasJewel())
                                        {
                                            each.AddJewel((Category)i);
                                            tempList.Add(each);
                                        }
                                        else
                                            each.jewel.category = (Category)i;
                                    }

                                    if (!_judge.Query())
                                    {
                                        foreach (BaseHold each in lineOfBaseHold)
                                        {
                                            if (baseholdList.Contains(each))
                                                baseholdList.Remove(each);
                                        }

                                        change = true;
                                        break;
                                    }
                                }
                            }
                        }

                        choiceTable.RemoveAt(indexOfTable);

                        if (!change)
                        {
                            foreach (BaseHold each in tempList)
                                each.UnloadJewel();
                        }

                        tempList.Clear();
                    }
                }
            }

            choiceTable.Clear();
        }

        // Every cell still in baseholdList, including those from failed attempts, gets its
        // category here.
        AddJewelInBaseHolds(baseholdList);
    }

    /// <summary>
    /// It adds jewel in baseholds. it will select the best jewel
    /// </summary>
    private void AddJewelInBaseHolds(List<BaseHold> list)
    {
        // Cells are handled in list order, so each earlier choice is already on the board when
        // later cells call HasMatch.
        List<Category> listOfCategory = new List<Category>();
        for (int i = 0; i < Data.maxCategory; i++)
            listOfCategory.Add((Category)i);

        foreach (BaseHold each in list)
        {
            // Each cell reshuffles the full category list and keeps the first category that
            // HasMatch reports as no match. If every category matches, the last one tried in the
            // shuffled order stays.
            listOfCategory.Shuffle();

            // An empty cell first receives a jewel from AddRandomJewel(true) so there is a jewel
            // whose category can be set.
            if (!each.HasJewel())
                each.AddRandomJewel(true);

            for (int i = 0; i < listOfCategory.Count; i++)
            {
                each.jewel.category = listOfCategory[i];

                if (!HasMatch(each.jewel, listOfCategory[i]))
                {
                    each.jewel.category = listOfCategory[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Forwards InitBaseHoldState to every cell; does nothing before the grid exists.
    /// </summary>
    public void InitBaseHoldState()
    {
        if (_baseholds == null)
            return;

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                _baseholds[i][x].InitBaseHoldState();
            }
        }
    }

    /// <summary>
    /// Overwrites every cell's baseState with the same value, which also drops flags such as
    /// WormholeEntrance that GetWormHoleEntrance tests for.
    /// </summary>
    public void SetBaseHoldState(BaseHoldState state)
    {
        if (_baseholds == null)
            return;

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                _baseholds[i][x].baseState = state;
            }
        }
    }

    /// <summary>
    /// Asks every cell to refresh its info; does nothing before the grid exists.
    /// </summary>
    public void UpdateBaseHoldInfo()
    {
        if (_baseholds == null)
            return;

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                _baseholds[i][x].UpdateBaseHoldInfo();
            }
        }
    }

    /// <summary>
    /// Does nothing while _boundary is null. Otherwise it releases the old boundary objects before
    /// each cell makes its own.
    /// </summary>
    public void MakeBoundary()
    {
        if (_boundary == null)
            return;

        if (_boundary.Count != 0)
            RemoveBoundary();

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                _baseholds[i][x].MakeBoundary();
            }
        }
    }

    /// <summary>
    /// Returns each boundary object to the flyweights pool, then clears the list so the same
    /// objects are not released a second time.
    /// </summary>
    public void RemoveBoundary()
    {
        if (_boundary != null && _boundary.Count > 0)
        {
            foreach (GameObject each in _boundary)
                flyweights.Release(each);
            _boundary.Clear();
        }
    }

    public void ShowBlockBoundaryForUsinghammer(bool show)
    {
        Logger.LogWarning("[Stage]It needs to restore method - ShowBlockBoundaryForUsinghammer");
    }

    /// <summary>
    /// Returns the glove highlight objects to the flyweights pool and empties the list.
    /// </summary>
    public void RemoveMagicGloveArround()
    {
        if (_magicgloveArround == null)
            return;

        if (_magicgloveArround.Count == 0)
            return;
        foreach (GameObject each in _magicgloveArround)
            flyweights.Release(each);
        _magicgloveArround.Clear();
    }

    /// <summary>
    /// Clears earlier glove objects and every cell's highlight before the jewel's own cell builds
    /// the new selection; jewel and jewel.basehold must be non-null.
    /// </summary>
    public void ShowMagicGloveArround(Jewel jewel)
    {
        if (_magicgloveArround == null)
            return;

        if (_magicgloveArround.Count != 0)
            RemoveMagicGloveArround();

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                if (_baseholds[i][x].highlighted)
                    _baseholds[i][x].highlighted = false;
            }
        }

        jewel.basehold.MakeMagicGloveSelect();
    }

    /// <summary>
    /// Reads the jewel at column x, row y and returns null for out-of-range coordinates instead of
    /// throwing; this[-1, 0], for example, yields null.
    /// </summary>
    public Jewel this[int x, int y]
    {
        get
        {
            if (x < 0 || x >= _baseholds.Length || y < 0 || y >= _baseholds[x].Length)
                return null;
            return _baseholds[x][y].jewel;
        }
    }

    /// <summary>
    /// Scans column by column and returns the first cell whose baseState contains the
    /// WormholeEntrance flag and whose entranceIndex equals index, or null. The bitwise test means
    /// other flags on the same cell do not hide the entrance.
    /// </summary>
    public BaseHold GetWormHoleEntrance(int index)
    {
        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                BaseHold entrance = _baseholds[i][x];
                if (((entrance.baseState & BaseHoldState.WormholeEntrance) == BaseHoldState.WormholeEntrance) &&
                    (entrance.entranceIndex == index))
                    return entrance;
            }
        }
        return null;
    }

    public Conveyor GetOppositeCoveyor(Conveyor conveyor)
    {
        return null;
    }


    /// <summary>
    /// Refills the reused baseHoldListMoveJewels with cells that are normal entrances or movable,
    /// shuffles them so the update order changes from call to call, and returns the sum of their
    /// UpdateMove(tick) results.
    /// </summary>
    public int MoveJewel(float tick)
    {
        int moved = 0;

        baseHoldListMoveJewels.Clear();

        for (int i = 0; i < _baseholds.Length; i++)
        {
            for (int x = 0; x < _baseholds[i].Length; x++)
            {
                if (_baseholds[i][x].isNormalEntrance || _baseholds[i][x].isMovable)
                    baseHoldListMoveJewels.Add(_baseholds[i][x]);
            }
        }

        baseHoldListMoveJewels.Shuffle();

        for (int i = 0; i < baseHoldListMoveJewels.Count; i++)
        {
            moved += baseHoldListMoveJewels[i].UpdateMove(tick);
        }

        return moved;
    }
    #region Tutorial
    /// <summary>
    /// True only while a TutorialPopup object exists and is both active and enabled.
    /// </summary>
    public bool isTutorialOngoing
    {
        get
        {
            return (TutorialPopup.Object != null) &&
                   TutorialPopup.Object.isActiveAndEnabled;
        }
    }
    #endregion

    public void StartTutorial()
    {
    }

    #region Event processing

    /// <summary>
    /// True when any of the four pending break lists is non-empty; this drives OnUpdate's flush and
    /// keeps isBusy true.
    /// </summary>
    public bool HasJewelsToBreak()
    {
        return breakJewels.Count > 0 || breakBaseHolds.Count > 0 || _pared.Count > 0 || _impacted.Count > 0;
    }

    /// <summary>
    /// Does nothing while the grid is missing or preView is set. Each call runs input, then only
    /// the first queued event, then the passives; a passive that holds the update ends the call
    /// before any break is applied.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (_baseholds == null || preView)
            return;

        
        if (_input != null)
            _input.Process(this);

        if (_events.Count > 0)
        {
            _events.First.Value.Process(this);
        }

        if (UpdatePassives())
            return;

        // Pending breaks are applied only when Jewel.readyCount is 0, and then all together.
        // Jewels break with a flag saying whether their cell holds Jelly, pared cells run
        // ParePeripheral, the remaining impacted cells run Impact, the boss and multi-base objects
        // take damage, and opened mystery boxes are reset.
        if (Jewel.readyCount == 0 && HasJewelsToBreak())
        {
            _breakBaseHolds.Clear();

            foreach (Jewel each in _breakJewels)
            {
                bool hasJelly = each.basehold && each.basehold.ContainObject(Momo.PrefabNames.Jelly);
                each.NormalBreak(hasJelly);
            }
            _breakJewels.Clear();

            foreach (BaseHold each in _pared)
            {
                each.ParePeripheral();
                // Removing from _impacted while iterating _pared leaves the later _impacted loop
                // with only the cells that were not pared, so no cell gets both effects.
                _impacted.Remove(each);
            }
            _pared.Clear();

            foreach (BaseHold each in _impacted)
                each.Impact();
            _impacted.Clear();

            // The boss takes damage once per flush, whatever was broken.
            if (_boss != null)
                _boss.TakeDamage();


            if (_multiBaseObjects != null)
            foreach (var each in _multiBaseObjects){
                each.TakeDamage();
            }
            
            foreach (BaseHold each in _breakMisteryBox)
                each.QuestionBoxOpen = false;

            _breakMisteryBox.Clear();

            // A Fall is pushed to the front of the queue unless one is already queued, so repeated
            // flushes never stack several Falls.
            if (!HasEvent(typeof(Fall)))
                AddFirst(new Fall(this));
        }
    }

    /// <summary>
    /// Unity calls this once per frame; the work lives in the virtual OnUpdate so subclasses can
    /// replace it.
    /// </summary>
    void Update()
    {
        OnUpdate();
    }

    #endregion

    #region Utility

    System.Collections.IEnumerator _bombWarningSound()
    {
        for (int i = 0; i < 2; i++)
        {
            yield return new WaitForSeconds(0.8f);
        }
        yield return null;
    }

    /// <summary>
    /// True while any jewel is ready, a tutorial popup shows, an event is queued, breaks are
    /// pending, or input is disabled.
    /// </summary>
    public bool isBusy
    {
        get
        {
            return (Jewel.readyCount != 0)
                || isTutorialOngoing
                || HasEvent()
                || HasJewelsToBreak()
                || !inputEnabled;
        }
    }

    /// <summary>
    /// The same test as isBusy without the inputEnabled term, so it can be false even while input
    /// is turned off.
    /// </summary>
    public bool isBusyWithoutInputEnabled
    {
        get
        {
            return (Jewel.readyCount != 0)
                || isTutorialOngoing
                || HasEvent()
                || HasJewelsToBreak();
        }
    }


    /// <summary>
    /// Runs every passive, then those queued in _passiveListToAddImmediately, which are appended to
    /// _passives after their first Process so they already act in the frame they arrive. Returns
    /// true if any HoldStageUpdate, checked before that passive's Process, was true; every passive
    /// still runs after one holds.
    /// </summary>
    protected bool UpdatePassives()
    {
        bool result = false;
        foreach (var each in _passives)
        {
            if (each.HoldStageUpdate())
                result = true;
            each.Process(this);
        }

        if (_passiveListToAddImmediately.Count > 0)
        {
            foreach (var each in _passiveListToAddImmediately)
            {
                if (each.HoldStageUpdate())
                    result = true;
                each.Process(this);
                _passives.AddLast(each);
            }
            _passiveListToAddImmediately.Clear();
        }

        return result;
    }
    #endregion

    #region Stage Object

    /// <summary>
    /// Hides the transport section and stops when no user data is available, when the mounted
    /// transport gives no info, or when it has no buff. Otherwise it activates the skill from the
    /// mounted transport and readies the effect popup with the first buff's id.
    /// </summary>
    private void SetupTransportSkill()
    {
        if (!UserManager.IsAvailableUserData)
        {
            InGameUI.ToggleTransportSection(false);
            return;
        }


            var passiveTool = Singleton<UserManager>.Instance.GetMountTransportData().ToTransportInfo();
        if (passiveTool == null){
            InGameUI.ToggleTransportSection(false);
            return;
        }
        var buffData = passiveTool.buffInfos.FirstOrDefault();
        if (buffData == null){
            InGameUI.ToggleTransportSection(false);
            return;
        }
        skill.ActivateByMountedTransport(this);
        SkillEffectPopup.Ready(InGameUI, buffData.id);
    }

    /// <summary>
    /// [깃발 전용] 맵 툴에 지정된 마운트 내용을 반영합니다.
    /// </summary>
    public void SetupMapToolTransportSkill(bool isActive = true)
    {
        // Without a MapInfoTool instance it returns without touching the transport section.
        if (!MapInfoTool.instance)
            return;

        var data = MapInfoTool.instance.GetTransportData();
        // The section is hidden when isActive is false, when there is no data, or when the linked
        // skill ID or target count is zero. Only otherwise is the section shown, the skill
        // activated and the gauge icon set.
        if (data == null || data.LinkedSkill_ID == 0 || data.LinkedSkill_TargetCount == 0 || !isActive)
        {
            InGameUI.ToggleTransportSection(false);
            return;
        }

        InGameUI.ToggleTransportSection(true);
        skill.ActivateByMapToolTransportData(this);
        InGameUI.SetBlockIconOfSkillGauge(skill.CategoryToFillGauge);
    }

    #region Shake

    /// <summary>
    /// 존재하는 Base Hold 전체를 흔듭니다.
    /// </summary>
    /// <param name="presetName"></param>
    public void Shake(string presetName = null)
    {
        Logger.LogFormat("Shake {0}", presetName);
        // A random angle rotates Vector3.up about z, giving a unit direction in the board plane;
        // an angle of 90 yields (-1, 0, 0).
        float angle = Random.Range(0f, 360f);
        var direction = (Quaternion.Euler(0, 0, angle) * Vector3.up);
        direction.z = 0f;
        _boardShaker.AddShakeDirection(direction.normalized, presetName);
    }

    /// <summary>
    /// Base Hold를 특정 위치의 Base Hold로부터 방사상으로 흔듭니다.
    /// </summary>
    /// <param name="target">방사상 출처가 될 Base Hold</param>
    /// <param name="presetName">Preset Key</param>
    public void Shock(Jewel target, string presetName)
    {
        // The range comes from the target's own shaker for the given preset, then the ranged
        // overload does the work.
        int shakeRange = target.PivotShaker.GetShakeRange(presetName);
        Shock(target, shakeRange, presetName);
    }

    /// <summary>
    /// Base Hold를 특정 위치의 Base Hold로부터 방사상으로 흔듭니다.
    /// </summary>
    /// <param name="target">방사상 출처가 될 Base Hold</param>
    /// <param name="range">방사거리</param>
    public void Shock(Jewel target, int range)
    {
        Shock(target, range, null);
    }

    /// <summary>
    /// Base Hold를 특정 위치의 Base Hold로부터 방사상으로 흔듭니다.
    /// </summary>
    /// <param name="target">방사상 출처가 될 Base Hold</param>
    /// <param name="range">방사거리</param>
    /// <param name="presetName">Preset Key</param>
    public void Shock(Jewel target, int range, string presetName)
    {
        // The step works out to BASE_DIS_Y squared divided by the distance, so the push weakens
        // with distance. Example: with BASE_DIS_Y = 2, a jewel 4 away gets step 1 and one 2 away
        // gets step 2.
        float squaredSqrtY = Mathf.Pow(BASE_DIS_Y, -2);
        Vector3 initialTargetPosition = target.basehold.transform.localPosition;
        // Every collected jewel is pushed along the line from the target's cell to its own cell;
        // each needs a non-null basehold.
        List<Jewel> collectedJewels = target.CollectDistantNeighbors(range);
        foreach (var collectedJewel in collectedJewels)
        {
            Vector3 collectedJewelPosition = collectedJewel.basehold.transform.localPosition;
            // Skipping jewels at the target's position avoids a zero direction and a division by
            // zero in the step.
            if (collectedJewelPosition == initialTargetPosition)
                continue;
            Vector3 direction = collectedJewelPosition - initialTargetPosition;
            float step = Mathf.Sqrt(Mathf.Pow(direction.magnitude, -2) / squaredSqrtY) * BASE_DIS_Y;
            collectedJewel.PivotShaker.AddShakeDirection(direction.normalized, presetName, step);
        }
    }

    #endregion

    #region Get Random

    /// <summary>
    /// Returns a category drawn from 0 to Data.maxCategory - 1. When BlockBenefitData.Weight is
    /// positive, usedTurn is nonzero and TurnCount is at least usedTurn, it draws one value and
    /// then keeps drawing until a second value differs, and returns the second.
    /// </summary>
    public Category GetRandomJewel()
    {
        Category category = Category.White;
        if (BlockBenefitData.Weight > 0 && usedTurn != 0)
        {
            if (BlockBenefitData.TurnCount >= usedTurn)
            {
                int selected = UnityEngine.Random.Range(0, Data.maxCategory);
                int newer = selected;
                while (newer == selected) { newer = UnityEngine.Random.Range(0, Data.maxCategory); }
                category = (Category)newer;
            }
            else
            {
                category = (Category)(UnityEngine.Random.Range(0, Data.maxCategory));
            }
        }
        else
        {
            category = (Category)(UnityEngine.Random.Range(0, Data.maxCategory));
        }

        return category;
    }
    #endregion
    #endregion

    #region Achievements

    /// <summary>
    /// Resets the overall and per-stage achievement counters; remainsTurnOnCleared stays -1 until
    /// OnMissionClear records the turn. It then loads stored achievements and subscribes handlers,
    /// each of which returns early while isSimulation is set, so simulated play leaves the counters
    /// unchanged.
    /// </summary>
    public void ReadyToAchievementRecord()
    {
        makedRainbowBallCount = 0;
        hyperCombinationCount = 0;
        doubleRainbowBallCount = 0;
        usedBoosterCount = 0;
        usedStageItemCount = 0;
        removedBlockCount = 0;
        remainsTurnOnCleared = -1;
        maxComboCount = 0;

        makedRainbowBallCountOnThisStage = 0;
        hyperCombinationCountOnThisStage = 0;
        doubleRainbowBallCountOnThisStage = 0;
        usedBoosterCountOnThisStage = 0;
        usedStageItemCountOnThisStage = 0;
        removedBlockCountOnThisStage = 0;

        removedStoneCountOnThisStage = 0;
        removedTornadoCountOnThisStage = 0;
        removedIceCountOnThisStage = 0;
        removedChainCountOnThisStage = 0;
        removedLavaCountOnThisStage = 0;

        _hyperBreakCount.Clear();

        // The six Load calls are passed as a callback to LoadAchievements instead of running
        // directly.
        Singleton<HSPController>.Instance.LoadAchievements(() =>
        {
            LoadMakedRainbowBall();
            LoadHyperCombination();
            LoadDoubleRainbowBall();
            LoadUsedBooster();
            LoadUsedStageItem();
            LoadRemovedBlock();
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnMergedToHyper, (noty, args) =>
        {
            if (isSimulation)
                return;

            CountRainbowBallAchivement(noty, args);
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnHyperBang, (noty, args) =>
        {
            if (isSimulation)
                return;
            CountCombinationAchivement(noty, args);
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnUseItem, (noty, args) =>
        {
            if (isSimulation)
                return;
            CountStageItemAchivement(noty, args);
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnBlockBreaked, (noty, args) =>
        {
            if (isSimulation)
                return;
            CountBlockRemoveAchivement(noty, args);
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnMissionClear, () =>
        {
            if (isSimulation)
                return;
            // Stores the stage's turn value at the moment the mission clear notification arrives.
            remainsTurnOnCleared = this.turn;
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnComboCount, (noti, args) =>
        {
            if (isSimulation)
                return;
            // Only the highest combo seen is kept, and notifications without arguments are
            // ignored. Combos 3, 7 and 5 leave maxComboCount at 7.
            if (args.Length > 0)
                maxComboCount = Mathf.Max(maxComboCount, Convert.ToInt32(args[0]));
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnStoneClear, () =>
        {
            if (isSimulation)
                return;
            removedStoneCountOnThisStage++;
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnTornadoClear, () =>
        {
            if (isSimulation)
                return;
            removedTornadoCountOnThisStage++;
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnIceClear, () =>
        {
            if (isSimulation)
                return;
            removedIceCountOnThisStage++;
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnChainClear, () =>
        {
            if (isSimulation)
                return;
            removedChainCountOnThisStage++;
        });

        NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnLavaClear, () =>
        {
            if (isSimulation)
                return;
            removedLavaCountOnThisStage++;
        });
    }
    #endregion
}
