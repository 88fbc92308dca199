/*
 * Routes messages through three swappable delegates that callers invoke via the Log, LogWarning
 * and LogError properties or the Format helpers. Level rebuilds all three delegates from scratch,
 * each to a no-op or to the matching Debug output. The static constructor ends by setting level 0,
 * so nothing is printed until Level is raised. WriteLogFile and LogViewWindow then add the
 * WriteLog or Debug handlers the current level allows, so they must be set after Level to take
 * effect.
 */
using UnityEngine;


/// <summary>
/// 関数切替するのが面倒なのでまとめて関数定義したクラス
/// </summary>
public class Logger
{
	private static bool _writeLogFile = false;
	private static bool _logViewWindow = false;
	private static int _level = 0;

	public delegate void Output(object arg);

	private static Output _Log;
	private static Output _LogWarning;
	private static Output _LogError;

	// ログファイル設定
	public static bool WriteLogFile
	{
		get { return _writeLogFile; }
		set 
		{
			_writeLogFile = value;

			// Which delegates get the file handlers follows the current level: at level 2, for
			// example, only warnings and errors go to WriteLog. An undefined level logs an error
			// and attaches nothing.
			if( _writeLogFile ) {
				switch ( Level ) {
				case 3:
					// Removing the handler before adding it keeps repeated true assignments from
					// writing each message twice. Setting false detaches the file outputs.
					_Log -= WriteLog.Log;
					_Log += WriteLog.Log;

					_LogWarning -= WriteLog.LogWarning;
					_LogWarning += WriteLog.LogWarning;

					_LogError -= WriteLog.LogError;
					_LogError += WriteLog.LogError;
					break;
				case 2:
					_LogWarning -= WriteLog.LogWarning;
					_LogWarning += WriteLog.LogWarning;

					_LogError -= WriteLog.LogError;
					_LogError += WriteLog.LogError;
					break;
				case 1:
					_LogError -= WriteLog.LogError;
					_LogError += WriteLog.LogError;
					break;
				case 0:
					break;
				default:
					Debug.LogError( "undefined Log level." );
					break;
				}
			} else {
				_Log -= WriteLog.Log;
				_LogWarning -= WriteLog.LogWarning;
				_LogError -= WriteLog.LogError;
			}
		}
	}

	public static bool LogViewWindow
	{
		get { return _logViewWindow; }
		set {
			_logViewWindow = value;

			// Only a true assignment changes the delegates. Removing before adding keeps a single
			// Debug target even when Level has already installed it, so at level 3 _Log still
			// makes one Debug.Log call.
			if( _logViewWindow ) {
				switch ( Level ) {
				case 3:
					_Log -= Debug.Log;
					_Log += Debug.Log;

					_LogWarning -= Debug.LogWarning;
					_LogWarning += Debug.LogWarning;

					_LogError -= Debug.LogError;
					_LogError += Debug.LogError;
					break;
				case 2:
					_LogWarning -= Debug.LogWarning;
					_LogWarning += Debug.LogWarning;

					_LogError -= Debug.LogError;
					_LogError += Debug.LogError;
					break;
				case 1:
					_LogError -= Debug.LogError;
					_LogError += Debug.LogError;
					break;
				case 0:
					break;
				default:
					Debug.LogError( "undefined Log level." );
					break;
				}
			}
		}
	}



	/// <summary>
	/// Suppressed outputs point here, so the delegates still hold a callable target and callers can
	/// invoke them directly.
	/// </summary>
	private static void DoNothing(object arg)
	{
		return;
	}

	// 出力させたくないLogは、この変数にデリゲートを入れ替えて出力を止める。
	public static Output Log
	{
		get{ return _Log; }
	}
	public static Output LogWarning
	{
		get{ return _LogWarning; }
	}
	public static Output LogError
	{
		get{ return _LogError; }
	}

	static Logger()
	{
		_Log = new Output(Debug.Log);
		_LogWarning = new Output(Debug.LogWarning);
		_LogError = new Output(Debug.LogError);

		Level = 0;
	}

	// Log調整メンバを設定する。設定はこれを使えば出来る。
	public static int Level
	{
		// Assigning new delegates discards any WriteLog or Debug handlers added earlier by
		// WriteLogFile or LogViewWindow. An undefined value such as 5 is still stored in _level
		// but leaves the outputs as they were.
		set{
			_level = value;

			switch (_level) {
			case 0: // すべて抑制（リリース版）
				_Log = new Output(DoNothing);
				_LogWarning = new Output(DoNothing);
				_LogError = new Output(DoNothing);
				break;
			case 1: // Error出力のみ
				_Log = new Output(DoNothing);
				_LogWarning = new Output(DoNothing);
				_LogError = new Output(Debug.LogError);
				break;
			case 2: // Warning出力
				_Log = new Output(DoNothing);
				_LogWarning = new Output(Debug.LogWarning);
				_LogError = new Output(Debug.LogError);
				break;
			case 3: // 全てだす(デバッグ版)
				_Log = new Output(Debug.Log);
				_LogWarning = new Output(Debug.LogWarning);
				_LogError = new Output(Debug.LogError);
				break;
			default:
				Debug.LogError( "undefined Log level." );
				break;
			}
		}
		get{ return _level; }
	}



	// 単発出力用メソッド群
	public static void LogFormat(string fmt, params object[] args)
	{
		// The string is formatted before the delegate is called, so it is built even when the
		// current output is DoNothing.
		Log(string.Format(fmt, args));
	}
	public static void WarningFormat(string fmt, params object[] args)
	{
		LogWarning(string.Format(fmt, args));
	}
	public static void ErrorFormat(string fmt, params object[] args)
	{
		LogError(string.Format(fmt, args));
	}

	public static void LogAppTaskTime(string task)
	{
	}
}
