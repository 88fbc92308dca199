/*
 * Disables input, removes itself and calls the stage's _bangRemainTurn when processed.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    public class TurnBonus : IEvent
    {
        public TurnBonus(){}

        public void Process(Stage s)
        {
            s.inputEnabled = false;
            s.Remove(this);
            s._bangRemainTurn();
        }
    }
}
