// The start: does the host's part of the Unity player and no more. It registers a builder for each scene
// that the game loads, builds the first scene, runs frames, and between frames reads typed lines from
// standard input that stand for the device.
using System;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string first = args.Length > 0 ? args[0] : "CorpLogo";
			// The game's log at its debug level, as a development build writes it.
			Logger.Level = 3;
			// The store's products, as the game's own catalog lists them: the billing stand-in sells these.
			Toast.Gamebase.Gamebase.Purchase.SetItemCatalog(new DorroRa.Service.UnityEditorPlatformService().UpdatePurchasableItemList().Result.purchasableItems);
			Scenes.Register();
			if (Scenes.Count == 0)
				Console.WriteLine("player: no scene is registered yet");
			else
				UnityEngine.SceneManagement.SceneManager.LoadScene(first);
			EngineHost.Step();
			var device = new Device();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line == "quit")
					break;
				try
				{
					device.Run(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("player: " + e.Message);
				}
				EngineHost.Step();
			}
			EngineHost.Quit();
			return 0;
		}
	}
}
