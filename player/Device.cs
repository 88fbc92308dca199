// The typed lines of the start, which stand for the device: wait SECONDS, quit (see README).
using System;
using System.Globalization;
using UnityEngine;

namespace Player
{
	public class Device
	{
		public void Run(string line)
		{
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					EngineHost.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				default:
					Console.WriteLine("player: unknown line: " + line);
					break;
			}
		}
	}
}
