/*
 * Holds a charge level clamped to 0..3 that drives a frame index and a light object, plus a
 * damaged flag set from outside. Init resets the charge and turns the light off. The serialized
 * light reference must be assigned, because every charge write touches it.
 */
using System.Collections;
using UnityEngine;

public class ChristmasTree : MonoBehaviour
{
    [SerializeField]
    GameObject _goLight = null;
    const int MaxState = 3;
    int _charge = 0;
    int _curFrame = -1;
    bool _isDamaged = false;

    public int curFrame
    {
        get { return _curFrame; }
        set
        {
            // Same-value writes return early; frames above 0 start _changeState, which only yields
            // one frame.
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

            if (_charge < MaxState)
            {
                curFrame = _charge;
            }

            // The light shows only at charge 2; reaching 3 turns it off again while curFrame stays
            // at 2.
            if(_charge == 2)
            {
                _goLight.SetActive(true);
            }
            else
            {
                _goLight.SetActive(false);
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
        _goLight = null;
    }

    public void Init()
    {
        charge = 0;
        _goLight.gameObject.SetActive(false);
    }

    IEnumerator _changeState()
    {
        yield return null;
    }
}
