// The start's `console LINE`: a line typed into the game's debug consoles. A word that the game's own
// CommandExecuter lists goes to it (ExecuteCommand: "word arg1, arg2"); any other line goes to the Opencoding
// console (its commands registered at boot by ConsoleCommand.RegisterConsoleCommands), which answers an
// unknown command or a wrong argument with its usage.
using System;
using Opencoding.CommandHandlerSystem;

namespace Player
{
	public static class Consoles
	{
		public static string Run(string line)
		{
			var executer = CommandExecuter.GetCommandExecuter();
			string word = line.Split(' ', 2)[0];
			if (executer.GetCommandList().Contains(word))
			{
				executer.ExecuteCommand(line);
				return "CommandExecuter: " + word;
			}
			return CommandHandlers.Run(line);
		}
	}
}
