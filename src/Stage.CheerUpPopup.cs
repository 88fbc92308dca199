using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class CheerUpPopup : IEvent
    {
        private Stage _stage;
        /// <summary>
        /// _stage is never assigned, so calling exit here would dereference null.
        /// </summary>
        public CheerUpPopup(Stage s)
        {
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
