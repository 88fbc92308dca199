/// <summary>
/// CarPopupButton is 1, BottomMenuButton 3, then 4 to 6; 0 and 2 are unnamed.
/// </summary>
public enum ToggleGroup
{
	CarPopupButton = 1,
	BottomMenuButton = 3,
	MailboxButton,
	SoundTrackList,
	ColorPerceptionList
}
