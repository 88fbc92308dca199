namespace DorroRa
{
	/// <summary>
	/// What a continue gives (GameDataHelper.ToStageContinueGoods; sprite codes 100 to 400).
	/// </summary>
	public enum StageContinueGoods
	{
		Invalid = 0,
		Move5,
		Bomb5,
		MixBall,
		RainbowBall,
		RainbowBallx2
	}
}
