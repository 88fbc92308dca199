/*
 * Keeps log values in a static dictionary that maps each key to a list, and saves the whole
 * dictionary as JSON to one fixed file. Clear with InitGameLogger, append with AddListLogger, then
 * save with WriteGameLogger.
 */
using System.Collections.Generic;
using DorroRa.Util;
using UnityEngine;
using System;

public class GameLogger
{
	static Dictionary<string, object> _logger = new Dictionary<string, object>();

		static string GetFileName()
	{
		// 파일명
		return "dorrora_logdata.txt";
	}

	public static void InitGameLogger()
	{
		_logger.Clear();
	}

	public static void AddListLogger<T>(string key, T value) where T : class
	{
        object chkdata;
        // An existing key gets the value appended to its list; a new key starts a one-item list.
        if (_logger.TryGetValue(key, out chkdata))
		{
			List<object> strList = (List<object>)chkdata;
			strList.Add (value);
			_logger [key] = strList;
		}
		else
		{
			List<object> strList = new List<object> ();
			strList.Add (value);
			_logger.Add (key, strList);
		}
	}

    public static void WriteGameLogger()
    {
		Write(GetFileName());
    }
		
    static string Read(string filename)
	{
		string text = WriteReadLog.readStringToFile(filename);
		// Non-null file text replaces the whole in-memory dictionary, dropping unsaved entries.
		if (null != text)
		{
			Debug.Log(string.Concat("String : ", text));
			// 객체형식으로 변경하여 반환한다
			_logger = DorroRa.Util.JSON.FromJson<Dictionary<string, object> >(text);
		}
			
		return text;
	}

    static void Write(string filename)
	{
		string str = DorroRa.Util.JSON.ToJson(_logger);
		WriteReadLog.writeStringToFile(filename, str);
	}
}
