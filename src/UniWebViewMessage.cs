using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewMessage
{
	public string rawMessage { get; private set; }

	public string scheme { get; private set; }

	public string path { get; private set; }

	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage)
	{
		this = default(UniWebViewMessage);
		this.rawMessage = rawMessage;
		string[] array = rawMessage.Split(new string[1] { "://" }, System.StringSplitOptions.None);
		// Input without "://" leaves scheme, path and args null, so callers must check before
		// using them.
		if (array.Length >= 2)
		{
			scheme = array[0];
			string text = string.Empty;
			// Later "://" pieces are joined back with no separator, so any extra "://" inside the
			// rest is dropped.
			for (int i = 1; i < array.Length; i++)
			{
				text += array[i];
			}
			string[] array2 = text.Split('?');
			// Trailing slashes are trimmed, so "move/" and "move" give the same path.
			path = array2[0].TrimEnd('/');
			args = new Dictionary<string, string>();
			if (array2.Length > 1)
			{
				string[] array3 = array2[1].Split('&');
				foreach (string text2 in array3)
				{
					// A pair without '=' is skipped. A repeated key keeps its last value. Only the
					// value is URL-unescaped, not the key.
					string[] array4 = text2.Split('=');
					if (array4.Length > 1)
					{
						args[array4[0]] = WWW.UnEscapeURL(array4[1]);
					}
				}
			}
		}
		else
		{
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
		}
	}
}
