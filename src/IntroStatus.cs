/// <summary>
/// Three steps numbered 0 to 2: None, Verifying, then ConnectingGameServer.
/// </summary>
public enum IntroStatus
{
	None,
	Verifying,
	ConnectingGameServer
}
