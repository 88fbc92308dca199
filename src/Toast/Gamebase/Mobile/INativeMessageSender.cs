/*
 * Sends JSON strings to native code, either synchronously with a string reply or asynchronously
 * with none.
 */
namespace Toast.Gamebase.Mobile
{
    public interface INativeMessageSender
    {
        string GetSync(string jsonString);
        void GetAsync(string jsonString);
        void Initialize(string className);
    }
}
