namespace DorroRa
{
	/// <summary>
	/// The skills a vehicle grants in a stage (BuffIdExtensions names them for the skill string table), by their buff
	/// ids in the config (400001 is the score bonus, Scoreboard.SetBonusRate).
	/// </summary>
	public enum BuffId
	{
		ScoreUp = 400001,
		MoveUp,
		RemoveBlock,
		RemoveStone,
		RemoveCage,
		RemoveIce,
		RemoveLava,
		RemoveFidget
	}
}
