namespace Momo
{
	/// <summary>
	/// The kind of text component a TextLocalizer entry drives; only NGUI labels are localized.
	/// </summary>
	public enum eLocalizedTextObjectType
	{
		NGUI,
		tk2D
	}
}
