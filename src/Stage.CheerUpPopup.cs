using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class CheerUpPopup : IEvent
    {
        private Stage _stage;
        /// <summary>
        /// _stage is assigned here so that exit can remove this event from it.
        /// </summary>
        public CheerUpPopup(Stage s)
        {
            _stage = s;
        }

        public void Process(Stage s)
        {
        }

        public void exit()
        {
            _stage.Remove(this);
        }

    }
}
