namespace Momo
{
	/// <summary>
	/// The kind of image component an ImageLocalizer entry swaps per language.
	/// </summary>
	public enum eImageObjectType
	{
		tk2D_Sprite,
		NGUI_Sprite,
		NGUI_Texture
	}
}
