/*
 * Plain record pairing an ID and data type with two strings.
 */
using UnityEngine;

public class GameInfoTableField
{
    public int DataID;
    public eGameDataType DataType;
    public string Name = string.Empty;
    public string Additive = string.Empty;
}
