/*
 * Page load stages, numbered 0 to 2 in the order listed.
 */
namespace DorroRa.WebView.Zendesk
{
    public enum ePageLoadStatus
    {
        WebPageLoaded = 0,
        JavaScriptAdded = 1,
        JavaScriptEvaluated = 2,
    }
}
