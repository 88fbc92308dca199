namespace DorroRa
{
	/// <summary>
	/// Scenes by the transition animation that leads to them (TransitionScene_0<n>).
	/// </summary>
	public enum SceneType
	{
		Lobby = 2
	}
}
