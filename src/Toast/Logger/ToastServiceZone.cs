/*
 * Two service zones, ALPHA at 0 and REAL at 1.
 */
namespace Toast.Logger
{
    public enum ToastServiceZone
    {
        ALPHA, REAL
    }
}
