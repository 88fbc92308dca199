/*
 * Waiting event that polls on each Process call until the scoreboard reports its UI update
 * finished, then removes itself and runs the stage-clear processing.
 */
using Momo;
using UnityEngine;
using static Momo.ConstantValues;

public partial class Stage
{
    public class WaitMissionCleared : IEvent
    {
        public WaitMissionCleared()
        {
            Logger.Log("WaitMissionCleared");
        }
        
        public void Process(Stage s)
        {
            if (Scoreboard.instance.FinishedUpdateUI())
            {
                s.Remove(this);
                s.ProcessStageClear();
            }
        }
    }
}
