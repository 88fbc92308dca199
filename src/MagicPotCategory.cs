/// <summary>
/// Six pot kinds numbered 0 to 5, with Flower as the zero default.
/// </summary>
public enum MagicPotCategory
{
	Flower,
	Rainbow,
	Vrt,
	Asc,
	Dsc,
	Random
}
