/*
 * Collects, in one Process call, every hold whose fixture category is Honey, then calls
 * DestroyLava and EquipSponge on each of them. The event removes itself from the stage before
 * calling a callback: the failed one when no Honey hold exists, the succeeded one otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    class BlockHoney : IEvent
    {
        Action _succeeded;
        Action _failed;
        private List<BaseHold> _list= new List<BaseHold>();

        public BlockHoney(Action succeeded, Action failed)
        {
            _list.Clear();

            _succeeded = succeeded;
            _failed = failed;
        }

        public void Process(Stage s)
        {
            for (int i = 0; i < s._baseholds.Length; i++)
            {
                for (int j = 0; j < s._baseholds[i].Length; j++)
                {
                    BaseHold b = s._baseholds[i][j];
                    if(b.fixtureCategory==FixtureCategory.Honey)
                    {
                        _list.Add(b);
                    }
                }
            }
            // With no Honey hold, nothing on the board is changed.
            if (_list.Count == 0)
            {
                s.Remove(this);
                if (_failed != null)
                    _failed();
                return;
            }

            foreach (var bh in _list)
            {
                bh.DestroyLava();
                bh.EquipSponge();
            }
            s.Remove(this);
            if (_succeeded != null)
                _succeeded();
        }
    }
}
