using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Folders on disk: making them, the asset folder of a Resources path, and files by extension.</summary>
public static class PathHelper
{
	public static void CreateDirectoryIfNotExist(string path)
	{
		if (!Directory.Exists(path))
			Directory.CreateDirectory(path);
	}

	/// <summary>The folder on disk of a path under Resources (Resources sits in the asset folder, Application.dataPath).</summary>
	public static string AssetPathByResourcePath(string resourcePath)
	{
		return Path.Combine(Application.dataPath, "Resources", resourcePath.TrimStart('/'));
	}

	/// <summary>
	/// Adds to result (a new list when null) the files with that extension in folderPath and its
	/// subfolders, and returns it; a missing folder adds none.
	/// </summary>
	public static List<string> GetPathListByFileExtension(string folderPath, string extension, List<string> result)
	{
		if (result == null)
			result = new List<string>();
		if (!Directory.Exists(folderPath))
			return result;
		result.AddRange(Directory.GetFiles(folderPath, "*." + extension.TrimStart('.')));
		foreach (var folder in Directory.GetDirectories(folderPath))
			GetPathListByFileExtension(folder, extension, result);
		return result;
	}
}
