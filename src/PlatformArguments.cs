/// <summary>
/// Names the program hands to the scene loader.
/// </summary>
public static class PlatformArguments
{
	public enum SceneName
	{
		Loading
	}
}
