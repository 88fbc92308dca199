namespace DorroRa
{
	/// <summary>
	/// Why a stage offers a continue (ItemExtensions.ToStageContinueReason).
	/// </summary>
	public enum StageContinueReason
	{
		ContinueNotAllowed = 0,
		NoMoves,
		BombExplosion,
		NoMovesAndBombExplosion,
		NoMoreMove
	}
}
