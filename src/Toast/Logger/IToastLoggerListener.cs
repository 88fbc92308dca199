/*
 * Callbacks for what happens to a log entry: success, filtered out by a given filter, saved, or
 * failed with an error message.
 */
namespace Toast.Logger
{
    public interface IToastLoggerListener
    {
        void OnSuccess(Logger.Scripts.LogEntry log);
        void OnFilter(Logger.Scripts.LogEntry log, Logger.Scripts.LogFilter filter);
        void OnSave(Logger.Scripts.LogEntry log);
        void OnError(Logger.Scripts.LogEntry log, string errorMessage);
    }
}
