namespace DorroRa
{
	/// <summary>
	/// Kinds of mail; the number names the string "mail_type_name_<n>".
	/// </summary>
	public enum MailType
	{
		FriendGift = 1,
		FriendGiftReq = 2,
		FriendReqHeart = 3,
		AccountInterlockReward = 4,
		AttendanceEventReward = 5,
		AttendanceEventReward2nd = 6,
		AttendanceEventReward3rd = 7,
		AttendanceEventReward4th = 8,
		AttendanceEventReward5th = 9,
		AttendanceEventReward6th = 10,
		AttendanceEventReward7th = 11,
		INVITE_TO_GAME = 12
	}
}
