/// <summary>
/// NONE is 0, followed by lobby and game. TEST (a test account) is set by nothing in the game.
/// </summary>
public enum eUserStatus
{
	eUserStatus_NONE,
	eUSERSTATUS_LOBBY,
	eUSERSTATUS_GAME,
	TEST
}
