/*
 * String names for log types, covering normal, session, crash, handled and app-detail entries.
 * Each value is spelled the same as its constant's name.
 */
namespace Toast.Logger
{
    public static class ToastLoggerType
    {
        public const string NORMAL = "NORMAL";
        public const string SESSION = "SESSION";
        public const string CRASH = "CRASH";
        public const string CRASH_FROM_INACTIVATED_STATE = "CRASH_FROM_INACTIVATED_STATE";
        public const string CRASH_FROM_UNITY = "CRASH_FROM_UNITY";
        public const string HANDLED = "HANDLED";
        public const string APP_DETAIL = "APP_DETAIL";
    }
}
