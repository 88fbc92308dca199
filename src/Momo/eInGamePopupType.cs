namespace Momo
{
	/// <summary>
	/// The in-game popups that InGameUIController shows.
	/// </summary>
	public enum eInGamePopupType
	{
		Continue,
		FailText,
		FinishByMissionComplete,
		HelpPopup,
		MissionClear,
		MissionFail,
		NoMatch
	}
}
