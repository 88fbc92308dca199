namespace DorroRa.Network
{
	/// <summary>Called when the retries of a request are used up.</summary>
	public delegate void OnRetryFailed();

	/// <summary>Called with the transport's error text when a request fails to reach the server.</summary>
	public delegate void OnNetworkError(string error);
}
