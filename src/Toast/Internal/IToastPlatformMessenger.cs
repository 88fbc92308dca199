/*
 * Two ways to send a MethodCall, both returning the reply as a string.
 */
namespace Toast.Internal
{
    public interface IToastPlatformMessenger
    {
        string SendMessage(MethodCall methodCall);
        string SyncSendMessage(MethodCall methodCall);
    }
}
