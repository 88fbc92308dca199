/// <summary>
/// eLocalization is 1 and eMapData is 2; zero has no name.
/// </summary>
public enum ePatchType
{
	eLocalization = 1,
	eMapData
}
