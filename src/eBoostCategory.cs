/// <summary>
/// Unknown is zero; four categories take 1 to 4, ending with PlusStar.
/// </summary>
public enum eBoostCategory
{
	Unknown,
	TurnPlus,
	BombTimeLimitPlus,
	SpecialBlock,
	PlusStar
}
