/*
 * Defines one step of a scripted stage simulation, along with two concrete steps. Each node is
 * configured from JSON by OnImportData, cleared by OnReset and started by OnEnter with a
 * completion callback. It finishes in OnExit, which calls that callback. Delays use a UniRx
 * observable built from a coroutine and stored in timerDiposable, so a reset can dispose a pending
 * wait. The swap step finds two holds on the stage, applies reserved block colors, swaps the
 * holds, and ends a stop delay after the stage posts its turn-end notification. The wait step ends
 * after its duration.
 */
using Momo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// 시뮬레이션 노드
/// </summary>
namespace DorroRa.InGame {
    public abstract class SimulationNode {
        virtual public void OnImportData(String jsonData) { }

        public int index { get; set; }
        /// <summary>
        /// The callback given to OnEnter. OnExit calls it, which lets a player chain the next node
        /// onto it.
        /// </summary>
        protected Action action_Finished = null;
        protected Stage stage;

        public bool IsPlaying = false;
        /// <summary>
        /// Subscription for the pending timer. Disposing it cancels the wait before onNext runs.
        /// </summary>
        protected IDisposable timerDiposable = null;

        public SimulationNode(Stage s) {
            this.stage = s;
        }

        /// <summary>
        /// Drops the callback and any pending timer, so a node reset in the middle of a run does
        /// not report completion later.
        /// </summary>
        public virtual void OnReset() {
            action_Finished = null;
            IsPlaying = false;
            DispsableTimer();
        }

        public virtual void OnEnter(Action onFinished) {
            action_Finished = onFinished;
            IsPlaying = true;
        }

        public virtual void OnExcute() {
        }

        public virtual void OnExit() {
            IsPlaying = false;
            if (action_Finished != null)
                action_Finished();
        }

        /// <summary>
        /// Runs onNext once after time seconds. The subscription disposes itself first, so
        /// timerDiposable is null again when onNext runs, even if onNext starts another timer.
        /// </summary>
        protected void playTimer(float time, Action onNext) {
            timerDiposable = Observable
					.FromCoroutine(() => WaitForSeconds(time))
					.Subscribe((res)=> {
						DispsableTimer();
						if (onNext != null)
							onNext();
					});
        }

        /// <summary>
        /// Can be called when no timer is pending; in that case it only leaves the field null.
        /// </summary>
        protected void DispsableTimer() {
            if (timerDiposable != null)
                timerDiposable.Dispose();
            timerDiposable = null;
        }

        protected System.Collections.IEnumerator WaitForSeconds(float waitForSeconds) {
            yield return new WaitForSeconds(waitForSeconds);
        }
    }

    public class SimulationNode_Swap : SimulationNode {

        #region Data
        public class Data {
            public float stopDelay;

            public int FX;
            public int FY;
            public int SX;
            public int SY;

            /// <summary>
            /// Per-column block colors that OnEnter hands to the stage before the swap.
            /// </summary>
            public List<ReserveBlockColorData> reserveBlockColorDatas;
            public Data() {
                reserveBlockColorDatas = new List<ReserveBlockColorData>();
            }

            public string ToJson() {
                return JsonUtility.ToJson(this);
            }

            /// <summary>
            /// Builds a new ReserveBlockColorData for each entry and copies its block list, so this
            /// node's lists are not the caller's list objects.
            /// </summary>
            public void SetReserveBlockData(List<ReserveBlockColorData> reservedList) {

                reserveBlockColorDatas.Clear();

                reservedList.ForEach(data => {
                    var reserved = new ReserveBlockColorData(data.coordX);
                    data.blocks.ForEach(category => {
                        reserved.blocks.Add(category);
                    });

                    reserveBlockColorDatas.Add(reserved);
                });
            }
        }
        #endregion

        private Data data;
        BaseHold first;
        BaseHold second;

        public SimulationNode_Swap(Stage s) : base(s) { }

        public override void OnImportData(string jsonData) {
            base.OnImportData(jsonData);

            // JsonUtility fills public fields by name: FX, FY, SX, SY, stopDelay and
            // reserveBlockColorDatas.
            data = JsonUtility.FromJson<Data>(jsonData);

            if (data != null) {
                // Both holds are looked up once, at import. If either one is not found, OnEnter
                // skips the swap.
                first = stage.GetBaseHold(data.FX, data.FY, false);
                second = stage.GetBaseHold(data.SX, data.SY, false);
            }
            else {
                first = null;
                second = null;
            }
        }

        public override void OnReset() {
            base.OnReset();

            // Resets the turn-end notification that OnEnter registers a receiver for.
            NotiCenter.Instance.Reset(NotiCenter.eNotification.OnTurnEnd_Simulation);
        }

        public override void OnEnter(Action onFinished) {
            base.OnEnter(onFinished);

            if (first != null && second != null) {
                // Completion is driven by the stage: OnExit runs when the turn-end notification is
                // posted.
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnTurnEnd_Simulation, OnExit);
                stage.ReserveBlockColor(data.reserveBlockColorDatas, true);
                stage.SwapBlock(first, second, false);
            }
            else {
                // When a hold is missing the step ends straight away, though it still goes through
                // the stop-delay timer in OnExit.
                OnExit();
            }
        }

        public override void OnExcute() {
            base.OnExcute();
        }

        public override void OnExit() {
            // Delays the base OnExit, which clears IsPlaying and calls the callback, by stopDelay
            // seconds.
            playTimer(data.stopDelay, () => base.OnExit());
        }
    }

    public class SimulationNode_Wait : SimulationNode {
        #region Data
        public class Data {
            /// <summary>
            /// Seconds to wait before the node exits.
            /// </summary>
            public float Duration;

            public string ToJson() {
                return JsonUtility.ToJson(this);
            }
        }
        #endregion

        Data data;

        public SimulationNode_Wait(Stage s) : base(s) { }

        public override void OnImportData(string jsonData) {
            base.OnImportData(jsonData);

            data = JsonUtility.FromJson<Data>(jsonData);
        }

        public override void OnReset() {
            base.OnReset();
        }

        public override void OnEnter(Action onFinished) {
            base.OnEnter(onFinished);

            // Without parsed data the node exits immediately, which calls the completion callback
            // synchronously.
            if (data != null) {
                playTimer(data.Duration, OnExit);
            }
            else {
                OnExit();
            }
        }
    }
}
