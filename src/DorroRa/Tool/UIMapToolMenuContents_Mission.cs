/*
 * Edits a stage's missions and its three grade-point thresholds from the map tool menu. Init must
 * run first: it gathers the child mission cells into a dictionary keyed by mission type name and
 * binds the three score inputs. Toggle events reach OnChangeMissionType, which adds, restores or
 * removes the mission on the Scoreboard singleton and then refreshes the cells through
 * SetMissions. RefreshOptions copies the Scoreboard's grade points and mission list back into the
 * UI.
 */
namespace DorroRa.Tool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class UIMapToolMenuContents_Mission : UIMapToolMenuContents
    {
        /// <summary>
        /// Every slot must be assigned, since Init and InitOptions dereference each element and the
        /// score methods index 0 to 2 directly.
        /// </summary>
        public UIInput[] _inputScore = new UIInput[3];

        private UIMapToolMissionContents[] contentsList = null;
        /// <summary>
        /// Rebuilt in each Init from contentsList, keyed by the cell's MT as a string. If two cells
        /// share a type, only the first one found is kept.
        /// </summary>
        private Dictionary<string, UIMapToolMissionContents> dicContents = new Dictionary<string, UIMapToolMissionContents>();

        public GameObject Btn_ResetMission = null;

        private void Awake()
        {
            if (null != Btn_ResetMission)
            {
                // Assigning null first drops any handler already on the button's listener, so the
                // reset lambda is the only one attached.
                UIEventListener.Get(Btn_ResetMission).onClick = null;
                UIEventListener.Get(Btn_ResetMission).onClick += (go) =>
                {
                    // Missions are removed first and InitOptions resets the cells and blanks the
                    // scores to "0". RefreshOptions then overwrites the inputs with whatever the
                    // Scoreboard now holds.
                    Scoreboard.instance.RemoveMission();
                    InitOptions();
                    RefreshOptions();
                };
            }
        }

        public override void Open()
        {
            base.Open();
        }

        public override void Closed()
        {
            base.Closed();
        }

        public override void Init(StageControl control)
        {
            base.Init(control);

            // Passing true also finds inactive cells. The result is cached, so cells added after
            // the first Init are not picked up.
            if (null == contentsList)
            {
                contentsList = gameObject.GetComponentsInChildren<UIMapToolMissionContents>(true);
            }

            dicContents.Clear();

            foreach (var cell in contentsList)
            {
                if (null != cell)
                {
                    cell.InitAwake(control);

                    if (false == dicContents.ContainsKey(cell.MT.ToString()))
                    {
                        dicContents.Add(cell.MT.ToString(), cell);
                    }
                }
            }

            // Set event
            foreach (var input in _inputScore)
            {
                // EventDelegate.Set replaces rather than appends, so a repeated Init leaves one
                // submit handler per input.
                EventDelegate.Set(input.onSubmit, OnSubmitGoalScore);
            }
        }

        public override void SubmitAll()
        {
            foreach (var cell in contentsList)
            {
                if (null != cell)
                {
                    cell.Submit();
                }
            }

            OnSubmitGoalScore();
        }

        public override void InitOptions()
        {
            foreach (var cell in contentsList)
            {
                if (null != cell)
                {
                    cell.Init();
                }
            }

            var scoreString = "0";
            foreach (var input in _inputScore)
            {
                input.value = scoreString;
            }
        }

        public override void RefreshOptions()
        {
            RefreshScore();

            // Cells whose type matches a mission now on the Scoreboard refresh, and the rest only
            // update their toggle.
            SetMissions(Scoreboard.instance.MissionInfoList.Select(m => m.MissionType));
        }

        private void SetMissions(MissionType type)
        {
            SetMissions(Enumerable.Repeat(type, 1));
        }

        private void SetMissions(IEnumerable<MissionType> types)
        {
            foreach (var cell in dicContents)
            {
                // Matching is by name. Because types comes from a lazy Select, it re-reads
                // MissionInfoList once for each cell.
                if (types.Any(t => string.Equals(cell.Key, t.ToString())))
                {
                    Logger.Log.Invoke("MapToolInfo : SetMissions = " + cell.Key);
                    cell.Value.Refresh();
                }
                else
                {
                    cell.Value.UpdateMissionToggle();
                }
            }
        }

        private void OnSubmitGoalScore()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitGoalScore");
            var first  = _inputScore[0].value;
            var second = _inputScore[1].value;
            var third  = _inputScore[2].value;

            // All three fields must be filled or nothing is saved. Each must parse as an int,
            // since Convert.ToInt32 throws FormatException otherwise.
            if (first != string.Empty &&
                second != string.Empty &&
                third != string.Empty)
            {
                var firstNum  = Convert.ToInt32(first);
                var secondNum = Convert.ToInt32(second);
                var thirdNum  = Convert.ToInt32(third);

                // Set grade score
                Scoreboard.instance.SetGradePoint(ref firstNum, ref secondNum, ref thirdNum);
                
                // SetGradePoint takes the values by ref and may change them, so the adjusted
                // numbers are written back into the inputs.
                _inputScore[0].value = firstNum.ToString();
                _inputScore[1].value = secondNum.ToString();
                _inputScore[2].value = thirdNum.ToString();

                // The goal score follows only the first threshold, and only while GoalScore is
                // selected in MapInfoTool.
                if (MapInfoTool.instance.selectMissionTypes.Contains(MissionType.GoalScore))
                {
                    var goal = Scoreboard.instance.GetMission<GoalScore>();
                    if (null != goal) { goal.SetGoalScoreByMapTool(firstNum); }
                }
            }
        }
        
        // Refresh score board
        private void RefreshScore()
        {
            Logger.Log.Invoke("MapToolInfo" + Scoreboard.instance.gradePointOne + " " + Scoreboard.instance.gradePointTwo + " " + Scoreboard.instance.gradePointThree);
            _inputScore[0].value = Scoreboard.instance.gradePointOne.ToString();
            _inputScore[1].value = Scoreboard.instance.gradePointTwo.ToString();
            _inputScore[2].value = Scoreboard.instance.gradePointThree.ToString();

            if (Scoreboard.instance.HasMission(MissionType.GoalScore))
            {
                var goal = Scoreboard.instance.GetMission<GoalScore>();
                // The goal is re-applied only when its dest already equals the first grade point.
                if (null != goal && goal.dest == Scoreboard.instance.gradePointOne)
                {
                    goal.SetGoalScoreByMapTool(Scoreboard.instance.gradePointOne);
                }
            }
        }

        private void ChangedMissionType(MissionType type)
        {
            if (type == MissionType.None)
            {
                Logger.LogError.Invoke("type == MissionType.None");
                return;
            }

            // Revert or Add mission
            if (MapInfoTool.instance.selectMissionTypes.Contains(type))
            {
                // A type already in MapInfoTool's selection is restored there instead of being
                // added to the Scoreboard.
                MapInfoTool.instance.RestoreMission(type);
            }
            else
            {
                Scoreboard.instance.AddMission(type);
            }

            // Refreshes only the changed cell, while every other cell just updates its toggle.
            SetMissions(type);
            Scoreboard.instance.SetUI();
        }

        public void OnChangeMissionType(UIMapToolMissionContents contents, bool value)
        {
            // Untoggling runs the cell's Init and removes its mission before the Scoreboard UI
            // updates. A null cell is ignored.
            if (false == value)
            {
                if (null != contents)
                {
                    contents.Init();
                    Scoreboard.instance.RemoveMission(contents.MT);
                    Scoreboard.instance.UpdateUI();
                }

                return;
            }

            Logger.Log.Invoke("UIMapToolMenuContents_Mission : OnChangeMissionType");
            
            if (null == contents)
            {
                Logger.Log.Invoke("UIMapToolMenuContents_Mission : OnChangeMissionType contents == null");
                return;
            }

            var type = contents.MT;
            if (type == MissionType.None)
            {
                Logger.LogError.Invoke("type == MissionType.None");
                return;
            }

            ChangedMissionType(type);
        }
    }
}
