/// <summary>
/// Animation names numbered from zero: Unknown, Idle, the in-game ones, the out-game ones, then two
/// dance endings.
/// </summary>
public enum MomoAnimationType
{
	Unknown,
	Idle,
	InGame_Good,
	InGame_Great,
	InGame_Awesome,
	InGame_Clear,
	InGame_RewardStar,
	InGame_Rainbowball,
	InGame_Angry,
	InGame_DontLike,
	InGame_NotMatch,
	InGame_Landing,
	InGame_Jump,
	InGame_Laugh04,
	OutGame_Rideon,
	OutGame_Popup,
	Dance_Pop_Win,
	Dance_Pop_Lose
}
