/*
 * Exposes one shared read-only string value to other code.
 */
namespace DorroRa
{
    public static class LocalPrefsKeys
    {
        /// <summary>
        /// Static readonly, not const, so callers read this value at runtime.
        /// </summary>
        public static readonly string TOAST_TERMS_CHECKED = "ToastTerms";
    }
}
