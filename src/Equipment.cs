/// <summary>
/// None is -1; eleven kinds follow, Hyper as 0 through EventContentsBlock as 10.
/// </summary>
public enum Equipment
{
	None = -1,
	Hyper,
	Bomb,
	BombTurn,
	Chameleon,
	Mistery,
	Baram,
	CupCake1,
	CupCake2,
	CupCake3,
	EventBlock,
	EventContentsBlock
}
