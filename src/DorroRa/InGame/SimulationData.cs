/*
 * Keeps an ordered list of simulation nodes, each a type plus a JSON string, and turns the whole
 * list into JSON with Unity's JsonUtility. JsonUtility reads the public nodes field of this
 * Serializable class. Callers edit the list by index or by value. RemoveAt and SetData ignore an
 * index at or past Count.
 */
using DorroRa.InGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.InGame
{
    [Serializable]
    public class SimulationData
    {
        public List<SimulationNodeData> nodes;
        public SimulationData()
        {
            nodes = new List<SimulationNodeData>();
        }

        public int Count => nodes.Count;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public void Clear() => nodes.Clear();
        /// <summary>
        /// Inserts the node at index again right after it, so [A,B] with index 0 becomes [A,A,B];
        /// an index outside the list throws from the indexer.
        /// </summary>
        public void AddAfter(int index) => nodes.Insert(index + 1, nodes[index]);
        public void Add(SimulationNodeData data) => nodes.Add(data);
        public void Add(SimulationNodeType type, string data) => nodes.Add(new SimulationNodeData { type = type, jsonData = data });
        public void Remove(SimulationNodeData data)
        {
            // List.Remove takes out only the first matching node.
            if (nodes.Contains(data))
            {
                nodes.Remove(data);
            }
        }

        public void RemoveAt(int index)
        {
            if(nodes.Count > index)
            {
                nodes.RemoveAt(index);
            }
        }

        public void SetData(int index, SimulationNodeData data)
        {
            if(nodes.Count > index)
            {
                nodes[index] = data;
            }
        }

        public void Foreach(Action<SimulationNodeData> onAction)
        {
            // A null onAction makes each step do nothing instead of throwing.
            nodes.ForEach(data => { onAction?.Invoke(data); });
        }
    }
}
