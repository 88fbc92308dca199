/// <summary>
/// Bit layout of this enum: the low byte holds entrance kinds, 0xF00 holds exit kinds, and higher
/// bits hold single states.
/// </summary>
public enum BaseHoldState
{
	None = -1,
	Normal = 0,
	// Other names of a plain cell: the default state, and a cell ready to take part in a shuffle.
	Default = Normal,
	READY = Normal,
	Entrance = 1,
	BombEntrance = 2,
	WormholeEntrance = 4,
	BaramEntrance = 8,
	MisteryEntrance = 0x10,
	ChameleonEntrance = 0x20,
	/// <summary>
	/// EntranceFilter and ExitFilter are masks for pulling out one group of bits.
	/// </summary>
	EntranceFilter = 255,
	Exit = 0x100,
	CakeExit = 0x200,
	WormholeExit = 0x400,
	ExitFilter = 0xF00,
	Fixture = 0x1000,
	Passage = 0x2000,
	MagicPot = 0x4000,
	Empty = 0x8000,
	NotUsed = 0x10000,
	/// <summary>
	/// Each Comb value is one entrance bit ORed with one exit bit. For example, CombEC = Entrance
	/// 0x1 | CakeExit 0x200 = 0x201.
	/// </summary>
	CombEC = 0x201,
	CombEW = 0x401,
	CombBC = 0x202,
	CombBW = 0x402,
	CombWC = 0x204,
	CombWW = 0x404,
	CombRC = 0x208,
	CombRW = 0x408,
	CombMC = 0x210,
	CombMW = 0x410,
	CombCC = 0x220,
	CombCW = 0x420
}
