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
		string[] parts = rawMessage.Split(new string[1] { "://" }, System.StringSplitOptions.None);
		if (parts.Length >= 2)
		{
			scheme = parts[0];
			string rest = string.Empty;
			for (int i = 1; i < parts.Length; i++)
			{
				rest += parts[i];
			}
			string[] pathAndQuery = rest.Split('?');
			path = pathAndQuery[0].TrimEnd('/');
			args = new Dictionary<string, string>();
			if (pathAndQuery.Length > 1)
			{
				string[] pairs = pathAndQuery[1].Split('&');
				foreach (string pair in pairs)
				{
					string[] keyValue = pair.Split('=');
					// Pairs without '=' are skipped, and a repeated key keeps its last value.
					if (keyValue.Length > 1)
					{
						args[keyValue[0]] = WWW.UnEscapeURL(keyValue[1]);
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
