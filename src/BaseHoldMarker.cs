/*
 * Shows a marker sprite at a given position and hides it with a fade. Hide fades out over the
 * given time and then runs a completion callback. Show cancels any hide still in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseHoldMarker : MonoBehaviour
{
    public tk2dSprite image;
    public bool isShowFade = true;

    public void Show(Vector3 position, int sortingOrder)
    {
        // Stopping coroutines first keeps a pending Hide callback from firing after the marker has
        // been shown again.
        StopAllCoroutines();

        transform.SetPositionAndRotation(position, Quaternion.identity);
        image.SortingOrder = sortingOrder;

        if (isShowFade)
        {
            image.FadeIn(0.1f);
        }
    }

    public void Hide(float time, Action completed)
    {
        // On an inactive object Hide returns at once, and completed is never invoked.
        if (!gameObject.activeSelf)
            return;

        image.FadeOut(time);
        StartCoroutine(WaitForTime(time, completed));
    }

    protected IEnumerator WaitForTime(float time, Action onNext)
    {
        yield return new WaitForSeconds(time);

        if (onNext != null)
            onNext();
    }
}
