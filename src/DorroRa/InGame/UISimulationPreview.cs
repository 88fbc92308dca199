/*
 * Drives a non-interactive preview playback of a stage. Map data is loaded either by tutorial
 * index through MapManager or from a dictionary, written into the stage's data, and handed to the
 * SimulationSystem. Init puts the stage into simulation mode with input off before every map load.
 * Play passes ResetMap as the reset callback, so each reset reloads the current map data and
 * restarts falling. Stop ends the simulation and turns score application back on, undoing what
 * Play switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.InGame
{
    public class UISimulationPreview : MonoBehaviour
    {
        public StageForSimulation stage;
        public SimulationSystem simulationSystem;

        public int mapIndex = 1;

        private void Awake()
        {
            // The fallback lookup includes inactive children, so the reference still resolves when
            // the simulation object starts disabled.
            if (simulationSystem == null)
            {
                simulationSystem = gameObject.GetComponentInChildren<SimulationSystem>(true);
            }
        }

        void Start()
        {

        }

        public void Init()
        {
            stage.inputEnabled = false;
            stage.isSimulation = true;
            stage.makeHoneyTurn = true;
            stage.preView = false;
        }

        /// <summary>
        /// This coroutine prepares the stage if it has not started, then resets it and loads the
        /// tutorial map for index. It gives the resulting map data to the simulation without
        /// starting playback.
        /// </summary>
        public IEnumerator LoadData(int index)
        {
            if (stage.started == false)
                yield return stage.OnPrepare();

            StageObject.NewStage(stage);
            StageObject.NewStage(stage);

            stage.BaseHoldCamera.transform.localPosition = Vector3.zero;

            LoadMapData(index);

            simulationSystem.Read(stage.Data.InGameMapData);
            yield return null;
        }

        /// <summary>
        /// onNext runs after the map is loaded but before the simulation reads it. Playback then
        /// starts one frame later with no callbacks.
        /// </summary>
        public IEnumerator LoadData(Dictionary<string, object> dict, System.Action onNext)
        {
            if (stage.started == false)
                yield return stage.OnPrepare();

            StageObject.NewStage(stage);
            StageObject.NewStage(stage);

            stage.BaseHoldCamera.transform.localPosition = Vector3.zero;

            LoadMapData(dict);
            if (onNext != null)
                onNext();
            simulationSystem.Read(stage.Data.InGameMapData);
            yield return null;
            Play(null, null, null);
        }

        /// <summary>
        /// The map data already on the stage takes priority; only when it is null does this load by
        /// mapIndex instead.
        /// </summary>
        private void LoadData()
        {
            if (stage.Data.InGameMapData != null)
            {
                LoadMapData(stage.Data.InGameMapData);
            }
            else
            {
                LoadMapData(mapIndex - 1);
            }
        }

        private void ResetMap()
        {
            LoadData();
            stage.NotifyStartFall();
        }

        /// <summary>
        /// Score application is switched off on the shared Scoreboard so simulated moves do not
        /// count; Stop restores it.
        /// </summary>
        public void Play(System.Action<int> onUpdateFrame, System.Action onOnceComplete, System.Action onStopAction)
        {
            stage.TimeScaleRate = 1f;
            stage.inputEnabled = false;
            stage.isSimulation = true;
            Scoreboard.instance.isApplyScore = false;
            stage.enableNoti_turn = false;
            stage.NotifyStartFall();
            stage.EnableStage();
            simulationSystem.Play(stage, ResetMap, onUpdateFrame, true, onStopAction, onOnceComplete);
        }

        public void Stop()
        {
            simulationSystem.Stop();
            Scoreboard.instance.isApplyScore = true;
        }

        /// <summary>
        /// The "baseHolds" entry is cast directly to List&lt;object&gt;, so any other type there
        /// throws InvalidCastException.
        /// </summary>
        private void ReadStage(Dictionary<string, object> dict)
        {
            stage.Data.ReadStage(dict);

            object objBaseHolds;
            if (dict.TryGetValue("baseHolds", out objBaseHolds))
            {
                List<object> holdsList = (List<object>)objBaseHolds;

                stage.SetMapData(holdsList);
            }
        }

        /// <summary>
        /// A null dict still initializes the stage and stores null as its map data.
        /// </summary>
        public void LoadMapData(Dictionary<string, object> dict)
        {
            Init();

            stage.Initialize();
            stage.SetBaseHoldState(BaseHoldState.NotUsed);

            if (dict != null)
            {
                ReadStage(dict);
            }
            stage.Data.InGameMapData = dict;

            stage.UpdateBaseHoldInfo();
        }

        /// <summary>
        /// index is treated as one-based: index 3 fetches tutorial stage 2 from MapManager, and
        /// mapIndex keeps 3.
        /// </summary>
        public void LoadMapData(int index)
        {
            Logger.Log(string.Format("[UISimulationPreview]mapid = {0}", index));

            MapManager mapManager = new MapManager();
            var map = mapManager.GetStage(GameMode.Tutorial, index - 1);
            stage.Data.InGameMapData = map;
            mapIndex = index;
            LoadMapData(map);
        }
    }
}
