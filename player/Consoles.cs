// The start's `console LINE`: a line typed into the game's debug console.
namespace Player
{
	public static class Consoles
	{
		public static string Run(string line)
		{
			return Opencoding.CommandHandlerSystem.CommandHandlers.Run(line);
		}
	}
}
