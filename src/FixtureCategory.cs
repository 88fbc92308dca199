/// <summary>
/// Fixture kinds numbered from zero, None first, through JewelryBottle as 20.
/// </summary>
public enum FixtureCategory
{
	None,
	NormalPak,
	RainbowPak,
	Chain,
	Stone,
	Honey,
	HoneyBee,
	HoneyPot,
	Egg,
	Boss,
	Shild,
	Armor,
	DamagePoint,
	ChainLock,
	BigChain,
	SnowFlake,
	Firefly,
	FireflyLight,
	BigHammer,
	Sponge,
	JewelryBottle
}
