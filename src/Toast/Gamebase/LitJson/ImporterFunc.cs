/*
 * Converter callbacks from an input to a value, untyped internally and generic publicly.
 */
namespace Toast.Gamebase.LitJson
{
    internal delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
}
