namespace Momo
{
	/// <summary>
	/// Which localized font a text takes (Localization.ApplyLocalizedFont): Big takes the big font, any other the small one.
	/// </summary>
	public enum eLocalizedTextSizeType
	{
		Small,
		Big
	}
}
