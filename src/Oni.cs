/*
 * Boss subclass with no members; all behaviour comes from Boss.
 */
using UnityEngine;

public class Oni : Boss
{

}
