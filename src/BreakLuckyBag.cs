/*
 * Plays a two-phase break effect. StartLuckyBagEffect stores a callback and shows the first
 * effect. After the length of the breakLuckyBag1 clip, the first effect is hidden and the second
 * is shown. After the length of the breakLuckyBag2 clip, the second effect is hidden and the
 * callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakLuckyBag : MonoBehaviour
{
    [SerializeField]
    private GameObject _effect1;
    [SerializeField]
    private Animation _ani1;
    [SerializeField]
    private GameObject _effect2;
    [SerializeField]
    private Animation _ani2;
    private System.Action _endAction;
    // Use this for initialization
    void Start()
    {
        // Both phases stay hidden until the effect is started.
        _effect1.SetActive(false);
        _effect2.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void StartLuckyBagEffect(System.Action end)
    {
        _endAction = end;
        _effect1.SetActive(true);
        StartCoroutine(Effect1Pahse());
    }

    IEnumerator Effect1Pahse()
    {
        _ani1.Play();
        yield return new WaitForSeconds(_ani1.GetClip("breakLuckyBag1").length);
        // The second phase starts only after the first clip's full length.
        SetEffect2Pahse();
    }

    void SetEffect2Pahse()
    {
        _effect1.SetActive(false);
        _effect2.SetActive(true);
        StartCoroutine(Effect2Pahse());
    }

    IEnumerator Effect2Pahse()
    {
        _ani2.Play();
        yield return new WaitForSeconds(_ani2.GetClip("breakLuckyBag2").length);
        _effect2.SetActive(false);
        if (_endAction != null)
        {
            // The callback runs only after both phases have finished.
            _endAction();
        }
    }
}
