/*
 * Tracks a light level clamped to 0..2 that sets a frame index and shows a light object only at
 * the full level. A damaged flag toggles a separate damage object. StirWings restarts a timer
 * coroutine that waits 6.1 s and then starts itself again by name.
 */
using System.Collections;
using UnityEngine;

public class Firefly : MonoBehaviour
{
    [SerializeField]
    GameObject _goLight = null;
    [SerializeField]
    GameObject _damaged = null;

    const int MaxLighten = 2;
    int _lighten = 0;
    int _curFrame = -1;
    bool _isDamaged = false;

    public int curFrame
    {
        get { return _curFrame; }
        set
        {
            if(_curFrame == value)
            {
                return;
            }
            _curFrame = value;
        }
    }

    public int lighten
    {
        get { return _lighten; }
        set
        {
            _lighten = value;
            _lighten = Mathf.Clamp(_lighten, 0, MaxLighten);

            // Any level above 0 maps to frame 1; for example, lighten 2 gives frame 1 with the
            // light on.
            if (_lighten > 0)
            {
                curFrame = 1;
            }
            else
            {
                curFrame = 0;
            }

            if (_lighten == MaxLighten)
            {
                _goLight.SetActive(true);
            }
            else
            {
                _goLight.SetActive(false);
            }
        }
    }

    public bool isFullLighten
    {
        get { return _lighten == MaxLighten; }
    }

    public bool isDamaged
    {
        get { return _isDamaged; }
        set
        {
            _isDamaged = value;

            // Setting the flag, true or false, also stops the wing coroutine by name.
            StopCoroutine("_stirWings");
            _damaged.SetActive(_isDamaged);
        }
    }

    public void OnDestroy()
    {
        _goLight = null;
        _damaged = null;
    }

    public void StirWings()
    {
        StopCoroutine("_stirWings");
        StartCoroutine(_stirWings());
    }

    IEnumerator _stirWings()
    {
        yield return new WaitForSeconds(6f);
        yield return new WaitForSeconds(0.1f);
        StartCoroutine("_stirWings");
    }
}
