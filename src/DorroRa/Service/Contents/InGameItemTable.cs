namespace DorroRa.Service.Contents
{
	/// <summary>
	/// Named by the InGameItemInfo alias in Stage.cs (no member of it is read anywhere).
	/// </summary>
	public class InGameItemTable
	{
		public class ItemInfo
		{
		}
	}
}
