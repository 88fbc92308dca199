/*
 * Writer callbacks: an internal untyped one and a public one typed by T.
 */
namespace Toast.Gamebase.LitJson
{
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
