/*
 * Disables input and removes itself, then either notifies stage clear or, when a MapInfoTool
 * instance exists, shows a success label with the remaining turns.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    class LaunchClear : IEvent
    {
        public LaunchClear() { }

        public void Process(Stage s)
        {
            s.inputEnabled = false;
            s.Remove(this);

            if (!MapInfoTool.instance)
            {
                s.NotifyStageClear();
            }
            else if (MapInfoTool.instance)
            {
                // Remaining turns are turnInitializer minus clearTurn; for example, 30 and 22 give
                // 8.
                int remainTurn = s.Data.turnInitializer - Scoreboard.instance.clearTurn;
                MapInfoTool.instance.SetDescLabel("Mission Success", "Remain Turn : " + remainTurn.ToString());
            }
        }
    }
}
