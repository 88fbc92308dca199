/*
 * Scales every TweenScale on this object and its children from From to To, each with its own
 * random start delay. Reset configures the tweens on first use and snaps them back to From; Play
 * restarts them all and calls onComplete once the slowest possible tween has finished.
 */
using System;
using UnityEngine;
using System.Collections;

public class TweenScaleGroup : MonoBehaviour
{
    public AnimationCurve GroupCurve;

    public Vector3 From = Vector3.zero;

    public Vector3 To = Vector3.one;

    public float MinDelay;

    public float MaxDelay = 0.2f;

    public float Length = 0.25f;

    private bool initialized;

    private TweenScale[] tweenScaleGroup;

    public void Reset()
    {
        if (!initialized)
        {
            Initialize();
        }

        foreach (var tween in tweenScaleGroup)
        {
            tween.enabled = false;
            tween.gameObject.transform.localScale = tween.from;
        }
    }
    
    public void Play(Action onComplete = null)
    {
        // tweenScaleGroup is only filled by Initialize, which only Reset calls, so Play does
        // nothing before the first Reset.
        if (tweenScaleGroup.IsNullOrEmpty())
        {
            return;
        }

        StartCoroutine(PlayTweens(onComplete));
    }

    private IEnumerator PlayTweens(Action onComplete)
    {
        foreach (var tween in tweenScaleGroup)
        {
            tween.enabled = true;
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        // MaxDelay plus Length bounds the latest finish, since each delay lies between MinDelay
        // and MaxDelay.
        yield return new WaitForSeconds(MaxDelay + Length);

        if (onComplete != null) onComplete();
    }

    private void Initialize()
    {
        initialized = true;

        tweenScaleGroup = gameObject.GetComponentsInChildren<TweenScale>();

        if (!tweenScaleGroup.IsNullOrEmpty())
        {
            foreach (var tween in tweenScaleGroup)
            {
                tween.animationCurve = GroupCurve;
                tween.from = From;
                tween.to = To;
                tween.duration = Length;
                // Delays are drawn once here and reused by every later Play.
                tween.delay = UnityEngine.Random.Range(MinDelay, MaxDelay);
            }
        }
    }
}
