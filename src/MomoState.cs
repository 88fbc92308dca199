/// <summary>
/// None is zero; Normal and five in-game states take 1 to 6.
/// </summary>
public enum MomoState
{
	None,
	Normal,
	InGame_DontLike,
	InGame_Angry,
	InGame_Clear,
	InGame_Ready,
	InGame_InComming
}
