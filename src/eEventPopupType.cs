/// <summary>
/// Three popup kinds numbered 0 to 2, with UpdateRewardByCar first.
/// </summary>
public enum eEventPopupType
{
	UpdateRewardByCar,
	UpdateRewardByBoosterItem,
	AttendanceEventV2
}
