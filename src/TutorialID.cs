/// <summary>
/// None is zero; ten tutorials follow, numbered 1 to 10.
/// </summary>
public enum TutorialID
{
	None,
	MovePlanet,
	OpenStarChest,
	Garage_Ingame,
	Garage,
	BonusLevel,
	DailyBouns,
	Diary,
	BoosterBombStar,
	BoosterLineStar,
	BoosterRainbow
}
