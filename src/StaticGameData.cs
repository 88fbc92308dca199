/// <summary>Fixed game values.</summary>
public static class StaticGameData
{
	/// <summary>The "no vehicle" id, shown for a friend that has not logged in (vehicle ids follow it).</summary>
	public const int NoneLogonTransportID = (int)DorroRa.ItemId.TransportEmpty;
}
