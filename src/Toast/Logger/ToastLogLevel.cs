/*
 * Log levels from DEBUG at 0 up to NONE at 5, in rising order.
 */
namespace Toast.Logger
{
    public enum ToastLogLevel
    {
        DEBUG, INFO, WARN, ERROR, FATAL, NONE
    }
}
