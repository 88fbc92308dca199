/*
 * Serialized durability value exposed through a plain read/write property.
 */
using UnityEngine;

public class ThiefWall : MonoBehaviour
{
    [SerializeField]
    private int _durability;

    public int durability
    {
        get { return _durability; }
        set { _durability = value; }
    }
}
