/*
 * Holds an animation and an anchor reference; Play only logs a warning and does not use its thief
 * or callback.
 */
using UnityEngine;
using System;

public class FoundThief : MonoBehaviour
{
    public Animation    _anim = null;
    public Transform    _anchor = null;

    public void Play(Thief thief, Action next)
    {
        Logger.LogWarning("[FoundThief]It needs to restore Play()");
    }
}
