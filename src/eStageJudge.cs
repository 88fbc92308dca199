/// <summary>
/// None is zero; four failure reasons take 1 to 4, and MissionCleared is 5.
/// </summary>
public enum eStageJudge
{
	None,
	MissionFailed_ByNoTurn,
	MissionFailed_ByBomb,
	MissionFailed_ByNoTurnAndBomb,
	MissionFailed_ByNoMatch,
	MissionCleared
}
