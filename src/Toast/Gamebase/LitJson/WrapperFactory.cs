/*
 * Parameterless delegate that returns an IJsonWrapper.
 */
namespace Toast.Gamebase.LitJson
{
    public delegate IJsonWrapper WrapperFactory ();
}
