/*
 * Settings contract that exposes only a read-only setting name.
 */
namespace Toast.Logger
{
    public interface ILoggerSettings
    {
        string SettingName { get; }
    }
}
