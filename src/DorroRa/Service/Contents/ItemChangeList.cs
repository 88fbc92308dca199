/*
 * Collects ItemChange entries in a serializable list. Both AddItem overloads funnel into the
 * single-item one, which creates the list on first use because a default struct holds a null List.
 */
using DorroRa.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct ItemChangeList
    {
        [SerializeField]
        public List<ItemChange> List;

        public void AddItem(DorroRa.Data.Item item, STAR_LogType logType, Int32 stageNo)
        {
            if (this.List == null)
            {
                this.List = new List<ItemChange>();
            }

            this.List.Add(new ItemChange()
            {
                Item = item,
                LogType = logType,
                StageNo = stageNo
            });
        }

        /// <summary>
        /// Every entry of items gets the same logType and stageNo, in enumeration order.
        /// </summary>
        public void AddItem(IEnumerable<Data.Item> items, STAR_LogType logType, Int32 stageNo)
        {
            foreach (var item in items)
            {
                this.AddItem(item, logType, stageNo);
            }
        }
    }
}
