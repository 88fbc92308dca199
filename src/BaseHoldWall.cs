/// <summary>
/// Wall flags: S and N take 1 and 2; four others use bits 0x10 to 0x80.
/// </summary>
public enum BaseHoldWall
{
	None,
	S,
	N,
	ES = 0x10,
	EN = 0x20,
	WS = 0x40,
	WN = 0x80
}
