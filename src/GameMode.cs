/// <summary>
/// None is zero; seven modes take 1 to 7, and MAX equals 8.
/// </summary>
public enum GameMode
{
	None,
	Normal,
	Bonus,
	Event,
	Tutorial,
	TimeAttack,
	Dash,
	Arcade,
	MAX
}
