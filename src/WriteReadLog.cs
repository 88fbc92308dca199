using System.IO;
using UnityEngine;

/// <summary>
/// Whole-file text store under the game's data folder, for GameLogger's saved log data.
/// </summary>
public static class WriteReadLog
{
	/// <summary>
	/// The file's text, or null when there is no such file.
	/// </summary>
	public static string readStringToFile(string filename)
	{
		string path = PathOf(filename);
		if (!File.Exists(path))
		{
			return null;
		}

		return File.ReadAllText(path);
	}

	/// <summary>
	/// Replaces the file's text, creating the file if needed.
	/// </summary>
	public static void writeStringToFile(string filename, string str)
	{
		string path = PathOf(filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, str);
	}

	private static string PathOf(string filename)
	{
		return Path.Combine(Application.persistentDataPath, filename);
	}
}
