namespace DorroRa
{
	/// <summary>
	/// Item ids pack the category and the kind: the category is the id divided by 1000 (ItemExtensions.CategoryOf),
	/// so the timed variants of an item share its category. Numbers follow the item label keys and the
	/// saved data ("item_120001" line star, "item_130001" ray gun, heart 110001, star point 101001, vehicles
	/// from 140000, sound tracks from 150001).
	/// </summary>
	public enum ItemId
	{
		None = 0,
		INVALID = -1,
		Coin = 100001,
		Currency_Coin = Coin,
		FreeCoin = Coin,
		StarPoint = 101001,
		Heart = 110001,
		HeartFree30M = 110002,
		HeartFree1H = 110003,
		HeartFree2H = 110004,
		HeartFree4H = 110005,
		HeartFree6H = 110006,
		HeartFree12H = 110007,
		HeartFree24H = 110008,
		BoosterLineStar = 120001,
		BoosterLineStar30M = 120002,
		BoosterLineStar1H = 120003,
		BoosterLineStar2H = 120004,
		BoosterLineStar4H = 120005,
		BoosterBombStar = 121001,
		BoosterBombStar30M = 121002,
		BoosterBombStar1H = 121003,
		BoosterBombStar2H = 121004,
		BoosterBombStar4H = 121005,
		BoosterRainbow = 122001,
		BoosterRainbow30M = 122002,
		BoosterRainbow1H = 122003,
		BoosterRainbow2H = 122004,
		BoosterRainbow4H = 122005,
		BoosterLineBomb = 123001,
		BoosterMoveUp = 124001,
		InGameRayGun = 130001,
		InGameMagicBomb = 131001,
		InGameTransporter = 132001,
		TransportEmpty = 140000,
		VehicleDefault = 140000
	}
}
