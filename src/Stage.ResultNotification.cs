/*
 * Notifies mission clear or fail as soon as it is constructed: it disables input and, on a clear,
 * records the clear turn first. The judge type is kept in a static field shared by every instance.
 * canNotify therefore returns false for a repeat of the current type until Reset sets it back to
 * None.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class ResultNotification : IEvent
    {
        static private eStageJudge _currentJudge = eStageJudge.None;
        static public void Reset()
        {
            _currentJudge = eStageJudge.None;
        }
        static public bool canNotify(eStageJudge type)
        {
            return _currentJudge != type;
        }
        public ResultNotification(Stage s, eStageJudge judgeType)
        {
            s.inputEnabled = false;
            _currentJudge = judgeType;

            if (judgeType == eStageJudge.MissionCleared)
            {
                Scoreboard.instance.SetClearTurn();
                s.NotifyMissionClear();
            }
            else
            {
                s.NotifyMissionFail(judgeType);
            }
        }

        /// <summary>
        /// Removed only when a MapInfoTool instance exists; otherwise it stays queued.
        /// </summary>
        public void Process(Stage s)
        {
            if (MapInfoTool.instance)
            {
                s.Remove(this);
            }
        }
    }
}
