/// <summary>
/// Two values: ClearStage_InLobby is 0, and ClearStage_InGame is 1.
/// </summary>
public enum TutorialType
{
	ClearStage_InLobby,
	ClearStage_InGame
}
