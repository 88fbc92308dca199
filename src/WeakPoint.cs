/*
 * Empty component; adds no fields or behaviour beyond MonoBehaviour.
 */
using UnityEngine;

public class WeakPoint : MonoBehaviour
{

}
