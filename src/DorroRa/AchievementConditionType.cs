namespace DorroRa
{
	/// <summary>
	/// What an achievement (a vehicle's unlock condition) counts; it is the type of the condition statement.
	/// </summary>
	public enum AchievementConditionType
	{
		Invalid = 0,
		LoginDaySequentially,
		ClearRequiredStage,
		ClearBonusStage,
		ClearStageNoRemainsMoves,
		ClearStageWithRemainingMoves,
		ComboCount,
		JumpCount,
		OpenStarChest,
		VehicleCount,
		ListenLullaby,
		MakeRocketBalls,
		MakeTNTBalls,
		MakeDartBalls,
		MakeRainbowBalls,
		CombineTwoRainbowBalls,
		RemoveBlocks,
		RemoveStones,
		RemoveCages,
		RemoveIces,
		RemoveLava,
		RemoveFidgetSpinners
	}
}
