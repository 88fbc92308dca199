/*
 * Shild subclass with no members; all behaviour comes from Shild.
 */
using UnityEngine;

public class OniClub : Shild
{

}
