namespace DorroRa.Data
{
	/// <summary>
	/// Named by the alias in UserData.cs (no member of it is read anywhere).
	/// </summary>
	public class ColorsPopStarLogicParam
	{
	}
}
