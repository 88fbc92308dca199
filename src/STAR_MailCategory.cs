/// <summary>
/// Two mail kinds with explicit codes: friend is 10, gift is 20.
/// </summary>
public enum STAR_MailCategory
{
	MAIL_CAT_FRIEND = 10,
	MAIL_CAT_GIFT = 20
}
