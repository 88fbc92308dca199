/// <summary>
/// Ranks Good through Awesome as 1 to 4, with Unknown as the zero default.
/// </summary>
public enum Combo
{
	Unknown,
	Good,
	Great,
	Excellent,
	Awesome
}
