/// <summary>
/// Plain fields grouping a user number, a token, three version parts and OS details.
/// </summary>
public struct sNetworkInfo
{
	public long userNo;

	public string token;

	public int majorVer;

	public int minorVer;

	public int buildNo;

	public STAR_OSType osType;

	public string osName;
}
