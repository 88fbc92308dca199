/// <summary>
/// None is -1; thirteen mission kinds follow, GoalScore as 0 through IceClear as 12.
/// </summary>
public enum MissionType
{
	None = -1,
	GoalScore,
	JellyClear,
	CakeMove,
	BlockClear,
	HyperClear,
	EggClear,
	JewelryClear,
	ThiefClear,
	BossClear,
	DrawingClear,
	StoneClear,
	TornadoClear,
	IceClear
}
