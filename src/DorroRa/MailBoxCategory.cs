namespace DorroRa
{
	/// <summary>
	/// The mailbox tab a mail is listed under.
	/// </summary>
	public enum MailBoxCategory
	{
		Gift = 0,
		Gifts = Gift,
		Message = 1
	}
}
