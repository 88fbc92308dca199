/*
 * Armor subclass with no members; all behaviour comes from Armor.
 */
using UnityEngine;

public class OniHorn : Armor
{

}
