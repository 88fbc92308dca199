/*
 * Plays a list of simulation nodes one after another as a single composite node. OnImportData
 * builds the nodes by type from SimulationData JSON, and OnReset queues them and numbers them.
 * OnEnter starts OnExcute, which dequeues one node and passes itself as that node's completion
 * callback, so each finished node starts the next; an empty queue exits the player. The index of
 * the running node is published on a reactive property that is created on first request. Stop
 * resets every node, clears the queue and the caller's callback, and then exits.
 */
using DorroRa.Util;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
/// <summary>
/// 시뮬레이션
/// </summary>
namespace DorroRa.InGame {
    /// <summary>
    /// 스테이지 시뮬레이션
    /// </summary>
    public class SimulationPlayer : SimulationNode {

        /// <summary>
        /// 시뮬레이션 노드 설정 정보
        /// </summary>
        protected List<SimulationNode> list = new List<SimulationNode>();

        /// <summary>
        /// 시뮬레이션 노드 실행 정보
        /// </summary>
        SimulationData data;
        /// <summary>
        /// The node most recently dequeued. It stays set after the run ends.
        /// </summary>
        SimulationNode currentPlayNode = null;
        /// <summary>
        /// Created by GetCurrentPlayNodeIndexRX. Until then it is null, and the index updates in
        /// Init and OnExcute are skipped.
        /// </summary>
        SecReactiveProperty<int> currentPlayNodeIndex = null;

        private Queue<SimulationNode> queue = new Queue<SimulationNode>();

        public SimulationPlayer(Stage s) : base(s) { }

        /// <summary>
        /// Refreshes the value before returning it, giving 0 when no node has been dequeued yet.
        /// </summary>
        public SecReactiveProperty<int> GetCurrentPlayNodeIndexRX() {
            if(currentPlayNodeIndex == null) {
                currentPlayNodeIndex = new SecReactiveProperty<int>();
            }
            if (currentPlayNode != null) {
                currentPlayNodeIndex.Value = currentPlayNode.index;
            } else {
                currentPlayNodeIndex.Value = 0;
            }
            return currentPlayNodeIndex;
        }

        /// <summary>
        /// Unknown types return null, and OnImportData leaves them out of the list. Subclasses can
        /// override this to support more types.
        /// </summary>
        virtual protected SimulationNode OnCreateNode(SimulationNodeType actionType) {
            switch (actionType) {
                case SimulationNodeType.Wait:
                    return new SimulationNode_Wait(this.stage);
                case SimulationNodeType.Swap:
                    return new SimulationNode_Swap(this.stage);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 재생 중지
        /// </summary>
        public void Stop() {
            // Init clears action_Finished before OnExit runs, so a stopped run does not call the
            // caller's callback.
            if (IsPlaying) {
                foreach (var node in list) {
                    node.OnReset();
                }

                Init();

                OnExit();
            }
        }

        void Init() {
            if (this.currentPlayNodeIndex != null)
                this.currentPlayNodeIndex.Value = 0;

            queue.Clear();
            this.action_Finished = null;
        }

        void Enqueue(SimulationNode node) {
            queue.Enqueue(node);
        }

        #region Callback
        /// <summary>
        /// Replaces the node list but does not queue it. OnReset must run before OnEnter, or the
        /// empty queue makes the player exit at once.
        /// </summary>
        public override void OnImportData(string jsonData) {
            data = JsonUtility.FromJson<SimulationData>(jsonData);
            list.Clear();
            data.nodes.ForEach(d => {
                var node = OnCreateNode(d.type);
                if (node != null) {
                    node.OnImportData(d.jsonData);
                    list.Add(node);
                }
            });
        }

        public override void OnReset() {
            // base.OnReset disposes the timer and clears the callback. Init then empties the queue
            // before it is refilled below.
            base.OnReset();
			Init();

			int idx = 0;
            foreach (var node in this.list) {
                Enqueue(node);
                node.OnReset();
                // Indices follow list order, so the first imported node is 0.
                node.index = idx++;
            }
        }

        public override void OnEnter(System.Action onFinished) {
            base.OnEnter(onFinished);

            this.OnExcute();
        }

        public override void OnExcute() {
            if (this.queue.IsNullOrEmpty()) {
                this.OnExit();
            }
            else {
                // Each node's OnEnter receives this method as its callback. A node that finishes
                // synchronously, such as a Wait without data, re-enters here within the same call
                // stack.
                currentPlayNode = this.queue.Dequeue();
                if (currentPlayNode != null) {
                    if (this.currentPlayNodeIndex != null)
                        this.currentPlayNodeIndex.Value = currentPlayNode.index;
                    currentPlayNode.OnEnter(this.OnExcute);
                }
                else {
                    // A null entry is skipped by moving straight on to the next one.
                    this.OnExcute();
                }
            }
        }

        public override void OnExit() {
            base.OnExit();
        }
        #endregion
    }
}
