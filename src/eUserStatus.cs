/// <summary>
/// NONE is 0, followed by lobby and game.
/// </summary>
public enum eUserStatus
{
	eUserStatus_NONE,
	eUSERSTATUS_LOBBY,
	eUSERSTATUS_GAME
}
