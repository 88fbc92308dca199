namespace DorroRa
{
	/// <summary>
	/// The skills a vehicle grants in a stage (BuffIdExtensions names them for the skill string table).
	/// </summary>
	public enum BuffId
	{
		ScoreUp,
		MoveUp,
		RemoveBlock,
		RemoveStone,
		RemoveCage,
		RemoveIce,
		RemoveLava,
		RemoveFidget
	}
}
