/*
 * Plays a one-shot break effect. StartEventBlockEffect stores a callback and shows the effect. A
 * coroutine plays the animation, waits for the length of the breakFireflyLight clip, then hides
 * the effect and invokes the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakEventBlock : MonoBehaviour
{
    [SerializeField]
    private GameObject _effect1;
    [SerializeField]
    private Animation _ani1;
    private System.Action _endAction;
    // Use this for initialization
    void Start()
    {
        // The effect stays hidden until it is started.
        _effect1.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartEventBlockEffect(System.Action end)
    {
        _endAction = end;
        _effect1.SetActive(true);
        StartCoroutine(Effect1Pahse());
    }

    IEnumerator Effect1Pahse()
    {
        _ani1.Play();
        // The wait comes from the clip's own length, so it follows any change to the clip.
        yield return new WaitForSeconds(_ani1.GetClip("breakFireflyLight").length);
        _effect1.SetActive(false);
        if (_endAction != null)
        {
            _endAction();
        }
    }

   
}
