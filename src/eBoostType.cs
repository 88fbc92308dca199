/// <summary>
/// Unknown is zero; seven boost types take 1 to 7.
/// </summary>
public enum eBoostType
{
	Unknown,
	TurnPlus,
	BombTimeLimitPlus,
	Rocket,
	MixBall,
	RainbowBall,
	BoomBall,
	TargetBall
}
