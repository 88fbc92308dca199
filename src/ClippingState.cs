/// <summary>
/// Three states numbered from zero: None, Clipping, then Hiding.
/// </summary>
public enum ClippingState
{
	None,
	Clipping,
	Hiding
}
