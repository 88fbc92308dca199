/*
 * Pairs a parameter name with an untyped value, which New builds in a single call.
 */
namespace DorroRa.Network
{
    public struct AppEventParam
    {
        public string Name;
        public object Value;

        public static AppEventParam New(string name, object value)
        {
            return new AppEventParam { Name = name, Value = value };
        }
    }
}
