/*
 * Tracks a charge level clamped to 0..3, mirrors it into a frame index, and keeps a damaged flag
 * that is set from outside. Writing charge below 3 updates curFrame, and a frame above 0 starts a
 * state coroutine that only logs the frame.
 */
using System.Collections;
using UnityEngine;

public class CandyBottle : MonoBehaviour
{
    const int MaxState = 3;
    int _charge = 0;
    int _curFrame = -1;
    bool _isDamaged = false;

    public int curFrame
    {
        get { return _curFrame; }
        set
        {
            // Writing the same value returns early without touching the coroutine.
            if(_curFrame == value)
            {
                return;
            }
            _curFrame = value;

            StopCoroutine(_changeState());
            if (_curFrame > 0)
            {
                StartCoroutine(_changeState());
            }
        }
    }

    public int charge
    {
        get { return _charge; }
        set
        {
            _charge = value;
            _charge = Mathf.Clamp(_charge, 0, MaxState);

            // At full charge (3) curFrame keeps its last value, for example 2.
            if (_charge < MaxState)
            {
                curFrame = _charge;
            }
        }
    }

    public bool isFullCharged
    {
        get { return _charge == MaxState; }
    }

    public bool isDamaged
    {
        get { return _isDamaged; }
        set
        {
            _isDamaged = value;
        }
    }

    public void OnDestroy()
    {
    }

    public void Init()
    {
        charge = 0;
    }

    IEnumerator _changeState()
    {
        Logger.Log("CandyBottle._changeState() _curFrame = " + _curFrame);

        yield return null;
    }
}
