/*
 * Holds a list of block category ids for one column, keyed by coordX. It is marked Serializable
 * and keeps public fields, so Unity's JsonUtility can write it to JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using DorroRa.InGame;

namespace DorroRa.InGame
{
    [System.Serializable]
    public class ReserveBlockColorData
    {
        public int coordX;
        public List<int> blocks;

        public ReserveBlockColorData(int coord)
        {
            coordX = coord;
            blocks = new List<int>();
        }

        public string ToJson() { return JsonUtility.ToJson(this); }
        public int Count { get { return this.blocks.Count; } }
        public void Clear() { this.blocks.Clear(); }
        public void Add(int category) { this.blocks.Add(category); }

    }
}
