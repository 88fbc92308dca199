/*
 * State for the stage refresh event: the stage, success and failure callbacks, a working list of
 * board cells, counts per category, and separate rainbow and hyper jewel lists.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
public partial class Stage : MonoBehaviour
{
    private partial class RefreshBlock : IEvent
    {
        private Stage _stage = null;
        private Action _succeeded;
        private Action _failed;

        private List<BaseHold> _list = new List<BaseHold>();

        // 마지막에 모자라는 컬러와 개수
        private Dictionary<Category, int> _changeableDict = new Dictionary<Category, int>();

        private List<Jewel> _rainbow = new List<Jewel>();
        private List<Jewel> _hyper = new List<Jewel>();

        /// <summary>
        /// With this constructor both callbacks stay null.
        /// </summary>
        public RefreshBlock()
        {
            _list.Clear();
        }

        public RefreshBlock(Action succeeded, Action failed)
        {
            _succeeded = succeeded;
            _failed = failed;
        }
    }
}
