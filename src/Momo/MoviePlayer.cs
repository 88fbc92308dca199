namespace Momo
{
	/// <summary>
	/// The full-screen movie player. No code of the game starts a movie (the opening story is a
	/// popup), so none is ever playing.
	/// </summary>
	public static class MoviePlayer
	{
		public static bool IsPlaying()
		{
			return false;
		}
	}
}
