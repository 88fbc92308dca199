/*
 * Appends timestamped log, warning and error lines to a file beside the app's data, opening the
 * file lazily on the first write. Log, LogWarning and LogError build a line from the optional time
 * prefix and a level prefix and pass it to writeStringToFile, which calls Start if no file is
 * open. The file stream and writer are static shared state; OnDestroy closes and clears them,
 * after which the next write opens the file again.
 */
using UnityEngine;
using System;
using System.IO;

public class WriteLog {
    /// <summary>
    /// Read back through Level; the setter uses it only to pick the prefixes.
    /// </summary>
    private static int _level = 3;
    private static bool _time = true;
    private static string _strLog = "log : ";
    private static string _strWarning = "warning : ";
    private static string _strError = "error : ";

    public static FileStream _file;
    public static StreamWriter _sw;

    /// <summary>
    /// Resets Level to 3 and PrintTime to true on every call, including the implicit call from the
    /// first write, so set those afterwards. The file is opened in Append mode only while _file is
    /// null.
    /// </summary>
    public static void Start() {
        WriteLog.Level = 3;
        WriteLog.PrintTime = true;
        if (_file == null) {
            // The name carries the hour, so a file reopened after OnDestroy in a later hour gets a
            // new name, while a file kept open keeps receiving lines across hours.
            string path = pathForDocumentsFile(GetFileName());
            _file = new FileStream(path, FileMode.Append, FileAccess.Write);
            _sw = new StreamWriter(_file);
        }
    }

    /// <summary>
    /// Closes the writer before the stream so buffered lines reach the file; nulling both lets the
    /// next write reopen through Start.
    /// </summary>
    public static void OnDestroy() {
        if (_sw != null) {
            _sw.Close();
            _sw = null;
        }

        if (_file != null) {
            _file.Close();
            _file = null;
        }
    }

    public static int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            // Level 0 blanks all three prefixes and 3 restores them; 1, 2 and other values leave
            // the prefixes as they were.
            switch (_level)
            {
                case 0:
                    _strLog = string.Empty;
                    _strWarning = string.Empty;
                    _strError = string.Empty;
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    _strLog = "log : ";
                    _strWarning = "warning : ";
                    _strError = "error : ";
                    break;
            }
        }
    }

    public static bool PrintTime
    {
        get { return _time; }
        set { _time = value; }
    }

    public static string GetPrintTime()
    {
        if (WriteLog.PrintTime)
        {
            // 24-hour clock, giving lines like "14:05:09 : log : text".
            return System.DateTime.Now.ToString("HH:mm:ss") + " : ";
        }
        else
        {
            return string.Empty;
        }
    }

    public static string GetFileName() {
        return "linepop2_" + DateTime.Now.ToString("yyyyMMddHH") + ".log";
    }
        

    public static void writeStringToFile(System.Object str) {
        if (_file == null) {
            WriteLog.Start();
        }

        if (_sw != null) {
            // StreamWriter buffers output, so lines may not appear in the file until the writer is
            // flushed or closed.
            _sw.WriteLine(str);
        }
    }

    public static string pathForDocumentsFile( string filename )
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Drops the last five characters of dataPath, then the last path segment, and adds
            // Documents: "/x/y/App.app/Data" becomes "/x/y/App.app", then "/x/y", then
            // "/x/y/Documents/file".
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine( Path.Combine( path, "Documents" ), filename );
        }
        else if( Application.platform == RuntimePlatform.Android )
        {
            // Android uses the parent folder of persistentDataPath.
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine( path, filename );
        }
        else
        {
            // Other platforms use the parent folder of dataPath; in the editor that is the project
            // folder above Assets.
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine( path, filename );
        }
    }

    public static void Log(object arg)
    {
        WriteLog.writeStringToFile(WriteLog.GetPrintTime() + WriteLog._strLog + arg);
    }

    public static void LogWarning(object arg)
    {
        WriteLog.writeStringToFile(WriteLog.GetPrintTime() + WriteLog._strWarning + arg);
    }

    public static void LogError(object arg)
    {
        WriteLog.writeStringToFile(WriteLog.GetPrintTime() + WriteLog._strError + arg);
    }
}
