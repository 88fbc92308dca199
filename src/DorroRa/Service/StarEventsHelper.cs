namespace DorroRa.Service
{
	/// <summary>
	/// The log types for the end of a time-limited item.
	/// </summary>
	public static class StarEventsHelper
	{
		public static STAR_LogType LOG_ITEM_END_PREGAME_ITEM_USE(ItemId itemId)
		{
			return itemId == ItemId.Heart ? STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_HEART : STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_PREGAME_ITEM;
		}

		public static STAR_LogType LOG_ITEM_END_INGAME_ITEM_USE(ItemId itemId)
		{
			return itemId == ItemId.Heart ? STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_HEART : STAR_LogType.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STAGE;
		}
	}
}
