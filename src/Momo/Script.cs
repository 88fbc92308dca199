/*
 * Parses a line-based tutorial script into event commands, each holding an ordered list of execute
 * commands, and plays those lists as coroutines that drive the tutorial popup, the linked stage,
 * block cutouts and other popups. LoadCommands resolves names through two lookup tables filled on
 * first use and returns per-line errors as text. ExecuteCommandsOnEvent runs the blocks matching
 * an event name and optional arguments in order, and Stop with the shared reservedStop flag ends a
 * run early. When a run ends, OnEnd fires once and the script is cleared, so it must be loaded
 * again before another run.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Momo
{
    /// <summary>
    /// Script text has one command per line: an event line opens a block, the lines after it up to
    /// END are its execute commands, and blank lines and lines starting with # are skipped. For
    /// example OnStart, then Wait 1.5, then END gives one OnStart event holding one Wait step.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// One step inside an event block. Delegate is taken from ExecuteCommandTable by
        /// CommandName at load time. Arguments is null when the line had no space after the name;
        /// otherwise it holds the comma-separated tokens, each trimmed.
        /// </summary>
        public class ExecuteCommand
        {
            public string CommandName = string.Empty;
            public string[] Arguments;
            public ExecuteCommandDelegate Delegate;
        }

        /// <summary>
        /// An event line and the block under it. CommandName and Arguments are what
        /// FilteredEventCommands matches against. Delegate, from EventCommandTable, is what
        /// ExecuteAllEventCommands calls, while ExecuteCommandList is what ExecuteCommandsOnEvent
        /// plays in order.
        /// </summary>
        public class EventCommand
        {
            public string CommandName = string.Empty;
            public string[] Arguments;
            public EventCommandDelegate Delegate;

            public string ActScriptID = string.Empty;
            public List<ExecuteCommand> ExecuteCommandList = new List<ExecuteCommand>();
        }

        /// <summary>
        /// Null until Clear or LoadCommands creates it. Loaded is true only while it holds at least
        /// one event command, and LoadCommands refuses to load while that is so.
        /// </summary>
        private List<EventCommand> eventCommandList;

        public Script()
        {
            Initialize();
        }

        public bool Loaded
        {
            get
            {
                return eventCommandList != null && 0 < eventCommandList.Count;
            }
        }

        /// <summary>
        /// Among the handlers that dereference linkedStage, only EndTutorial, HideDialog and
        /// WaitUntilTouchRegion check it for null. Scripts that use any of the other stage commands
        /// therefore need this call before they run.
        /// </summary>
        public void LinkStage(Stage stageToLink)
        {
            linkedStage = stageToLink;
        }

        public void LinkIndex(int index)
        {
            linkedIndex = index;
        }

        /// <summary>
        /// The id chooses which cutout targets LinkTutorialCutOutTargetInPopup and
        /// LinkTutorialCutOutTargetInLobby pull from the target data, so it must be set before
        /// those commands run.
        /// </summary>
        public void LinkTutorialID(TutorialID id)
        {
            linkedTutorialId = id;
        }

        /// <summary>
        /// Cutout targets keyed by the integer index that CutoutRegion and TouchCutoutRegion read
        /// from their first argument. The Link…CutOutTarget commands replace the whole dictionary,
        /// and it stays empty until one of them runs.
        /// </summary>
        private Dictionary<int, TutorialCutoutUIInfo.Target> tutorialCutoutTargets = new Dictionary<int, TutorialCutoutUIInfo.Target>();

        private Stage linkedStage;
        /// <summary>
        /// Reset to false by Clear, ExecuteAllEventCommands and ExecuteCommandsOnEvent; only Stop
        /// sets it to true.
        /// </summary>
        private bool reservedStop = false;
        private int linkedIndex;
        private int linkedTargetIndex;
        private TutorialID linkedTutorialId;

        /// <summary>
        /// Blocks currently cut out by SetBlockCutout or BlocksCutoutAll. Because this is a set, a
        /// block added twice is still reverted only once. ReleaseCutoutBlocks reverts each block
        /// and empties the set; StartTutorial, EndTutorial, WaitUntilTouchRegion,
        /// WaitUntilBlockSwap and BlocksCutoutAll with false all call it.
        /// </summary>
        private HashSet<BaseHold> cutOutBlocks = new HashSet<BaseHold>();
        /// <summary>
        /// Only WaitUntilTutorialHelpPopup and OnCloseHelpPopup use this field. The other waiting
        /// handlers declare a local of the same name, which hides it.
        /// </summary>
        private bool waiting = true;

        /// <summary>
        /// Event delegates run synchronously. Execute delegates return an enumerator so that a step
        /// can span frames, and a step that finishes at once ends with yield break.
        /// </summary>
        public delegate void EventCommandDelegate(EventCommand commandInfo);
        public delegate IEnumerator ExecuteCommandDelegate(ExecuteCommand commandInfo);
        /// <summary>
        /// Emptying the list makes Loaded false, which is what lets LoadCommands accept a new
        /// script. cutOutBlocks, the cutout targets and OnEnd are left as they are.
        /// </summary>
        public void Clear()
        {
            reservedStop = false;
            if (null != eventCommandList)
            {
                eventCommandList.Clear();
            }
            else
            {
                eventCommandList = new List<EventCommand>();
            }
        }

        /// <summary>
        /// Both tables are filled on first access through the EventCommandTable and
        /// ExecuteCommandTable properties, so names should be looked up through those properties
        /// rather than these fields.
        /// </summary>
        private Dictionary<string, EventCommandDelegate> _eventCommandTable = new Dictionary<string, EventCommandDelegate>();
        private Dictionary<string, ExecuteCommandDelegate> _executeCommandTable = new Dictionary<string, ExecuteCommandDelegate>();

        /// <summary>
        /// Calls every loaded event's own delegate at once, in file order, without touching the
        /// execute lists. With the registered table that means InitializeTutorial for each OnStart
        /// block. Clear or LoadCommands must have run first so that the list exists.
        /// </summary>
        public void ExecuteAllEventCommands()
        {
            reservedStop = false;
            foreach (var command in eventCommandList)
            {
                command.Delegate(command);
            }
        }

        /// <summary>
        /// Holds the run started by ExecuteCommandsOnEvent so that Stop can pass the same
        /// enumerator to DelegationWorker.StopDelegationCoroutine. A second call replaces it, so
        /// Stop only knows about the newest run.
        /// </summary>
        private IEnumerator scriptEnumerator;

        /// <summary>
        /// The run itself is driven by DelegationWorker, and its completion is reported through
        /// OnEnd. An empty argument0 matches every event of that name, and executeOnlyOne plays
        /// only the first match. For example, (OnStart, intro) plays the blocks whose header reads
        /// OnStart intro or OnStart intro, followed by any second argument.
        /// </summary>
        public void ExecuteCommandsOnEvent(string eventName, string argument0 = "", string argument1 = "", bool executeOnlyOne = false)
        {
            reservedStop = false;
            scriptEnumerator = _executeCommandsOnEvent(eventName, argument0, argument1, executeOnlyOne);

            DelegationWorker.DriveCoroutine(scriptEnumerator);
        }

        /// <summary>
        /// One-shot callback. Both the natural end of a run and Stop invoke it and then set it to
        /// null, so it has to be assigned again for each run.
        /// </summary>
        public System.Action OnEnd;
        /// <summary>
        /// Fires OnEnd and clears only if a run is active. reservedStop is set in every case, and a
        /// run started later resets it.
        /// </summary>
        public void Stop()
        {
            if (scriptEnumerator != null)
            {
                DelegationWorker.StopDelegationCoroutine(scriptEnumerator);
                scriptEnumerator = null;
                if (OnEnd != null)
                {
                    OnEnd();
                    OnEnd = null;
                }
                Clear();
            }
            // Stays set after the stop, so ExecuteCommandList and the outer loop break at their
            // next check until Clear, ExecuteAllEventCommands or a new run resets it.
            reservedStop = true;
        }

        /// <summary>
        /// Plays the matching blocks one after another, each to its end before the next starts,
        /// checking reservedStop before and after each block. The filtered array is a separate
        /// copy, so the Clear at the end cannot disturb the loop.
        /// </summary>
        private IEnumerator _executeCommandsOnEvent(string eventName, string argument0 = "", string argument1 = "", bool executeOnlyOne = false)
        {
            var filtered = FilteredEventCommands(eventName, argument0, argument1);
            foreach (var command in filtered)
            {
                if (reservedStop)
                {
                    break;
                }
                yield return ExecuteCommandList(command.ExecuteCommandList);
                // executeOnlyOne stops after the first block even when more blocks matched.
                if (executeOnlyOne || reservedStop)
                {
                    break;
                }
            }

            // OnEnd is set to null right after the call, so if Stop has already fired it, it is
            // not fired again here. The Clear below drops the script and turns Loaded false, so
            // LoadCommands must run again before the next run.
            if (OnEnd != null)
            {
                OnEnd();
                OnEnd = null;
            }

            Clear();
        }

        /// <summary>
        /// Steps run in file order, each started through DelegationWorker.DriveCoroutineAndYield
        /// with its own ExecuteCommand, from which the handler reads its arguments. reservedStop is
        /// only checked between steps, so a step that is already waiting is not interrupted by the
        /// flag.
        /// </summary>
        private IEnumerator ExecuteCommandList(List<ExecuteCommand> commandList)
        {
            foreach (var executeCommand in commandList)
            {
                if (reservedStop)
                {
                    break;
                }
                yield return DelegationWorker.DriveCoroutineAndYield(executeCommand.Delegate(executeCommand));
            }
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// argument0 and argument1 narrow the match in order. An empty argument0 accepts every
        /// event with the name and makes argument1 irrelevant. A non-empty argument0 must equal the
        /// event's first argument, and then a non-empty argument1 must equal its second. With
        /// events OnStart a, x and OnStart a, y, the filter (OnStart, a, y) keeps only the second.
        /// Events compared this way need that many arguments, because Arguments is indexed
        /// directly.
        /// </summary>
        private EventCommand[] FilteredEventCommands(string eventName, string argument0 = "", string argument1 = "")
        {
            List<EventCommand> filteredCommandList = new List<EventCommand>();

            // Before any Clear or load the list is null. An empty array is returned, so the run
            // just fires OnEnd and clears.
            if (null == eventCommandList)
            {
                return filteredCommandList.ToArray();
            }

            foreach (var command in eventCommandList)
            {
                if (command.CommandName != eventName)
                {
                    continue;
                }

                bool matched = false;

                if (argument0.Length <= 0)
                {
                    matched = true;
                }
                else if (argument0 == command.Arguments[0])
                {
                    if (argument1.Length > 0)
                    {
                        if (argument1 == command.Arguments[1])
                        {
                            matched = true;
                        }
                    }
                    else
                    {
                        matched = true;
                    }
                }

                if (matched)
                {
                    filteredCommandList.Add(command);
                }
            }

            return filteredCommandList.ToArray();
        }


        /// <summary>
        /// Filled on the first read that finds the table empty, so LoadCommands is what normally
        /// triggers registration. Because AddEvents uses Add, it must never run on a table that
        /// already has entries.
        /// </summary>
        public Dictionary<string, EventCommandDelegate> EventCommandTable
        {
            get
            {
                if (_eventCommandTable.Count <= 0)
                {
                    AddEvents();
                }
                return _eventCommandTable;
            }
        }

        public Dictionary<string, ExecuteCommandDelegate> ExecuteCommandTable
        {
            get
            {
                if (_executeCommandTable.Count <= 0)
                {
                    AddExecutes();
                }
                return _executeCommandTable;
            }
        }


        /// <summary>
        /// OnStart is the only event name registered, so any other header line in a script is
        /// reported as not registered.
        /// </summary>
        private void AddEvents()
        {
            _eventCommandTable.Add("OnStart", InitializeTutorial);
        }

        /// <summary>
        /// Keys are the names used in scripts and can differ from the handler names: Curtain maps
        /// to TK2DCurtain, and SortOrder maps to SetSortOrder. A new command needs a handler that
        /// takes an ExecuteCommand and returns IEnumerator, plus one Add here. A duplicate key
        /// would make Dictionary.Add throw.
        /// </summary>
        private void AddExecutes()
        {
            _executeCommandTable.Add("Log", Log);
            _executeCommandTable.Add("Wait", Wait);
            _executeCommandTable.Add("StartTutorial", StartTutorial);
            _executeCommandTable.Add("EndTutorial", EndTutorial);
            _executeCommandTable.Add("StartLobbyTutorial", StartLobbyTutorial);
            _executeCommandTable.Add("SetSkippedState", SetSkippedState);

            // nGUI
            _executeCommandTable.Add("NGUICurtain", NGUICurtain);

            // Cutout(instant)
            _executeCommandTable.Add("HideTutorialCutout", HideTutorialCutout);
            _executeCommandTable.Add("TutorialStageCutout", TutorialStageCutout);
            _executeCommandTable.Add("HideTutorialStageCutout", HideTutorialStageCutout);
            _executeCommandTable.Add("DimBlocks", DimBlocks);

            // Momo, Face
            _executeCommandTable.Add("HideMomo", HideMomo);
            _executeCommandTable.Add("TutorialMomoAnchor", TutorialMomoAnchor);
            _executeCommandTable.Add("TutorialFace", TutorialFace);
            _executeCommandTable.Add("TranslateTutorialFace", TranslateTutorialFace);
            _executeCommandTable.Add("ScaleTutorialFace", ScaleTutorialFace);
            _executeCommandTable.Add("AnimateTutorialFace", AnimateTutorialFace);

            // Dialog(Talk, Wait, Load, Show, Hide)
            _executeCommandTable.Add("TutorialTalk", TutorialTalk);

            _executeCommandTable.Add("HideDialog", HideDialog);
            _executeCommandTable.Add("LoadTutorialText", LoadTutorialText);
            _executeCommandTable.Add("ShowTutorialText", ShowTutorialText);
            _executeCommandTable.Add("WaitUntilTouchDialogSkip", WaitUntilTouchDialogSkip);
            _executeCommandTable.Add("WaitUntilTouchRegion", WaitUntilTouchRegion);
            _executeCommandTable.Add("HideTutorialText", HideTutorialText);

            _executeCommandTable.Add("LoadTutorialImage", LoadTutorialImage);
            _executeCommandTable.Add("ShowTutorialImage", ShowTutorialImage);
            _executeCommandTable.Add("ShowLobbyTutorialImage", ShowLobbyTutorialImage);
            _executeCommandTable.Add("HideTutorialImage", HideTutorialImage);

            // Image Animation
            _executeCommandTable.Add("TranslateTutorialImage", TranslateTutorialImage);
            _executeCommandTable.Add("RotateTutorialImage", RotateTutorialImage);
            _executeCommandTable.Add("ScaleTutorialImage", ScaleTutorialImage);
            _executeCommandTable.Add("MoveLobbyTutorialImage", MoveLobbyTutorialImage);

            // Play
            _executeCommandTable.Add("SetBlockSwap", SetBlockSwap);
            _executeCommandTable.Add("WaitUntilBlockSwap", WaitUntilBlockSwap);
            _executeCommandTable.Add("WaitUntilNextTurn", WaitUntilNextTurn);

            _executeCommandTable.Add("SetBlockClick", SetBlockClick);
            _executeCommandTable.Add("WaitUntilBlockClick", WaitUntilBlockClick);

            _executeCommandTable.Add("Curtain", TK2DCurtain);

            // Stage
            _executeCommandTable.Add("SetJewelToTheOnlyMoving", SetJewelToTheOnlyMoving);
            _executeCommandTable.Add("ClearOnlyMovingJewels", ClearOnlyMovingJewels);
            _executeCommandTable.Add("SetBlockImageOrder", SetBlockImageOrder);
            _executeCommandTable.Add("SetBlockCutout", SetBlockCutout);
            _executeCommandTable.Add("SetStageInput", SetStageInput);
            _executeCommandTable.Add("BlocksCutoutAll", BlocksCutoutAll);
            _executeCommandTable.Add("RevertBlockImageOrders", RevertBlockImageOrders);
            _executeCommandTable.Add("ReserveBlockColor", ReserveBlockColor);
            _executeCommandTable.Add("ReserveContinueWithoutCost", ReserveContinueWithoutCost);
            _executeCommandTable.Add("BoosterItemOpen", BoosterItemOpen);
            _executeCommandTable.Add("BoosterItemClose", BoosterItemClose);
            _executeCommandTable.Add("ReadyTutorialImageDialog", ReadyTutorialImageDialog);
            _executeCommandTable.Add("ReadyTutorialInGameSimulationDialog", ReadyTutorialInGameSimulationDialog);
            _executeCommandTable.Add("PlayTutorialInGameSimulationDialog", PlayTutorialInGameSimulationDialog);
            _executeCommandTable.Add("SendAnalyticsLog", SendAnalyticsLog);

            // TutorialHelpPopup
            _executeCommandTable.Add("TutorialHelpPopup", TutorialHelpPopup);
            _executeCommandTable.Add("WaitUntilTutorialHelpPopup", WaitUntilTutorialHelpPopup);
            _executeCommandTable.Add("WaitUntilNoti", WaitUntilNoti);
            _executeCommandTable.Add("EnableInGameButtons", EnableInGameButtons);

            // TutorialStage
            _executeCommandTable.Add("TutorialStageCutoutInGameItemButton", TutorialStageCutoutInGameItemButton);

            // OutGame
            _executeCommandTable.Add("SortOrder", SetSortOrder);
            _executeCommandTable.Add("SetPopupDepth", SetPopupDepth);
            _executeCommandTable.Add("StartOutGameTutorial", StartOutGameTutorial);
            _executeCommandTable.Add("CutoutRegion", CutoutRegion);
            _executeCommandTable.Add("LinkTutorialCutOutTargetInPopup", LinkTutorialCutOutTargetInPopup);
            _executeCommandTable.Add("LinkTutorialCutOutTargetInLobby", LinkTutorialCutOutTargetInLobby);
            _executeCommandTable.Add("TouchCutoutRegion", TouchCutoutRegion);

            _executeCommandTable.Add("CheckDiaryReward", CheckDiaryReward);
            _executeCommandTable.Add("OpenPopup", OpenPopup);
            _executeCommandTable.Add("ClosePopup", ClosePopup);
            _executeCommandTable.Add("HideTutorialPopup", HideTutorialPopup);
            _executeCommandTable.Add("BlockedTouch", BlockedTouch);
        }

        public void Nothing(EventCommand command)
        {
        }

        /// <summary>
        /// This is OnStart's event delegate, called by ExecuteAllEventCommands. It readies the
        /// tutorial popup and resets its sorting order to 0.
        /// </summary>
        public void InitializeTutorial(EventCommand command)
        {
            TutorialPopup.Ready();
            TutorialPopup.Object.SortingOrder = 0;
        }

        private IEnumerator Log(ExecuteCommand command)
        {
            string log = _parseString(command, 0);
            Logger.Log(log);
            yield break;
        }

        /// <summary>
        /// Argument: seconds, as a float. IsBusy stays true for the whole wait, and an unparsable
        /// value gives a wait of 0 seconds.
        /// </summary>
        private IEnumerator Wait(ExecuteCommand command)
        {
            var second = _parseFloat(command, 0);

            TutorialPopup.Object.IsBusy = true;
            yield return new WaitForSeconds(second);
            TutorialPopup.Object.IsBusy = false;
        }

        /// <summary>
        /// Needs a linked stage. Shows the popup over the stage's in-game UI and clears any
        /// only-moving marks and cut-out blocks left from earlier steps. It then turns stage input
        /// off and marks the popup busy until a wait command such as WaitUntilBlockSwap turns input
        /// back on.
        /// </summary>
        private IEnumerator StartTutorial(ExecuteCommand command)
        {
            TutorialPopup.Show(linkedStage.InGameUI);

            linkedStage.ClearJewelsFromOnlyMovingState();
            ReleaseCutoutBlocks();

            linkedStage.inputEnabled = false;
            TutorialPopup.Object.IsBusy = true;
            yield break;
        }

        private IEnumerator StartLobbyTutorial(ExecuteCommand command)
        {
            TutorialPopup.Show();

            yield break;
        }

        /// <summary>
        /// Undoes StartTutorial: the popup is no longer busy and is closed, and cut-out blocks are
        /// released. When a stage is linked, its cutout is also hidden, only-moving marks are
        /// cleared and input is turned back on. It also works when no stage is linked.
        /// </summary>
        private IEnumerator EndTutorial(ExecuteCommand command)
        {
            TutorialPopup.Object.IsBusy = false;

            TutorialPopup.Close();
            ReleaseCutoutBlocks();

            if (linkedStage != null)
            {
                linkedStage.InGameUI.HideTutorialCutout();
                linkedStage.ClearJewelsFromOnlyMovingState();
                linkedStage.inputEnabled = true;
            }
            yield break;
        }

        /// <summary>
        /// Arguments: a show flag as an integer, then an optional depth. Any value above 0 shows
        /// the background, while 0 or an unparsable value (read as -1) hides it. The depth defaults
        /// to 120 when only one argument is given.
        /// </summary>
        private IEnumerator NGUICurtain(ExecuteCommand command)
        {
            bool exist = (_parseInteger(command, 0) > 0);

            int depth = 120;
            if (command.Arguments.Length > 1)
            {
                depth = _parseInteger(command, 1);
            }

            TutorialPopup.Object.SetBackgroundTexture(exist, depth);
            yield break;
        }

        private IEnumerator HideTutorialCutout(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;
            popup.HideCutout();
            popup.HideFinger(0);
            yield break;
        }

        /// <summary>
        /// Arguments: activeNum, then optional index, showFinger and an offset vector such as
        /// (0:40:0). Holds the run, with the popup busy, until the stage UI calls back with the
        /// cutout's screen position. The finger is placed there, shifted by the offset, only if
        /// showFinger is true.
        /// </summary>
        private IEnumerator TutorialStageCutout(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;
            bool waiting = true;

            int activeNum = -1;
            int index = 0;
            bool showFinger = false;
            Vector3 offset = Vector3.zero;

            activeNum = _parseInteger(command, 0);

            if (command.Arguments.Length > 1)
            {
                index = _parseInteger(command, 1);
            }

            if (command.Arguments.Length > 2)
            {
                showFinger = _parseBoolean(command, 2);
            }

            if (command.Arguments.Length > 3)
            {
                offset = _parseVector3(command, 3);
            }

            linkedStage.InGameUI.TutorialCutout(activeNum, index, screenPos =>
            {
                waiting = false;

                if (showFinger == true)
                {
                    TutorialPopup.Object.SetFingerFromScreenPos(screenPos, offset);
                }
            });

            popup.IsBusy = true;
            while (waiting)
            {
                yield return null;
            }
            popup.IsBusy = false;
        }

        /// <summary>
        /// Arguments: a button index, then an optional offset. Turns stage input off first, then
        /// waits, with the popup busy, until the item button cutout reports its screen position.
        /// Unlike TutorialStageCutout, the finger is always placed.
        /// </summary>
        private IEnumerator TutorialStageCutoutInGameItemButton(ExecuteCommand command)
        {
            linkedStage.inputEnabled = false;
            TutorialPopup popup = TutorialPopup.Object;
            bool waiting = true;

            int index = 0;
            Vector3 offset = Vector3.zero;

            index = _parseInteger(command, 0);

            if (command.Arguments.Length > 1)
            {
                offset = _parseVector3(command, 1);
            }

            linkedStage.InGameUI.TutorialCutoutInGameItemButton(index, screenPos =>
            {
                waiting = false;
                TutorialPopup.Object.SetFingerFromScreenPos(screenPos, offset);
            });

            popup.IsBusy = true;
            while (waiting)
            {
                yield return null;
            }
            popup.IsBusy = false;
        }

        private IEnumerator HideTutorialStageCutout(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;
            linkedStage.InGameUI.HideTutorialCutout();

            yield break;
        }

        private IEnumerator HideMomo(ExecuteCommand command)
        {
            TutorialPopup.Object.HideMomo();
            yield break;
        }

        private IEnumerator TutorialMomoAnchor(ExecuteCommand command)
        {
            int anchor = _parseInteger(command, 0);
            TutorialPopup.Object.SetAnchor(anchor);
            yield break;
        }

        private IEnumerator TutorialFace(ExecuteCommand command)
        {
            TutorialPopup.Object.SetFace(_parseString(command, 0));
            yield break;
        }

        private IEnumerator TranslateTutorialFace(ExecuteCommand command)
        {
            Vector3 distance = _parseVector3(command, 0);
            TutorialPopup.Object.TranslateTutorialFace(distance);
            yield break;
        }

        private IEnumerator ScaleTutorialFace(ExecuteCommand command)
        {
            Vector3 scale = _parseVector3(command, 0);
            TutorialPopup.Object.ScaleTutorialFace(scale);
            yield break;
        }

        /// <summary>
        /// Arguments: a file, then an animation name. A missing argument comes back from
        /// _parseString as an empty string, which is logged and skips the animation.
        /// </summary>
        private IEnumerator AnimateTutorialFace(ExecuteCommand command)
        {
            string file = _parseString(command, 0);
            string ani = _parseString(command, 1);

            if (file.IsNullOrEmpty() || ani.IsNullOrEmpty())
            {
                Logger.LogError("[MomoScript/AnimateTutorialFace]parsing error");
                yield break;
            }

            TutorialPopup.Object.AnimateFace(file, ani);
            yield break;
        }

        private IEnumerator HideDialog(ExecuteCommand command)
        {
            HideDialog();
            yield break;
        }

        /// <summary>
        /// Shared by the HideDialog command and by the touch and play waits. The callback handed to
        /// the popup's HideDialog stops an in-game tutorial simulation if one is still playing when
        /// it runs.
        /// </summary>
        private void HideDialog()
        {
            TutorialPopup.Object.HideDialog(() =>
            {
                if (linkedStage != null && linkedStage.InGameUI.isTutorialSimulationPlaying == true)
                {
                    linkedStage.InGameUI.StopTutorialSimulation();
                }
            });
        }

        /// <summary>
        /// Arguments: text, a position vector, a finished flag and an optional skip-wait integer.
        /// The text cannot contain commas, because ParseCommand splits arguments on them. When the
        /// fourth value is above 0, the step ends straight away with the touch icon hidden;
        /// otherwise it waits for a tap on the touch region.
        /// </summary>
        private IEnumerator TutorialTalk(ExecuteCommand command)
        {
            string talkString = _parseString(command, 0);
            Vector3 talkPos = _parseVector3(command, 1);
            bool isFinished = _parseBoolean(command, 2);

            TutorialPopup popup = TutorialPopup.Object;

            popup.Talk(talkString, talkPos, isFinished);

            if (3 < command.Arguments.Length && 0 < _parseInteger(command, 3))
            {
                TutorialPopup.Object.HideTouchIcon();
                yield break;
            }
            // Wait for touch skip
            popup.UI.TouchRegion.onClick.Clear();
            popup.UI.TouchRegion.gameObject.SetActive(true);
            popup.BlinkTouchIcon();
            // IsBusy is false only while the tap is awaited, and it is set back to true once the
            // tap arrives.
            popup.IsBusy = false;
            bool touched = false;

            // The click only sets a captured local, which the loop below polls once per frame.
            popup.UI.TouchRegion.onClick.Add(new EventDelegate(() =>
            {
                touched = true;
            }));

            while (touched == false)
            {
                yield return null;
            }
            // After the tap, the region is hidden and its handlers are cleared, so a later tap
            // cannot reach the closure of this finished step.
            popup.IsBusy = true;
            AudioController.Play(AudioNames.Popup.CommonButton);
            popup.UI.TouchRegion.gameObject.SetActive(false);
            popup.UI.TouchRegion.onClick.Clear();

            popup.HideTouchIcon();
        }

        /// <summary>
        /// Arguments, in order: prefab name, atlas file, background tint as a hex string for
        /// StringHelper.HexToColor, width, height, vertical offset, and an optional arrow offset
        /// that defaults to 0. The first six are read without their own length checks, so a missing
        /// one is logged and read as an empty string or -1.
        /// </summary>
        private IEnumerator LoadTutorialText(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string prefabName = _parseString(command, 0);
            string atlasFile = _parseString(command, 1);
            Color bgTintColor = StringHelper.HexToColor(_parseString(command, 2));

            int bgWidth = _parseInteger(command, 3);
            int bgHeight = _parseInteger(command, 4);

            int offsetY = _parseInteger(command, 5);
            int arrowOffsetY = 0;

            if (command.Arguments.Length > 6)
            {
                arrowOffsetY = _parseInteger(command, 6);
            }

            popup.LoadText(prefabName, atlasFile, bgTintColor, bgWidth, bgHeight, offsetY, arrowOffsetY);

            yield break;
        }

        /// <summary>
        /// Arguments: id, text key, position vector, optional sound and optional background fade
        /// time. ShowText takes the fade time second, ahead of the key.
        /// </summary>
        private IEnumerator ShowTutorialText(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            string key = _parseString(command, 1);

            Vector3 pos = _parseVector3(command, 2);
            string sound = null;

            if (command.Arguments.Length > 3)
            {
                sound = _parseString(command, 3);
            }

            int bgFadeTime = 0;
            if (command.Arguments.Length > 4)
            {
                bgFadeTime = _parseInteger(command, 4);
            }

            popup.ShowText(id, bgFadeTime, key, pos, sound);

            yield break;
        }

        /// <summary>
        /// Waits on the enumerator returned by the popup, then hides the dialog, which also stops a
        /// tutorial simulation that is still playing.
        /// </summary>
        private IEnumerator WaitUntilTouchDialogSkip(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            yield return popup.WaitUntilTouchDialogSkip();

            HideDialog();
        }

        /// <summary>
        /// With a first argument above 0, this is a plain timed wait of that many seconds that
        /// changes nothing else; WaitUntilTouchRegion 2 waits 2 seconds. With no arguments, 0 or
        /// unparsable text, it turns stage input off and waits for a tap on the touch region. It
        /// then hides the dialog and stage cutout and releases cut-out blocks. Stage input is not
        /// turned back on here.
        /// </summary>
        private IEnumerator WaitUntilTouchRegion(ExecuteCommand command)
        {
            if (command.Arguments != null && 0 < command.Arguments.Length &&
                0 < _parseFloat(command, 0))
            {
                yield return new WaitForSeconds(_parseFloat(command, 0));
                yield break;
            }

            if (linkedStage != null)
            {
                linkedStage.inputEnabled = false;
            }

            TutorialPopup popup = TutorialPopup.Object;

            // Wait for touch skip
            popup.UI.TouchRegion.onClick.Clear();
            popup.UI.TouchRegion.gameObject.SetActive(true);
            popup.IsBusy = false;
            bool touched = false;

            popup.UI.TouchRegion.onClick.Add(new EventDelegate(() =>
            {
                touched = true;
            }));

            while (touched == false)
            {
                yield return null;
            }
            popup.IsBusy = true;
            AudioController.Play(AudioNames.Popup.CommonButton);
            popup.UI.TouchRegion.gameObject.SetActive(false);
            popup.UI.TouchRegion.onClick.Clear();
            HideDialog();

            if (linkedStage != null)
            {
                linkedStage.InGameUI.HideTutorialCutout();
            }

            ReleaseCutoutBlocks();
        }

        /// <summary>
        /// Arguments: id, then an optional fade time that defaults to 0.
        /// </summary>
        private IEnumerator HideTutorialText(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            int bgFadeTime = 0;

            if (command.Arguments.Length > 1)
            {
                bgFadeTime = _parseInteger(command, 1);
            }

            popup.HideText(id, bgFadeTime);

            yield break;
        }

        /// <summary>
        /// Arguments: id, then an optional fade time. The false passed to LoadImage is the same for
        /// every script call.
        /// </summary>
        private IEnumerator LoadTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            int bgFadeTime = 0;

            if (command.Arguments.Length > 1)
            {
                bgFadeTime = _parseInteger(command, 1);
            }

            popup.LoadImage(id, false, bgFadeTime);

            yield break;
        }

        /// <summary>
        /// Arguments: id, block x, block y and an optional fade time. The image is placed at the
        /// world position of the stage block at those coordinates. When no block is found, the
        /// error is logged and nothing is shown.
        /// </summary>
        private IEnumerator ShowTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            int blockX = _parseInteger(command, 1);
            int blockY = _parseInteger(command, 2);

            int fadeTime = 0;
            if (command.Arguments.Length > 3)
            {
                fadeTime = _parseInteger(command, 3);
            }

            BaseHold block = linkedStage.GetBaseHold(blockX, blockY, false);
            if (null == block)
            {
                Logger.LogError("[MomoScript/TutorialImage]not found block - " + blockX + ", " + blockY);
                yield break;
            }

            popup.ShowImage(id, fadeTime, block.transform.position);

            yield break;
        }

        /// <summary>
        /// Works like ShowTutorialImage but takes a position vector directly instead of block
        /// coordinates, so it needs no linked stage. An optional sound and fade time follow the
        /// position.
        /// </summary>
        private IEnumerator ShowLobbyTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            Vector3 targetPos = _parseVector3(command, 1);

            string sound = null;
            if (command.Arguments.Length > 2)
            {
                sound = _parseString(command, 2);
            }

            int fadeTime = 0;
            if (command.Arguments.Length > 3)
            {
                fadeTime = _parseInteger(command, 3);
            }

            popup.ShowImage(id, fadeTime, targetPos, sound);

            yield break;
        }

        /// <summary>
        /// Arguments: id, a distance vector, then an optional duration in milliseconds that
        /// defaults to 0.
        /// </summary>
        private IEnumerator TranslateTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            Vector3 distance = _parseVector3(command, 1);

            int durationMilliseconds = 0;
            if (command.Arguments.Length > 2)
            {
                durationMilliseconds = _parseInteger(command, 2);
            }

            popup.TranslateImage(id, distance, durationMilliseconds);

            yield break;
        }

        /// <summary>
        /// Arguments: id, degrees, a direction integer and an optional duration. Any direction
        /// value above 0 means clockwise. Zero, negative values and unparsable text (read as -1)
        /// give clockwise false.
        /// </summary>
        private IEnumerator RotateTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            float degree = _parseFloat(command, 1);
            bool clockwise = _parseInteger(command, 2) > 0;

            int durationMilliseconds = 0;
            if (command.Arguments.Length > 3)
            {
                durationMilliseconds = _parseInteger(command, 3);
            }

            popup.RotateImage(id, degree, clockwise, durationMilliseconds);

            yield break;
        }

        /// <summary>
        /// Arguments: id, a scale factor as a float, then an optional duration in milliseconds.
        /// </summary>
        private IEnumerator ScaleTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            float scaleFactor = _parseFloat(command, 1);

            int durationMilliseconds = 0;
            if (command.Arguments.Length > 2)
            {
                durationMilliseconds = _parseInteger(command, 2);
            }

            popup.ScaleImage(id, scaleFactor, durationMilliseconds);

            yield break;
        }

        /// <summary>
        /// Arguments: id, a time as a float, a target position vector, then an optional duration in
        /// milliseconds. Both the time and the duration are passed on to LobbyTweenMoveImage.
        /// </summary>
        private IEnumerator MoveLobbyTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            float time = _parseFloat(command, 1);
            Vector3 targetPos = _parseVector3(command, 2);

            int durationMilliseconds = 0;
            if (command.Arguments.Length > 3)
            {
                durationMilliseconds = _parseInteger(command, 3);
            }

            popup.LobbyTweenMoveImage(id, time, targetPos, durationMilliseconds);

            yield break;
        }

        /// <summary>
        /// Arguments: id, then an optional fade time that defaults to 0.
        /// </summary>
        private IEnumerator HideTutorialImage(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            string id = _parseString(command, 0);
            int fadeTime = 0;

            if (command.Arguments.Length > 1)
            {
                fadeTime = _parseInteger(command, 1);
            }

            popup.HideImage(id, fadeTime);

            yield break;
        }

        /// <summary>
        /// Hands control to the player for one swap. It first waits until no popup other than the
        /// tutorial one is active. It registers for OnBlockSwapComplete before turning input on, so
        /// a swap that completes right away is still seen. While it waits, stage buttons are
        /// disabled and the popup is not busy.
        /// </summary>
        private IEnumerator WaitUntilBlockSwap(ExecuteCommand command)
        {
            while (PopupManager.Instance.IsPopupActiveExcludeTutorial())
            {
                yield return null;
            }

            bool waiting = true;

            var canceller =
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockSwapComplete, () =>
                {
                    waiting = false;
                });

            linkedStage.inputEnabled = true;
            linkedStage.InGameUI.DisableAllButtons();
            TutorialPopup.Object.IsBusy = false;

            while (waiting)
            {
                yield return null;
            }

            // Afterwards input goes off again and the receiver is removed through the returned
            // canceller. The only-moving marks, cut-out blocks and finger set up by SetBlockSwap
            // and SetBlockCutout are then cleared.
            linkedStage.inputEnabled = false;

            canceller();
            HideDialog();

            linkedStage.ClearJewelsFromOnlyMovingState();
            ReleaseCutoutBlocks();
            TutorialPopup.Object.HideFinger(0);

            TutorialPopup.Object.IsBusy = true;
        }

        /// <summary>
        /// Works like WaitUntilBlockSwap but waits for OnClickBlockByInGameItem. It does not first
        /// wait for other popups, and it leaves cut-out blocks in place.
        /// </summary>
        public IEnumerator WaitUntilBlockClick(ExecuteCommand command)
        {
            bool waiting = true;

            var canceller =
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClickBlockByInGameItem, () =>
                {
                    waiting = false;
                });

            linkedStage.inputEnabled = true;
            linkedStage.InGameUI.DisableAllButtons();
            TutorialPopup.Object.IsBusy = false;

            while (waiting)
            {
                yield return null;
            }

            linkedStage.inputEnabled = false;

            canceller();
            HideDialog();

            linkedStage.ClearJewelsFromOnlyMovingState();
            TutorialPopup.Object.HideFinger(0);

            TutorialPopup.Object.IsBusy = true;
        }

        /// <summary>
        /// Keeps the popup busy until OnTurnEnd arrives. Unlike the swap and click waits, it
        /// changes neither stage input nor buttons.
        /// </summary>
        private IEnumerator WaitUntilNextTurn(ExecuteCommand command)
        {
            TutorialPopup.Object.IsBusy = true;
            bool waiting = true;

            var canceller =
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnTurnEnd, () =>
                {
                    waiting = false;
                });

            while (waiting)
            {
                yield return null;
            }

            canceller();
        }

        /// <summary>
        /// Registered as Curtain. Arguments: a show flag as an integer, where a value above 0 shows
        /// the curtain, then an optional curtain index that is cast to eCurtainType and defaults to
        /// 0. The last argument to ToggleCurtain is always 1.0.
        /// </summary>
        private IEnumerator TK2DCurtain(ExecuteCommand command)
        {
            bool exist = false;
            if (_parseInteger(command, 0) > 0)
            {
                exist = true;
            }

            int curtainIndex = 0;
            if (command.Arguments.Length > 1)
            {
                curtainIndex = _parseInteger(command, 1);
                // For example, an index of 12 becomes 8, while 3 stays 3.
                curtainIndex = Mathf.Min(8, curtainIndex); // 범위 안벗어나게 보정
            }

            eCurtainType curtainType = (eCurtainType)curtainIndex;
            linkedStage.InGameUI.ToggleCurtain(curtainType, exist, 1.0f, null);

            yield break;
        }

        /// <summary>
        /// Arguments: block x, block y, then an optional finger rotation. Marks only that block's
        /// jewel as movable and points the finger at the block's screen position, computed with the
        /// in-game camera. A missing block ends the step with only the lookup error logged.
        /// </summary>
        private IEnumerator SetBlockClick(ExecuteCommand command)
        {
            BaseHold block = _parseBaseHold(command, 0);
            if (null == block)
            {
                yield break;
            }

            linkedStage.ClearJewelsFromOnlyMovingState();
            linkedStage.MarkJewelToTheOnlyMoving(block);

            int fingerRotation = 0;
            if (command.Arguments.Length > 2)
            {
                fingerRotation = _parseInteger(command, 2);
            }

            Vector3 blockScreenPos = linkedStage.InGameUI.InGameCamera.WorldToScreenPoint(block.transform.position);
            TutorialPopup.Object.SetFingerFromScreenPos(blockScreenPos, Vector3.zero, fingerRotation);
        }

        /// <summary>
        /// Arguments: x and y of block A, x and y of block B, then an optional finger rotation.
        /// Both blocks are marked as the only movable jewels, and the finger drags from A to B;
        /// SetBlockSwap 3, 4, 3, 5 marks (3,4) and (3,5). If either block is missing, nothing
        /// changes.
        /// </summary>
        private IEnumerator SetBlockSwap(ExecuteCommand command)
        {
            BaseHold blockA = _parseBaseHold(command, 0, 1);
            BaseHold blockB = _parseBaseHold(command, 2, 3);
            if (null == blockA || null == blockB)
            {
                yield break;
            }

            linkedStage.ClearJewelsFromOnlyMovingState();
            linkedStage.MarkJewelToTheOnlyMoving(blockA);
            linkedStage.MarkJewelToTheOnlyMoving(blockB);

            int fingerRotation = 0;
            if (command.Arguments.Length > 4)
            {
                fingerRotation = _parseInteger(command, 4);
            }

            Vector3 blockAScreenPos = linkedStage.InGameUI.InGameCamera.WorldToScreenPoint(blockA.transform.position);
            Vector3 blockBScreenPos = linkedStage.InGameUI.InGameCamera.WorldToScreenPoint(blockB.transform.position);
            TutorialPopup.Object.SetFingerDragFromScreenPos(blockAScreenPos, blockBScreenPos, Vector3.zero, fingerRotation);
        }

        /// <summary>
        /// Adds one block to the only-moving set without clearing earlier marks, unlike
        /// SetBlockClick and SetBlockSwap.
        /// </summary>
        private IEnumerator SetJewelToTheOnlyMoving(ExecuteCommand command)
        {
            BaseHold block = _parseBaseHold(command, 0, 1);

            if (null == block)
            {
                yield break;
            }

            linkedStage.MarkJewelToTheOnlyMoving(block);
        }

        private IEnumerator ClearOnlyMovingJewels(ExecuteCommand command)
        {
            linkedStage.ClearJewelsFromOnlyMovingState();
            yield break;
        }

        /// <summary>
        /// Arguments: x, y and a drawing order. Reads the jewel through the stage indexer and
        /// applies the order to its base hold together with its attachments. RevertBlockImageOrders
        /// restores the default order for all blocks.
        /// </summary>
        private IEnumerator SetBlockImageOrder(ExecuteCommand command)
        {
            Jewel jewel = _parseJewel(command, 0, 1);
            int order = _parseInteger(command, 2);

            if (null == jewel)
            {
                yield break;
            }

            jewel.basehold.SetJewelSpriteDrawingOrderWithAttachments(order);
        }

        /// <summary>
        /// Arguments: x, y. Cuts the block out and records it in cutOutBlocks so that a later
        /// release can revert it. A block already in the set is left alone.
        /// </summary>
        private IEnumerator SetBlockCutout(ExecuteCommand command)
        {
            BaseHold block = _parseBaseHold(command, 0, 1);

            if (null == block)
            {
                yield break;
            }

            if (cutOutBlocks.Contains(block) == false)
            {
                cutOutBlocks.Add(block);
                block.BlocksCutout(true);
            }
        }

        private void ApplyCutoutBlocks()
        {
            foreach(BaseHold block in cutOutBlocks)
            {
                block.BlocksCutout(true);
            }
        }

        /// <summary>
        /// Reverts every recorded cutout and empties the set, so a second call in a row does
        /// nothing.
        /// </summary>
        private void ReleaseCutoutBlocks()
        {
            if (cutOutBlocks.Count <= 0)
            {
                return;
            }

            foreach (BaseHold block in cutOutBlocks)
            {
                block.BlocksCutout(false);
            }

            cutOutBlocks.Clear();
        }

        /// <summary>
        /// Argument 0 must be exactly the lowercase text true to cut out; anything else, including
        /// True, releases all cut-out blocks. With true, optional argument 1 names a prefab, and
        /// optional argument 2 is a detail value passed to each BlocksCutout call.
        /// </summary>
        private IEnumerator BlocksCutoutAll(ExecuteCommand command)
        {
            string value = _parseString(command, 0);
            bool cutout = value == "true";

            if (cutout == false)
            {
                ReleaseCutoutBlocks();
            }
            else
            {
                string prefabName = string.Empty;
                if (command.Arguments.Length > 1)
                {
                    prefabName = _parseString(command, 1);
                }

                string detailedValue = string.Empty;
                if (command.Arguments.Length > 2)
                {
                    detailedValue = _parseString(command, 2);
                }

                // The predicate handed to ForeachBaseHold. With no prefab name, or with the name
                // Jewel, it is true for holds whose isMap is false. With any other name, it is
                // true for holds that do not contain an object of that name.
                Func<BaseHold, bool> check = null;
                if (!prefabName.IsNullOrEmpty())
                {
                    if (0 == prefabName.CompareTo("Jewel"))
                    {
                        check = (bh) => !bh.isMap;
                    }
                    else
                    {
                        check = (bh) => !bh.ContainObject(prefabName);
                    }
                }
                else
                {
                    check = (bh) => !bh.isMap;
                }

                // Each block visited is added to cutOutBlocks, so ReleaseCutoutBlocks reverts
                // these along with blocks added singly by SetBlockCutout.
                linkedStage.ForeachBaseHold(block =>
                {
                    block.BlocksCutout(true, detailedValue);
                    if (cutOutBlocks.Contains(block) == false)
                    {
                        cutOutBlocks.Add(block);
                    }
                }, check);
            }
            yield break;
        }

        /// <summary>
        /// Argument: an integer. A value above 0 turns stage input on, while 0, negative values or
        /// unparsable text turn it off.
        /// </summary>
        private IEnumerator SetStageInput(ExecuteCommand command)
        {
            bool exist = false;
            if (_parseInteger(command, 0) > 0)
            {
                exist = true;
            }
            linkedStage.inputEnabled = exist;
            yield break;
        }

        private IEnumerator RevertBlockImageOrders(ExecuteCommand command)
        {
            linkedStage.SetDefaultDrawingOrderToAllBlocks();
            yield break;
        }

        /// <summary>
        /// Arguments: a count, then a Category member name. Enum.Parse is case-sensitive and throws
        /// ArgumentException for a name that is not a member.
        /// </summary>
        private IEnumerator ReserveBlockColor(ExecuteCommand command)
        {
            int reservedCount = _parseInteger(command, 0);
            Category reservedColor = (Category)Enum.Parse(typeof(Category), _parseString(command, 1));
            linkedStage.ReserveBlockColor(reservedCount, reservedColor);
            yield break;
        }

        private IEnumerator ReserveContinueWithoutCost(ExecuteCommand command)
        {
            linkedStage.ReserveContinueWithoutCost = true;
            yield break;
        }

        /// <summary>
        /// The argument is read with bool.Parse, so true or false in any letter case is accepted.
        /// Anything else is logged and sets false.
        /// </summary>
        private IEnumerator SetSkippedState(ExecuteCommand command)
        {
            bool exist = _parseBoolean(command, 0);
            TutorialPopup.Object.IsSkiped = exist;
            yield break;
        }
        
        /// <summary>
        /// Argument: the booster type as an integer. It acts only while the game start popup is
        /// open, passing a fixed 0.2 to the controller; otherwise the step does nothing.
        /// </summary>
        private IEnumerator BoosterItemOpen(ExecuteCommand command)
        {
            int type = _parseInteger(command, 0);

            if (PopupManager.Instance.IsOpenedPopup("GameStartPopupController"))
            {
                PopupManager.Instance.GetController<GameStartPopupController>("GameStartPopupController", controller =>
                {
                    controller.BoosterItemOpen(type, 0.2f);
                });
            }

            yield break;
        }

        /// <summary>
        /// Applies the same open-popup check as BoosterItemOpen, but passes no extra value.
        /// </summary>
        private IEnumerator BoosterItemClose(ExecuteCommand command)
        {
            int type = _parseInteger(command, 0);

            if (PopupManager.Instance.IsOpenedPopup("GameStartPopupController"))
            {
                PopupManager.Instance.GetController<GameStartPopupController>("GameStartPopupController", controller =>
                {
                    controller.BoosterItemClose(type);
                });
            }

            yield break;
        }

        /// <summary>
        /// Argument: the simulation type. Activates the simulation dialog and has the stage UI load
        /// that type; PlayTutorialInGameSimulationDialog with the same type then plays it.
        /// </summary>
        private IEnumerator ReadyTutorialInGameSimulationDialog(ExecuteCommand command)
        {
            int type = _parseInteger(command, 0);

            TutorialPopup popup = TutorialPopup.Object;
            popup.ActivateInGameSimulationDialog();
            linkedStage.InGameUI.LoadTutorialSimulation(type);

            yield break;
        }

        /// <summary>
        /// The simulation starts only from the OpenDialog callback. Each frame the stage reports is
        /// forwarded to the dialog, and OnceComplete is called when a pass ends.
        /// </summary>
        private IEnumerator PlayTutorialInGameSimulationDialog(ExecuteCommand command)
        {
            int type = _parseInteger(command, 0);

            TutorialPopup popup = TutorialPopup.Object;
            popup.OpenDialog(() =>
            {
                linkedStage.InGameUI.PlayTutorialSimulation(type, frame =>
                {
                    popup.inGameSimulationDialog.UpdateFrame(frame);
                }, () =>
                {
                    popup.inGameSimulationDialog.OnceComplete();
                });
            });

            yield break;
        }

        private IEnumerator ReadyTutorialImageDialog(ExecuteCommand command)
        {
            string imageName = _parseString(command, 0);

            TutorialPopup popup = TutorialPopup.Object;
            popup.ActivateImageDialog(imageName);

            yield break;
        }

        private IEnumerator SendAnalyticsLog(ExecuteCommand command)
        {
            yield break;
        }

        /// <summary>
        /// Argument 0 must be exactly the text true to dim; any other text undims. Applies to every
        /// base hold the stage collects.
        /// </summary>
        private IEnumerator DimBlocks(ExecuteCommand command)
        {
            bool exist = false;
            string value = _parseString(command, 0);

            if (value == "true")
            {
                exist = true;
            }

            List<BaseHold> blocks = linkedStage.CollectBaseHold();
            blocks.ForEach(block =>
            {
                block.Dim(exist);
            });

            yield break;
        }

        /// <summary>
        /// Registered as SortOrder. Uses _tryParseInt, so a bad value leaves the sorting order
        /// unchanged instead of writing -1.
        /// </summary>
        private IEnumerator SetSortOrder(ExecuteCommand cmd)
        {
            int sortOrder;
            if (_tryParseInt(cmd, out sortOrder))
                TutorialPopup.Object.SortingOrder = sortOrder;
            yield break;
        }

        /// <summary>
        /// The argument is a delta added to the current depth only when it is above 0. Depth 50
        /// with 10 becomes 60, while 0, negative values or unparsable text (read as -1) leave the
        /// depth as it is.
        /// </summary>
        private IEnumerator SetPopupDepth(ExecuteCommand cmd)
        {
            int delta = _parseInteger(cmd, 0);
            if (delta > 0)
            {
                TutorialPopup.Object.Depth = TutorialPopup.Object.Depth + delta;
            }
            yield break;
        }

        /// <summary>
        /// The parse helpers share one rule. A null argument array, or an index past its end, logs
        /// an indexing error and returns a default, and bad text logs a parsing error and returns
        /// the same default. Here the default is false, and bool.Parse accepts true or false in any
        /// letter case.
        /// </summary>
        private bool _parseBoolean(ExecuteCommand command, int index = 0)
        {
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return false;
            }

            bool arg = false;
            try
            {
                arg = bool.Parse(command.Arguments[index]);
            }
            catch
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument parsing error", command.CommandName));
                return false;
            }
            return arg;
        }

        /// <summary>
        /// Unlike _parseInteger, it reports failure through its return value instead of a sentinel,
        /// and only the index check is logged. arg is 0 on any failure.
        /// </summary>
        private bool _tryParseInt(ExecuteCommand command, out int arg, int index = 0)
        {
            arg = 0;
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return false;
            }
            return int.TryParse(command.Arguments[index], out arg);
        }

        /// <summary>
        /// Returns -1 for a missing or bad argument, so callers that test for a value above 0 treat
        /// both as off. int.Parse rejects decimals such as 1.5 and values outside the int range.
        /// </summary>
        private int _parseInteger(ExecuteCommand command, int index = 0)
        {
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return -1;
            }

            int arg = -1;
            try
            {
                arg = int.Parse(command.Arguments[index]);
            }
            catch
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument parsing error", command.CommandName));
                return -1;
            }
            return arg;
        }
        /// <summary>
        /// Returns 0 for a missing or bad argument. float.Parse without a format provider follows
        /// the current culture, so the decimal separator in the script has to match it.
        /// </summary>
        private float _parseFloat(ExecuteCommand command, int index = 0)
        {
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return 0.0f;
            }

            float arg = 0.0f;
            try
            {
                arg = float.Parse(command.Arguments[index]);
            }
            catch
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument parsing error", command.CommandName));
                return 0.0f;
            }
            return arg;
        }

        /// <summary>
        /// Returns the token as ParseCommand stored it, already trimmed, or an empty string when it
        /// is missing.
        /// </summary>
        private string _parseString(ExecuteCommand command, int index = 0)
        {
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return string.Empty;
            }
            return command.Arguments[index];
        }

        /// <summary>
        /// Parentheses are dropped and the rest is split on colons, so (1.5:2:0) gives x 1.5, y 2
        /// and z 0. Parsing stops at the first bad or missing part but keeps the parts set so far,
        /// so (3:4) logs an error and yields x 3, y 4, z 0. The colon separator keeps a vector from
        /// clashing with the commas between arguments.
        /// </summary>
        private Vector3 _parseVector3(ExecuteCommand command, int index = 0)
        {
            if (null == command.Arguments || index >= command.Arguments.Length)
            {
                Debug.LogError(string.Format("[MomoScript/{0}]argument indexing error", command.CommandName));
                return Vector3.zero;
            }

            //P.S. argument format : ( X:Y:Z )
            string arg = command.Arguments[index].Replace("(", string.Empty);
            arg = arg.Replace(")", string.Empty);
            string[] tokens = arg.Split(':');

            Vector3 parsedValue = Vector3.zero;
            try
            {
                parsedValue.x = float.Parse(tokens[0]);
                parsedValue.y = float.Parse(tokens[1]);
                parsedValue.z = float.Parse(tokens[2]);
            }
            catch
            {
                Debug.LogError(string.Format("[MomoScript/{0}]Vector3 string parsing error - ", command.CommandName) + arg);
            }
            return parsedValue;
        }

        /// <summary>
        /// Reads coordinates from two argument positions, 0 and 1 by default, and fetches the jewel
        /// through the stage indexer. A null result is logged with its coordinates and returned as
        /// it is.
        /// </summary>
        private Jewel _parseJewel(ExecuteCommand command, int index_coordX = 0, int index_coordY = 1)
        {
            int coordX = _parseInteger(command, index_coordX);
            int coordY = _parseInteger(command, index_coordY);

            Jewel jewelToParse = linkedStage[coordX, coordY];
            if (null == jewelToParse)
            {
                Logger.LogError(string.Format("[MomoScript/{0}]not found block - ( {1}, {2} )", command.CommandName, coordX, coordY));
            }

            return jewelToParse;
        }

        /// <summary>
        /// Works like _parseJewel but returns the base hold from GetBaseHold, passing true as its
        /// third argument. Unparsable coordinates arrive as -1 and are looked up like any other
        /// value.
        /// </summary>
        private BaseHold _parseBaseHold(ExecuteCommand command, int index_coordX = 0, int index_coordY = 1)
        {
            int coordX = _parseInteger(command, index_coordX);
            int coordY = _parseInteger(command, index_coordY);

            BaseHold baseHoldToParse = linkedStage.GetBaseHold(coordX, coordY, true);
            if (null == baseHoldToParse)
            {
                Logger.LogError(string.Format("[MomoScript/{0}]not found block - ( {1}, {2} )", command.CommandName, coordX, coordY));
            }

            return baseHoldToParse;
        }

        /// <summary>
        /// When popupnameIndex is above 0, the popup named at that index must have a controller, or
        /// null is returned before any target lookup. The target index is then read from
        /// objectTargetIndex and looked up in tutorialCutoutTargets, and an unknown index also
        /// returns null.
        /// </summary>
        private TutorialCutoutUIInfo.Target _parseCutoutTarget(ExecuteCommand command, int objectTargetIndex, int popupnameIndex = -1)
        {
            if (popupnameIndex > 0)
            {
                string currentPopupName = _parseString(command, popupnameIndex);
                if (null == PopupManager.Instance.GetController<PopupController>(currentPopupName, null))
                    return null;
            }

            int targetindex = _parseInteger(command, objectTargetIndex);
            if (tutorialCutoutTargets.ContainsKey(targetindex))
            {
                return tutorialCutoutTargets[targetindex];
            }

            return null;
        }

        /// <summary>
        /// Argument: an anchor. Opens the in-game help popup and binds it to the linked stage with
        /// that anchor once the controller is ready. It does not wait for the popup to close.
        /// </summary>
        private IEnumerator TutorialHelpPopup(ExecuteCommand command)
        {
            int anchor = _parseInteger(command, 0);

            PopupManager.Instance.OpenPopup<InGameHelpPopupController>("InGameHelpPopupController", 
                inGameHelpPopup => {
                    inGameHelpPopup.Bind(linkedStage, anchor);
                });

            yield break;
        }

        /// <summary>
        /// Uses the waiting field instead of a local, because OnCloseHelpPopup is a separate
        /// method. The receiver is registered before the 0.25 second delay, so a close during the
        /// delay still counts. Since the flag is shared, only one such wait can be tracked at a
        /// time.
        /// </summary>
        private IEnumerator WaitUntilTutorialHelpPopup(ExecuteCommand command)
        {
            waiting = true;

            var canceller =
                NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClosePopup, OnCloseHelpPopup);

            yield return new WaitForSeconds(0.25f);

            while (waiting)
            {
                yield return null;
            }

            canceller();
        }

        /// <summary>
        /// Clears waiting only for an OnClosePopup whose first argument is the HelpPopup type;
        /// other popups closing are ignored.
        /// </summary>
        public void OnCloseHelpPopup(NotiCenter.eNotification eventName, object[] arguments)
        {
            if (eventName == NotiCenter.eNotification.OnClosePopup)
            {
                eInGamePopupType type = (eInGamePopupType)arguments[0];

                if (type == eInGamePopupType.HelpPopup)
                {
                    waiting = false;
                }
            }
        }

        /// <summary>
        /// The argument is read with bool.Parse, and a bad value counts as false, which disables
        /// all buttons.
        /// </summary>
        private IEnumerator EnableInGameButtons(ExecuteCommand command)
        {
            bool exist = _parseBoolean(command, 0);

            if (exist)
            {
                linkedStage.InGameUI.EnableAllButtons();
            }
            else
            {
                linkedStage.InGameUI.DisableAllButtons();
            }

            yield break;
        }

        /// <summary>
        /// Argument: the name of a NotiCenter.eNotification member, matched case-sensitively by
        /// Enum.Parse. WaitUntilNoti OnTurnEnd behaves like WaitUntilNextTurn without setting the
        /// busy flag.
        /// </summary>
        public IEnumerator WaitUntilNoti(ExecuteCommand command)
        {
            bool waiting = true;

            string stringValue = _parseString(command, 0);
            NotiCenter.eNotification notification = (NotiCenter.eNotification)Enum.Parse(typeof(NotiCenter.eNotification), stringValue);

            var canceller =
                NotiCenter.Instance.RegisterReceiver(notification, () =>
                {
                    waiting = false;
                });

            while (waiting)
            {
                yield return null;
            }

            canceller();
        }

        private IEnumerator EmptyCommand(ExecuteCommand command)
        {
            yield break;
        }

        /// <summary>
        /// The argument is read with bool.Parse and passed straight to TutorialPopup.Hide.
        /// </summary>
        private IEnumerator HideTutorialPopup(ExecuteCommand command)
        {
            bool exist = _parseBoolean(command, 0);
            TutorialPopup.Hide(exist);
            yield break;
        }

        /// <summary>
        /// Shows the popup without any stage UI, the same way StartLobbyTutorial does.
        /// </summary>
        private IEnumerator StartOutGameTutorial(ExecuteCommand command)
        {
            TutorialPopup.Show();
            yield break;
        }

        /// <summary>
        /// Arguments: a target index, then an optional popup name that must have a controller. The
        /// cutout is placed at the target's position with 100 added to each size, so a 200 by 80
        /// target gets a 300 by 180 square.
        /// </summary>
        private IEnumerator CutoutRegion(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            TutorialCutoutUIInfo.Target tutorialinfo;
            if (2 > command.Arguments.Length)
                tutorialinfo = _parseCutoutTarget(command, 0);
            else
                tutorialinfo = _parseCutoutTarget(command, 0, 1);

            if (tutorialinfo != null)
            {
                popup.SetCutoutSqure(tutorialinfo.transform.position, tutorialinfo.width + 100, tutorialinfo.height + 100);
            }
            else
            {
                Logger.LogError("[MomoScript/CutoutRegion]parsing error");
            }

            yield break;
        }

        /// <summary>
        /// Takes the same arguments as CutoutRegion. Turns the cutout into the touch region, points
        /// the finger at it and hides the general touch region. It then waits for a tap inside the
        /// cutout, and that tap also runs the popup's OnCutoutTouched.
        /// </summary>
        private IEnumerator TouchCutoutRegion(ExecuteCommand command)
        {
            TutorialPopup popup = TutorialPopup.Object;

            TutorialCutoutUIInfo.Target tutorialinfo;
            if (2 > command.Arguments.Length)
                tutorialinfo = _parseCutoutTarget(command, 0);
            else
                tutorialinfo = _parseCutoutTarget(command, 0, 1);

            if (tutorialinfo != null)
            {
                popup.SetCutoutTouchRegion(tutorialinfo);
                popup.SetFinger(tutorialinfo.transform.position);
            }
            else
            {
                Logger.LogError("[MomoScript/TouchCutoutRegion]parsing error");
                yield break;
            }

            popup.UI.TouchRegion.gameObject.SetActive(false);

            popup.HideTouchIcon();

            popup.UI.CutoutTouchRegion.onClick.Clear();

            bool touched = false;

            popup.UI.CutoutTouchRegion.onClick.Add(new EventDelegate(() =>
            {
                popup.OnCutoutTouched();
                touched = true;
            }));
            
            while (touched == false)
            {
                yield return null;
            }

            // Afterwards the general touch region and the blinking icon come back for the next
            // talk or touch wait.
            popup.UI.CutoutTouchRegion.onClick.Clear();
            popup.UI.TouchRegion.gameObject.SetActive(true);
            popup.BlinkTouchIcon();
            yield break;
        }

        /// <summary>
        /// Argument: a popup name. If no controller is found, the old targets stay. If one is
        /// found, the targets are cleared and, when the controller has cutout info, replaced by the
        /// targets for linkedTutorialId.
        /// </summary>
        private IEnumerator LinkTutorialCutOutTargetInPopup(ExecuteCommand command)
        {
            string popupname = _parseString(command, 0);
            PopupController targetController = PopupManager.Instance.GetController<PopupController>(popupname, null);
            if (targetController != null)
            {
                if(tutorialCutoutTargets != null)
                    tutorialCutoutTargets.Clear();
                if(targetController.TutorialCutoutInfo != null)
                    tutorialCutoutTargets = targetController.TutorialCutoutInfo.GetTargetDatas(linkedTutorialId);
            }
            yield break;
        }

        /// <summary>
        /// Always clears the targets first, then loads the lobby scene's targets for
        /// linkedTutorialId when the scene and its cutout info exist.
        /// </summary>
        private IEnumerator LinkTutorialCutOutTargetInLobby(ExecuteCommand command)
        {
            if (tutorialCutoutTargets != null)
                tutorialCutoutTargets.Clear();
            LobbySceneHandler targetScene = DorroRa.Scene.SceneController.Lobby;
            if (targetScene != null && targetScene.TutorialCutoutInfo != null)
                tutorialCutoutTargets = targetScene.TutorialCutoutInfo.GetTargetDatas(linkedTutorialId);
            yield break;
        }
        
        /// <summary>
        /// Ends at once when the diary popup is not found or its reward state is not Reward.
        /// Otherwise it waits until the star view calls tutorialEvent, then removes that hook.
        /// </summary>
        private IEnumerator CheckDiaryReward(ExecuteCommand command)
        {
            bool isReward = false;
            DiaryPopupController popup = PopupManager.Instance.GetController<DiaryPopupController>("DiaryPopupController", null);
            if (popup == null)
            {
                yield break;
            }
            popup.StarViewController.tutorialEvent = () =>
            {
                isReward = true;
            };
            if(popup.StarViewController.RewardState != DorroRa.ItemRewardState.Reward)
            {
                isReward = true;
            }
            while (isReward == false)
            {
                yield return null;
            }

            popup.StarViewController.tutorialEvent = null;
            yield break;
        }

        /// <summary>
        /// Opens nothing itself. It polls every frame until the named popup is open, then until its
        /// open animation has finished, and each loop yields at least one frame even when its
        /// condition already holds.
        /// </summary>
        private IEnumerator OpenPopup(ExecuteCommand command)
        {
            string popupname = _parseString(command, 0);

            bool isOpened = false;

            while (!isOpened)
            {
                isOpened = PopupManager.Instance.IsOpenedPopup(popupname);
                yield return null;
            }

            PopupController popup = PopupManager.Instance.GetController<PopupController>(popupname, null);
            if (popup != null)
            {
                isOpened = false;
                while (!isOpened)
                {
                    isOpened = popup.IsFinishedOpenAnimation;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Calls the controller's OnClosePopup only when the named popup is open and has a
        /// controller.
        /// </summary>
        private IEnumerator ClosePopup(ExecuteCommand command)
        {
            string popupname = _parseString(command, 0);
            if (PopupManager.Instance.IsOpenedPopup(popupname))
            {
                PopupController popup = PopupManager.Instance.GetController<PopupController>(popupname, null);
                if (popup != null)
                {
                    popup.OnClosePopup();
                }
            }
            yield break;
        }

        /// <summary>
        /// The argument is read with bool.Parse. Blocking and releasing use the same key, so a
        /// later false lifts the block that an earlier true set.
        /// </summary>
        private IEnumerator BlockedTouch(ExecuteCommand command)
        {
            bool blocked = _parseBoolean(command, 0);
            if (blocked)
            {
                TouchController.Instance.BlockedTouch("OpenPopupByTutorial");
            }
            else
            {
                TouchController.Instance.ReleasedTouch("OpenPopupByTutorial");
            }
            yield break;
        }

        /// <summary>
        /// Clearing first empties the list so that the Loaded guard in LoadCommands passes. The
        /// returned error text is the same as from LoadCommands.
        /// </summary>
        public string ChangeScript(string newCommandString)
        {
            Clear();
            return LoadCommands(newCommandString);
        }

        public string LoadCommands(string commandString)
        {
            if (Loaded)
            {
                return "Already Loaded";
            }

            eventCommandList = new List<EventCommand>();

            StringBuilder errorMessage = new StringBuilder(128);

            Dictionary<int, string> commandLines = CommandLines(commandString);
            List<int> lineNumbers = new List<int>(commandLines.Keys);
            // Dictionary key order is not guaranteed, so the line numbers are sorted to keep file
            // order.
            lineNumbers.Sort();

            EventCommand currentEventCommand = null;

            foreach (var line in lineNumbers)
            {
                string refinedCommand = null;
                string[] arguments = null;

                string targetCommand = commandLines[line];

                // Inside a block, every line is an execute command until END, End or end closes
                // the block. Other letter cases, such as eNd, are looked up as commands.
                if (null != currentEventCommand)
                {
                    targetCommand = targetCommand.Trim();
                    if (targetCommand == "END" || targetCommand == "end" || targetCommand == "End")
                    {
                        //End.
                        currentEventCommand = null;
                        continue;
                    }

                    var executeDelegate = GetCommandDelegate<ExecuteCommandDelegate>(targetCommand, out refinedCommand, out arguments, ExecuteCommandTable);
                    if (null == executeDelegate)
                    {
                        errorMessage.Append(ParsingErrorMessage(line, refinedCommand, "not registered as execute command set\n"));
                        continue;
                    }

                    var executeCommand = new ExecuteCommand();
                    executeCommand.Delegate = executeDelegate;
                    executeCommand.CommandName = refinedCommand;
                    executeCommand.Arguments = arguments;

                    currentEventCommand.ExecuteCommandList.Add(executeCommand);
                }
                else
                {
                    // A header that fails leaves currentEventCommand null, so the body lines after
                    // it are also tried as headers, and each is reported as not registered as an
                    // event command.
                    var eventDelegate = GetCommandDelegate<EventCommandDelegate>(targetCommand, out refinedCommand, out arguments, EventCommandTable);
                    if (null == eventDelegate)
                    {
                        errorMessage.Append(ParsingErrorMessage(line, refinedCommand, "not registered as event command set\n"));
                        continue;
                    }

                    var eventCommand = new EventCommand();
                    eventCommand.Delegate = eventDelegate;
                    eventCommand.Arguments = arguments;
                    eventCommand.CommandName = refinedCommand;

                    eventCommandList.Add(eventCommand);
                    currentEventCommand = eventCommand;
                }
            }

            return errorMessage.ToString();
        }

        /// <summary>
        /// Keys are 1-based physical line numbers, counted before blank and # lines are skipped, so
        /// error messages point at the real line. For the lines # intro, a blank line, then
        /// OnStart, the header is stored under 3.
        /// </summary>
        private Dictionary<int, string> CommandLines(string commandString)
        {
            string[] linesPerLine = commandString.Split('\n');
            var commandLines = new Dictionary<int, string>();
            if (null == linesPerLine || linesPerLine.Length <= 0)
            {
                return commandLines;
            }

            int currentLine = 0;
            foreach (string line in linesPerLine)
            {
                ++currentLine;
                string trimmedLine = line.Trim();
                if (0 == trimmedLine.Length)
                {
                    //ignore
                    continue;
                }
                // A # marks a comment only when it is the first non-blank character; a # later in
                // a line stays part of that line.
                if ('#' == trimmedLine[0])
                {
                    //ignore
                    continue;
                }
                // The line is stored without its leading whitespace only. The parser trims it later,
                // and inside a block the whole line is trimmed before the END check.
                commandLines.Add(currentLine, line.TrimStart());
            }

            return commandLines;
        }

        /// <summary>
        /// A space decides whether arguments exist: Wait 1.5 gives the name Wait with arguments
        /// [1.5], while HideMomo gives null arguments. Name and arguments must be separated by a
        /// space, because with a tab alone the whole line is looked up as one name. An empty
        /// command returns null for all three outputs.
        /// </summary>
        private T GetCommandDelegate<T>(string command, out string refinedCommand, out string[] arguments, Dictionary<string, T> targetTable = null)
        {
            if (command.Length <= 0)
            {
                refinedCommand = null;
                arguments = null;
                return default(T);
            }

            var table = targetTable;

            int argumentIndex = command.IndexOf(' ');
            if (argumentIndex >= 0)
            {
                string readCommand = command;

                arguments = ParseCommand(ref readCommand);
                refinedCommand = readCommand;

                if (!table.ContainsKey(readCommand))
                {
                    Debug.LogError("[ActScript]Unregisterd command - " + readCommand);
                    arguments = null;
                    return default(T);
                }
                return table[readCommand];
            }
            else
            {
                arguments = null;
                refinedCommand = command.Trim();

                if (!table.ContainsKey(refinedCommand))
                {
                    Debug.LogError("[ActScript]Unregisterd command - " + refinedCommand);
                    return default(T);
                }
                return table[refinedCommand];
            }
        }

        /// <summary>
        /// Splits at the first space, cuts the rest on commas and trims each token. TutorialTalk Hi
        /// there, (0:1:0), true gives TutorialTalk with the arguments Hi there, (0:1:0) and true.
        /// There is no quoting, so an argument can never contain a comma.
        /// </summary>
        private string[] ParseCommand(ref string command)
        {
            int argumentIndex = command.IndexOf(' ');
            if (argumentIndex >= 0)
            {
                var commandName = command.Substring(0, argumentIndex);
                var arguments = command.Substring(argumentIndex);
                arguments = arguments.Trim();
                var argumentTokens = arguments.Split(',');
                for (int i = 0; i < argumentTokens.Length; ++i)
                {
                    argumentTokens[i] = argumentTokens[i].Trim();
                }
                command = commandName.Trim();
                return argumentTokens;
            }
            command = command.Trim();
            return null;
        }

        /// <summary>
        /// A null name, as happens for an empty line, shows as empty in the message.
        /// </summary>
        private string ParsingErrorMessage(int lineNumber, string targetCommand, string message)
        {
            if (null == targetCommand)
            {
                targetCommand = string.Empty;
            }
            return string.Format("[ActScript/{0}/{1}]{2}", targetCommand, lineNumber, message);
        }
    }
}
