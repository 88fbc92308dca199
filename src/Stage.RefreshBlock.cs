/*
 * Reworks jewel colours so that at least one three-match becomes possible. Process first runs
 * Analysis, which fills the shared fields with refreshable holds, colour counts and hypers; every
 * later step reads these fields. It then asks the judge for candidate hold sequences and tries
 * them in random order. For each one, GetAdjustableCategory picks a colour that could complete it,
 * MakeValidSequence swaps one member for a neighbouring refreshable hold, and SwapBlock recolours
 * the sequence's refreshable holds to that colour. RandomCategory then shuffles colours among the
 * other refreshable holds. On success a RefreshEffect is queued, and its finish runs the success
 * callback and adds a Match event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Momo;

public partial class Stage : MonoBehaviour
{
    partial class RefreshBlock : IEvent
    {
        /// <summary>
        /// Looks only at holds with a matchable jewel and no fixture. Refreshable ones go into
        /// _list, and their colours other than None are counted in _changeableDict. Hypers are
        /// sorted into _rainbow (HyperCategory.I) or _hyper (any other non-Normal) whether or not
        /// they are refreshable. Example: three refreshable Red jewels and one refreshable Blue
        /// give Red 3 and Blue 1.
        /// </summary>
        private void Analysis(Stage s)
        {
            BaseHold[][] baseholds = s.baseholds;
            for(int i= 0; i<baseholds.Length; i++)
            {
                for(int j = 0; j<baseholds[i].Length; j++)
                {
                    var b = baseholds[i][j];
                    var jewel = b.jewel;
                    if (jewel && jewel.IsMatchable && b.fixtureCategory == FixtureCategory.None)
                    {
                        if (jewel.isRefreshable)
                        {
                            jewel.InitRefreshBlock();
                            _list.Add(b);
                            if (jewel.category != Category.None)
                            {
                                int v = 0;
                                if (_changeableDict.TryGetValue(jewel.category, out v))
                                    _changeableDict[jewel.category] = v + 1;
                                else
                                    _changeableDict[jewel.category] = 1;
                            }
                        }

                        if (jewel.hyperCategory == HyperCategory.I)
                            _rainbow.Add(jewel);
                        else if (jewel.hyperCategory != HyperCategory.Normal)
                            _hyper.Add(jewel);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a colour that could make the sequence a three-match, or None. The first pass
        /// rejects the sequence if any hold is empty, or if its immovable non-refreshable holds
        /// have no colour or differ from one another. Their shared colour becomes
        /// movableBackGround, and their count is m. The second pass counts movable non-refreshable
        /// holds per colour, keeping the most common as c with count n, and counts colourless ones
        /// as o. Refreshable holds in the sequence are skipped in both passes.
        /// </summary>
        private Category GetAdjustableCategory(BaseHoldSequence sequence)
        {
            Dictionary<Category, int> catDict = new Dictionary<Category, int>();

            Category movableBackGround = Category.None; //이동가능한 배경의 색
            // Stays Yellow when no movable jewel is counted and n is 0; the final check then needs
            // m plus the supply to reach 3, whichever branch it takes.
            Category c = Category.Yellow;   //이동가능한 보석들중 개수가 가장 많은 색
            int n = 0;  //그 개수
            int m = 0;  //이동 불가능한 배경의 개수
            int o = 0;  //보석이 없는 배경의 개수
            int changableJewelCategory = 0; //바꿔치기 할수 있는 보석의 개수

            foreach (var bs in sequence)
            {
                //Refresh 하는 배경중 보석이 없으면 어둠.
                if (!bs.HasJewel())
                {
                    // A single hold without a jewel rejects the whole sequence at once.
                    return Category.None;
                }

                if (!_list.Contains(bs))
                {
                    var category = bs.jewel.category;
                    if (!bs.isMovable) //이동불가능
                    {
                        if (category == Category.None || movableBackGround != Category.None && movableBackGround != category)
                        {
                            return Category.None;
                        }

                        movableBackGround = bs.jewel.category;
                        m++;
                    }
                }
            }

            foreach (var bs in sequence)
            {
                if (!_list.Contains(bs))
                {
                    var category = bs.jewel.category;
                    if (bs.isMovable)  //이동가능
                    {
                        //이동가능한 보석 색별 개수
                        if (category != Category.None)
                        {
                            if (catDict.ContainsKey(category))
                            {
                                catDict[category]++;
                            }
                            else
                            {
                                catDict[category] = 1;
                            }

                            // Ties favour movableBackGround. Example: movable Red, Blue, Blue
                            // gives c Blue and n 2. With movable Red then Blue and an immovable
                            // Blue, the tie at 1 moves c to Blue.
                            if (catDict[category] > n)
                            {
                                c = category;
                                n = catDict[category];
                            }
                            else if (catDict[category] == n && movableBackGround != Category.None && movableBackGround == category)
                            {
                                c = category;
                            }
                        }
                        else
                        {
                            o++;
                        }
                    }
                }
            }

            //다른 보석으로 바꿀수 있을 경우, 그 보석을 선택한다. 
            bool exceptInside = movableBackGround != Category.None && movableBackGround != c;

            // Rejects mixes that a refresh cannot fix: more than two movable colours, more than
            // two immovable holds, or more than one colourless movable. It also rejects two
            // colours together with a mismatch or a colourless hold, and a mismatched c when a
            // colourless hold or a second movable of c is present. Example: immovable Red with
            // movable Blue, Blue gives exceptInside true and n 2, so it is rejected.
            if (catDict.Count > 2 ||
               m > 2 ||
               o > 1 ||
               catDict.Count > 1 && (exceptInside || o > 0) ||
               catDict.Count > 0 && exceptInside && (o > 0 || n > 1))
            {
                catDict.Clear();
                return Category.None;
            }

            // With no immovable holds, the target comes from the movable ones: c, when it appears
            // twice or once next to one colourless hold. With two single colours, the target is a
            // colour whose refreshable supply plus its count in the sequence reaches 3; the last
            // such key in enumeration wins. Otherwise the target stays None and a random colour is
            // chosen below.
            if (m == 0)
            {
                if (n > 1 || (catDict.Count == 1 && o ==1))
                {
                    movableBackGround = c;
                }
                else if (catDict.Count == 2)
                {
                    // 리프레시 한게 이동이 가능한 보석과 교체 가능한지 검사
                    foreach (var cat in catDict.Keys)
                    {
                        if (_changeableDict.TryGetValue(cat, out changableJewelCategory) && changableJewelCategory + catDict[cat] >= 3)
                        {
                            movableBackGround = cat;
                            c = cat;
                            n = catDict[cat];
                        }
                    }

                    if (movableBackGround == Category.None) // 우리가 원하는 결과가 아님.
                    {
                        catDict.Clear();
                        return Category.None;
                    }
                }
            }

            catDict.Clear();
            // The target colour must have an entry in _changeableDict. Example: target Red equal
            // to c, with m 1 and n 1, needs at least one refreshable Red, since 1 + 1 + 1 = 3.
            // When the target differs from c, n is not added.
            if (movableBackGround != Category.None)
            {
                if (_changeableDict.TryGetValue(movableBackGround, out changableJewelCategory))
                {
                    if (movableBackGround == c)
                    {
                        if (m + n + changableJewelCategory < 3)
                        {
                            return Category.None;
                        }
                    }
                    else if (m + changableJewelCategory < 3)
                    {
                        return Category.None;
                    }
                }
                else
                {
                    return Category.None;
                }
            }
            else
            {
                // No target yet: a colour is picked at random among those with at least three
                // refreshable jewels, or None is returned when there are none.
                List<Category> validcatList = new List<Category>();

                //진행 가능한 카테고리 넣기
                for (int i = 0; i < 7;i++ )
                {
                    if (_changeableDict.TryGetValue((Category)i, out changableJewelCategory))
                    {
                        if (changableJewelCategory >= 3)
                        {
                            validcatList.Add((Category)i);
                        }
                    }
                }

                if (validcatList.Count > 0)
                {
                    movableBackGround = validcatList[UnityEngine.Random.Range(0, validcatList.Count)];
                }
                else
                {
                    return Category.None;
                }
            }
            return movableBackGround;
        }

        /// <summary>
        /// Reports whether j would lie in a line of at least three on one of three axes. The line
        /// counts j itself plus each run of jewels that have category or whose hold is in bs. Each
        /// axis walks two ways: dir cast to LPDirection, then its paired South, SouthWest or
        /// SouthEast.
        /// </summary>
        private bool HasMatchedBaseHold(Jewel j, BaseHoldSequence bs, Category category)
        {
            if (j == null || category == Category.None)
                return false;

            var list = new List<Jewel>();
            for(int dir = 0; dir <= 2; dir++)
            {
                list.Clear();
                Jewel jewel = j.GetDirection((LPDirection)dir);
                while(jewel && (jewel.category == category || bs.Contains(jewel.basehold)))
                {
                    list.Add(jewel);
                    jewel = jewel.GetDirection((LPDirection)dir);
                }

                var dir2 = LPDirection.None;
                switch(dir)
                {
                    case 0:
                        dir2 = LPDirection.South;
                        break;
                    case 1:
                        dir2 = LPDirection.SouthWest;
                        break;
                    case 2:
                        dir2 = LPDirection.SouthEast;
                        break;
                }

                jewel = j.GetDirection(dir2);
                while(jewel && (jewel.category == category || bs.Contains(jewel.basehold)))
                {
                    list.Add(jewel);
                    jewel = jewel.GetDirection(dir2);
                }

                list.Add(j);
                // j counts toward every axis, so two matching jewels along one axis are enough.
                // Example: one on each side gives 3, so the result is true.
                if(list.Count >= 3)
                    return true;
            }

            list.Clear();
            return false;
        }

        /// <summary>
        /// Unlike the jewel overload, this walks each of six directions from b separately and does
        /// not count b. It returns true when one run reaches 3 holds, each either having category
        /// and not being in list, or being in bs. Example: three non-refreshable Red holds in a row
        /// going one way from b give true for Red.
        /// </summary>
        private bool HasMatchedBaseHold(BaseHold b, BaseHoldSequence bs, List<BaseHold> list, Category category)
        {
            if (b == null || category == Category.None)
                return false;

            var subList = new List<BaseHold>();
            for(int dir = 0; dir < 6; dir++)            {
                var current = b.GetDirection((LPDirection)dir);
                if(null == current)
                    continue;

                subList.Clear();
                while(current && ((current.category == category && 
                    !list.Contains(current)) || bs.Contains(current)))
                {
                    subList.Add(current);
                    current = current.GetDirection((LPDirection)dir);
                }

                if(subList.Count >= 3)
                    return true;
            }

            subList.Clear();
            return false;
        }

        /// <summary>
        /// dummy is a copy of the sequence used for the match checks, with the hold under test
        /// removed. Only the first movable non-refreshable member of another colour is tried: it is
        /// replaced by a fitting refreshable neighbour, or the method returns false. If there is no
        /// such member, each refreshable member is tried in turn and put back into dummy when no
        /// neighbour fits.
        /// </summary>
        private bool MakeValidSequence(BaseHoldSequence sequence, Category category)
        {
            var dummy = new BaseHoldSequence();
            foreach (var s in sequence)
            {
                dummy.AddLast(s);
            }

            foreach (var s in sequence)
            {
                //이동가능여부 체크
                if (!_list.Contains(s) && s.isMovable && s.category != category)
                {
                    dummy.Remove(s);

                    //변경하고자 하는 보석의 위치를 이동가능한 이웃과 바꾼다
                    BaseHold[] baseholds = s.CollectNeighbors();
                    // A neighbour is accepted only if it is refreshable and outside the sequence,
                    // and its jewel would not already line up three of category with dummy. The
                    // vacated hold s must not do so either, and no wall may lie between the two
                    // holds.
                    foreach (var bs in baseholds)
                    {
                        //condition for swapping
                        if(bs && _list.Contains(bs) && !sequence.Contains(bs)
                           && !HasMatchedBaseHold(bs.jewel, dummy, category) 
                           && !HasMatchedBaseHold(s, dummy, _list, category)
                           && !s.hasWall(bs))
                        {
                            sequence.Remove(s);
                            sequence.AddLast(bs);
                            dummy.Clear();
                            return true;
                        }
                    }

                    dummy.Clear();
                    return false;
                }
            }

            foreach (var s in sequence)
            {
                if (_list.Contains(s))
                {
                    dummy.Remove(s);

                    //변경하고자 하는 보석의 위치를 이동가능한 중에서 이웃과 바꾼다
                    BaseHold[] baseholds = s.CollectNeighbors();
                    foreach (var bs in baseholds)
                    {
                        if (bs && _list.Contains(bs) && !sequence.Contains(bs)
                           && !HasMatchedBaseHold(bs.jewel, dummy, category)
                           && !HasMatchedBaseHold(s, dummy, _list, category)
                           && !s.hasWall(bs))
                        {
                            sequence.Remove(s);
                            sequence.AddLast(bs);
                            dummy.Clear();
                            return true;
                        }
                    }

                    dummy.AddLast(s);
                }
            }

            dummy.Clear();
            return false;
        }

        /// <summary>
        /// Each refreshable member whose colour is not category exchanges colour and equipment with
        /// refreshable holds outside the sequence that have category. Values are exchanged rather
        /// than assigned, so each colour's count stays the same. Example: a Blue member and an
        /// outside Red hold, with category Red, end up Red and Blue.
        /// </summary>
        private void SwapBlock(BaseHoldSequence sequence, Category category)
        {
            Category c = Category.None;

            Equipment equipment = Equipment.None;

            foreach (var s in sequence)
            {
                if (_list.Contains(s) && s.jewel.category != category)
                {
                    foreach (var bh in _list)
                    {
                        if (false == sequence.Contains(bh) && bh.jewel.category == category)
                        {
                            c = s.jewel.category;
                            s.jewel.SetCategoryValue(bh.jewel.category);
                            bh.jewel.SetCategoryValue(c);

                            equipment = s.jewel.equipment;
                            s.jewel.equipment = bh.jewel.equipment;
                            bh.jewel.equipment = equipment;
                        }
                    }
                }
            }
        }

        //교체 가능한 보석 교체
        private void RandomCategory(Stage s, BaseHoldSequence sequence)
        {
            // Each refreshable hold swaps colour and equipment with the first other refreshable
            // hold for which s.HasMatch is false both ways, then moves on to the next hold. Holds
            // in sequence are left out on both sides, so the prepared sequence keeps its colours.
            // With a null sequence, every refreshable hold takes part.
            Category c = Category.None;

            Equipment equipment = Equipment.None;

            if (sequence != null)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    if (sequence.Contains(_list[i]))
                        continue;

                    Jewel a = _list[i].jewel;
                    for (int j = 0; j < _list.Count; j++)
                    {
                        if (i == j || sequence.Contains(_list[j]))
                            continue;

                        Jewel b = _list[j].jewel;
                        if (!s.HasMatch(a, b.category) && !s.HasMatch(b, a.category))
                        {
                            c = b.category;
                            b.SetCategoryValue(a.category);
                            a.SetCategoryValue(c);

                            equipment = b.equipment;
                            b.equipment = a.equipment;
                            a.equipment = equipment;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    Jewel a = _list[i].jewel;
                    for (int j = 0; j < _list.Count; j++)
                    {
                        if (i == j)
                            continue;

                        Jewel b = _list[j].jewel;
                        if (!s.HasMatch(a, b.category) && !s.HasMatch(b, a.category))
                        {
                            c = b.category;
                            b.SetCategoryValue(a.category);
                            a.SetCategoryValue(c);

                            equipment = b.equipment;
                            b.equipment = a.equipment;
                            a.equipment = equipment;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads _hyper and _rainbow from Analysis. With two or more hypers, it finds a READY
        /// refreshable neighbour of one hyper and calls Exchange with another hyper whose colour
        /// s.HasMatch reports no match for at that jewel. It returns true on the first exchange.
        /// With a rainbow, only _rainbow[0] is used: the result is true when it already has a READY
        /// refreshable neighbour. Otherwise it is exchanged with the first READY refreshable
        /// neighbour of any refreshable hold.
        /// </summary>
        private bool MakeHyperCombination(Stage s)
        {
            //하이퍼 2개 있을 경우
            if (_hyper.Count > 1)
            {
                for (int i = 0; i < _hyper.Count; i++)
                {
                    //이웃을 검사한다
                    BaseHold[] baseholds = _hyper[i].basehold.CollectNeighbors();
                    foreach (var bs in baseholds)
                    {
                        if (bs && _list.Contains(bs) && bs.baseState == BaseHoldState.READY) // 이웃에 리프레쉬 가능한 녀석이 있으면?
                        {
                            for (int j = 0; j < _hyper.Count; j++)
                            {
                                if (i == j)
                                    continue;

                                if (!s.HasMatch(bs.jewel, _hyper[j].category))
                                {
                                    bs.jewel.Exchange(_hyper[j]);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            //레인보우 있을 경우
            if(_rainbow.Count > 0)
            {
                BaseHold[] baseholds = _rainbow[0].basehold.CollectNeighbors();
                foreach (var bs in baseholds)
                {
                    if (bs && _list.Contains(bs) && bs.baseState == BaseHoldState.READY)
                    {
                        return true;
                    }
                }

                //이웃에 아이템이 있으면 스왑
                foreach (var bh in _list)
                {
                    BaseHold[] bhs = bh.CollectNeighbors();
                    foreach (var bs in bhs)
                    {
                        if (bs && _list.Contains(bs) && bs.baseState == BaseHoldState.READY) // 이웃에 리프레쉬 가능한 녀석이 있으면?
                        {
                            bs.jewel.Exchange(_rainbow[0]);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// _stage must be set before PlayRefreshEffect, which queues on it.
        /// </summary>
        public void Process(Stage s)
        {
            _stage = s;
            Logger.Log("refresh Block!!");

            s.inputEnabled = false;

            Analysis(s);

            bool result = false;
            BaseHoldSequence bs = null;
            Category c = Category.None;
            if (s.judge.QueryForBaseHoldSequence(ignoreJewel: false))
            {
                while(s.judge.setOfBaseHoldSequences.Count > 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so idx is always
                    // valid. Failed sequences are dropped from the judge's set, so the loop ends
                    // when one succeeds or the set is empty.
                    var idx = UnityEngine.Random.Range(0, s.judge.setOfBaseHoldSequences.Count);
                    bs = s.judge.setOfBaseHoldSequences[idx];
                    //진행 가능 보석 선정
                    c = GetAdjustableCategory(bs);
                    if (c == Category.None)
                    {
                        //리프레시를 하더라도 3매치가 나오지 않는 경우임
                        s.judge.setOfBaseHoldSequences.RemoveAt(idx);
                        continue;
                    }

                    result = MakeValidSequence(bs, c);
                    if (result)
                    {
                        //refresh 가능한 블록에 c랑 다른 블록이 있으면 바꿔준다.
                        SwapBlock(bs, c);
                        break;
                    }
                    else
                    {
                        s.judge.setOfBaseHoldSequences.Remove(bs);
                    }
                }

                // Runs whether or not a sequence was prepared. bs is null only when the set was
                // empty from the start, in which case every refreshable hold is shuffled; after a
                // failed loop, bs is the last sequence tried.
                RandomCategory(s, bs);

                if (result)
                {
                    string str = "sequence = ";
                    foreach (var bss in bs)
                    {
                        str += bss.name + " : " + bss.category + ", ";
                    }
                    str += "category = " + c;
                    Logger.Log("refresh Block Success!! : " + str);

                    NotiCenter.Instance.Notify(NotiCenter.eNotification.OnRefreshBlocks);

                    // The success callback and the new Match event run from the effect's finish
                    // callback, not here.
                    PlayRefreshEffect(() =>
                    {
                        if (_succeeded != null)
                            _succeeded();

                        _stage.AddLast(new Match());
                    });
                }
                else
                {
                    Logger.Log("refresh Block Fail!!");
                    if (_failed != null)
                        _failed();
                }
            }
            else
            {
                Logger.Log("refresh Block Fail!!");
                if (_failed != null)
                    _failed();
            }

            // Removal happens on every path, success included.
            s.Remove(this);
        }

        /// <summary>
        /// Queues a RefreshEffect at the front of the stage with an empty per-jewel action. Its
        /// filter returns true for a null jewel, a hold not movable by fixture, a cupcake, or Baram
        /// or Hyper equipment.
        /// </summary>
        private void PlayRefreshEffect(Action onComplete)
        {
            _stage.AddFirst(new RefreshEffect(_stage, Time.deltaTime,
                (jewel) =>
                {
                },
                onComplete,
                (jewel) =>
                {
                    if (jewel == null)
                        return true;

                    if (jewel.basehold.isNotMovableByFixture)
                        return true;

                    if (jewel.IsCupCake ||
                       jewel.equipment == Equipment.Baram ||
                       jewel.equipment == Equipment.Hyper)
                        return true;
                    return false;

                }));
        }

        /// <summary>
        /// Queues an IdleEffect at the front that, for each jewel not yet banged, resets its local
        /// position and tweens its scale to scale over 0.3 seconds. Its filter matches the one in
        /// PlayRefreshEffect but has no fixture check.
        /// </summary>
        private void RefreshBlockWithWave(Vector3 scale, Action onComplete)
        {
            _stage.AddFirst(new IdleEffect(_stage, Time.deltaTime, (jewel) =>
             {
                 if (jewel && !jewel.isAlreadyBang)
                 {
                     jewel.transform.localPosition = Vector3.zero;
                     jewel.TweenScale(scale, 0.3f, 0, null);
                 }
             }, onComplete, (jewel) =>
             {
                 if (jewel == null)
                     return true;

                 if (jewel.IsCupCake ||
                     jewel.equipment == Equipment.Baram ||
                     jewel.equipment == Equipment.Hyper)
                     return true;
                 return false;
             }));
        }
    }
}
