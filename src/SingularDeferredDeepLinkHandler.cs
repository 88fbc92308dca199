/// <summary>
/// Implementers receive a deferred deep link as a string through OnDeferredDeepLink.
/// </summary>
public interface SingularDeferredDeepLinkHandler
{
	void OnDeferredDeepLink(string deepLink);
}
