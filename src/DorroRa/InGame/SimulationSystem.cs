/*
 * A MonoBehaviour that stores SimulationData, reads it from a dictionary entry holding JSON text,
 * and replays it on a Stage through a SimulationPlayer. Init must run before Stop, because Stop
 * uses both the stage and the player. Play calls Init itself and hands the player a fresh JSON
 * copy of the data. In play mode, Play subscribes to the player's node index and starts OnPlay.
 * OnPlay restarts the player after each completed pass until looping ends, and then calls Stop.
 * Stop removes stage events, halts the player and disposes the node-index subscription.
 */
using System;
using DorroRa;
using DorroRa.InGame;
using UniRx;
using UnityEngine;

namespace DorroRa.InGame
{
    public class SimulationSystem : MonoBehaviour
    {
        SimulationData simulationData = new SimulationData();
        SimulationPlayer player;
        Stage stage;

        IDisposable currentPlayNodeIndexDisposable = null;

        /// <summary>
        /// Reads through the player, so it is only valid after Init has created one.
        /// </summary>
        SecReactiveProperty<int> CurrentPlayNodeIndex { get { return this.player.GetCurrentPlayNodeIndexRX(); } }

        public SimulationData GetData()
        {
            return this.simulationData;
        }

        public string GetJsonData()
        {
            return this.simulationData.ToJson();
        }

        /// <summary>
        /// Resets the current data first, so a missing or null dictionary leaves it cleared. A
        /// "simulation" entry replaces it entirely with a new object deserialized from that entry,
        /// which is cast to string.
        /// </summary>
        public void Read(System.Collections.Generic.Dictionary<string, object> data)
        {
            this.simulationData.Clear();
            object obj;
            if (data != null && data.TryGetValue("simulation", out obj))
            {
                this.simulationData = JsonUtility.FromJson<SimulationData>((string)obj);
            }
        }

        public void Init(Stage _stage)
        {
            this.stage = _stage;
            // The player is built once, with the first stage given. Later Init calls update
            // this.stage but keep the existing player.
            if (this.player == null)
            {
                this.player = new SimulationPlayer(this.stage);
            }
        }

        public void Play(Stage _stage, Action onSetMap, Action<int> onChangedPlayNode ,bool loop = true, Action onStopAction = null, Action OnOnceComplete = null)
        {
            this.Init(_stage);
            this.stage.RemoveAllEvent();

            // The player receives the data as serialized JSON text, not as the live SimulationData
            // instance.
            this.player.OnImportData(this.simulationData.ToJson());

            if(Application.isPlaying)
            {
                if (onChangedPlayNode != null)
                {
                    // The handler reads CurrentPlayNodeIndex.Value rather than the emitted value,
                    // and AddTo ties the subscription's lifetime to this component.
                    this.currentPlayNodeIndexDisposable = CurrentPlayNodeIndex.DistinctUntilChanged().Subscribe(_ =>
                    {
                        if(onChangedPlayNode != null)
                        {
                            onChangedPlayNode((int)this.CurrentPlayNodeIndex.Value);
                        }
                    }).AddTo(this);
                }

                // onSetMap is wrapped so that each completed pass also sets the stage's
                // makeHoneyTurn back to true after the caller's callback runs.
                this.OnPlay(()=> {
                    if (onSetMap != null)
                    {
                        onSetMap();
                    }

                    _stage.makeHoneyTurn = true;
                }, loop, ()=> {
                    if (onStopAction != null)
                    {
                        onStopAction();
                    }
                }, OnOnceComplete);
            }
        }

        /// <summary>
        /// The caller's stop callback runs before stage events are removed and before the player
        /// halts.
        /// </summary>
        public void Stop(Action onStopAction = null)
        {
            if(onStopAction != null)
            {
                onStopAction();
            }

            this.stage.RemoveAllEvent();

            this.player.Stop();

            if (this.currentPlayNodeIndexDisposable != null)
            {
                this.currentPlayNodeIndexDisposable.Dispose();
            }
            this.currentPlayNodeIndexDisposable = null;
        }

        private void OnPlay(Action onSetMap, bool loop, Action onStopAction, Action OnOnceComplete = null)
        {
            this.player.OnReset();
            // Tells apart a completion callback that fires synchronously inside OnEnter (entering
            // still true) from one that fires later. In the synchronous case the code goes to Stop
            // instead of recursing.
            bool entering = true;
            this.player.OnEnter(() =>
            {
                if (OnOnceComplete != null)
                {
                    // The recursive restart passes no OnOnceComplete, so this fires only on the
                    // first pass of a looping play.
                    OnOnceComplete();
                }
                if (onSetMap != null)
                {
                    onSetMap();
                }

                if(loop && !entering)
                {
                    // Restarts through a recursive call from the completion callback. The loop
                    // ends when Stop halts the player, or when a pass completes before OnEnter returns.
                    this.OnPlay(onSetMap, loop, onStopAction);
                }
                else
                {
                    this.Stop(onStopAction);
                }
            });
            entering = false;
        }
    }
}
