/*
 * Internal states from InArray to Value, numbered 0 to 4 in this order.
 */
namespace Toast.Gamebase.LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
