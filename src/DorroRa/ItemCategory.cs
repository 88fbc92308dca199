namespace DorroRa
{
	/// <summary>
	/// An item's category: its id divided by 1000 (ItemExtensions.CategoryOf).
	/// </summary>
	public enum ItemCategory
	{
		NONE = 0,
		BoosterLineStar = 120,
		BoosterRainbow = 122,
		BoosterLineBomb = 123,
		Transport = 140,
		SoundTrack = 150
	}
}
