/*
 * Turn-end judgement event. It checks stage state in a fixed priority order: finished, mission
 * cleared, bombed with no turns left, bombed, then out of turns. If none of these hold, it
 * re-enables play through a chain of callbacks.
 */
using Momo;
using UnityEngine;
using static Momo.ConstantValues;

public partial class Stage
{
    public class CheckClear : IEvent
    {
        public CheckClear()
        {
        }

        public void Process(Stage s)
        {
            // For Cheet key
            if (s.controls != null && s.controls.TakeSnapshop)
            {
                s.controls.WriteSnapShot();
            }

            // The event removes itself before any branch, so it runs only once, whichever outcome
            // is chosen.
            s.Remove(this);
            if (s.isFinished)
            {
                s.ProcessStageClear();
            }
            else if (s.cleared)
            {
                s.AddFirst(new WaitMissionCleared());
            }
            else if (s.isBombed && s.turn == 0)
            {
                // A bomb with no turns left fails at once; only the bomb-only case waits through
                // the continue-popup delay.
                s.FinishMission(eStageJudge.MissionFailed_ByNoTurnAndBomb);
            }
            else if (s.isBombed)
            {
                DelegationWorker.DriveCoroutineWaitForSeconds(Times.DelaySecondsOpenContinuePopupByBomb, ()=>
                    {
                        s.FinishMission(eStageJudge.MissionFailed_ByBomb);
                    }
                );
            }
            else if (s.turn == 0)
            {
                s.FinishMission(eStageJudge.MissionFailed_ByNoTurn);
            }
            else
            {
                // _turnStart runs the longer chain: HoneyCheck, then CheckRefresh, then
                // CheckBujang. Each starts the next on completion before EnableStage runs.
                // Otherwise only CheckRefresh runs.
                if (_turnStart) 
                {
                    s.HoneyCheck(()=> 
                    { 
                        s.CheckRefresh(()=> 
                        {
                            s.CheckBujang(() => 
                            {
                                s.EnableStage();
                            });
                        });
                    });
                }
                else 
                {
                    s.CheckRefresh(s.EnableStage);
                }

                // The turn-end notification is sent right away, not after the callback chain
                // completes.
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnTurnEnd);
            }
        }
    }
}
