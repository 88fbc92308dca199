/// <summary>
/// Numbers have gaps, at 3, 6, 13 and 17; members without a value count up, so StarBox is 18.
/// </summary>
public enum OutGameTutorial
{
	None,
	EnterNormalLevel,
	StartStoryLevel = 3,
	EnterBonusLevel_all_gold_medal = 6,
	StartBonusLevel,
	EnterBonusLevel,
	BoosterItem = 13,
	DailyBonus = 17,
	StarBox,
	StartStarLevel,
	FirstCarReward_3Row,
	FirstCarReward_1,
	MusicPlayer,
	MusicPlayer_1,
	FirstCarReward_2Row
}
