/*
 * Keeps the remainTurn flag and, when processed, disables input, removes itself and starts the
 * stage's _bangRemainHyper coroutine with that flag.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class HyperBonus : IEvent
    {
        private bool _remainTurn;
        public HyperBonus(Stage s, bool remainTurn)
        {
            _remainTurn = remainTurn;
        }

        public void Process(Stage s)
        {
            s.inputEnabled = false;
            s.Remove(this);
            s.StartCoroutine(s._bangRemainHyper(_remainTurn));
        }
    }
}
