public partial class Stage : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Phases run in ascending value order; MAX shares the value 7 with the last phase, so a loop
    /// bounded by MAX must include it.
    /// </summary>
    public enum TurnEndState
    {
        NONE = -1,
        CHECK_BUJANG = 0,
        CHECK_END_ACTION = 1,
        CHECK_CONVEYOR = 2,
        CHECK_FREEZE_SNOWFLAKE = 3,
        CHECK_MULTIPLY_SNOWFLAKE = 4,
        CHECK_FIREFLY = 5,
        CHECK_BOMB_ACTION = 6,
        CHECK_OVERFLOW_MAGICPOT = 7,
        MAX = 7,
        // Not a phase: the turn end hands over to the clear check.
        CHECK_CLEAR = 8,
    }
}
