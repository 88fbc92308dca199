// Stand-in for an unidentified performance-test SDK (PerftestManager) the network client tags with the user id:
// it keeps the id and sends nothing.
public static class PerftestManager
{
	public static string Id { get; private set; }
	public static void SetId(string id) { Id = id; }
}
