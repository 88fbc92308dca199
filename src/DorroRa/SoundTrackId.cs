namespace DorroRa
{
	/// <summary>
	/// Sound track ids run from 150001 upward, one per record of the sound track table.
	/// </summary>
	public enum SoundTrackId
	{
		Invalid = 0,
		StarryNight = 150001
	}
}
