/*
 * Game-over event that locks input, removes itself and reports the give-up flag to the stage. When
 * a MapInfoTool instance exists, it only sets that tool's label instead.
 */
using Momo;

public partial class Stage
{
    public class GameOver : IEvent
    {
        private bool isGiveup;

        public GameOver(bool isGiveup)
        {
            this.isGiveup = isGiveup;

            if (MapInfoTool.instance)
                MapInfoTool.instance.SetDescLabel("Mission Fail", string.Empty);
        }

        public void Process(Stage s)
        {
            s.inputEnabled = false;
            s.Remove(this);

            if (!MapInfoTool.instance)
                s.NotifyGameOver(isGiveup);
        }
    }
}
