/*
 * Drives a per-frame callback with values sampled from an AnimationCurve until the elapsed time
 * reaches the value LastKeyTime returns, then fires an optional completion callback. Play starts a
 * coroutine that shares the timing fields with Stop, and Stop clears both callbacks, so
 * SetOnUpdate and SetOnComplete must be called again before each Play.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorroRa.Util
{
	public class UpdateFactorByCurve : MonoBehaviour
	{
		bool hasCompleteCallback = false;
		System.Action onComplete;
		
		bool hasUpdateCallback = false;
		System.Action<float> onUpdateFloat;
		
		float durationTime;
		float t = 0;
		float fStartTime = 0;
		float elapsedTime = 0;
		bool isPlaying = false;
		
		AnimationCurve animationCurve;
		
		Coroutine coroutine;
		
		private void Reset()
		{
			fStartTime = 0;
			elapsedTime = 0;
			t = 0;
		}

		public void Stop()
		{
			isPlaying = false;
			Reset();
			hasUpdateCallback = false;
			if (null != onUpdateFloat)
			{
				onUpdateFloat = null;
			}
			
			hasCompleteCallback = false;
			if (null != onComplete)
			{
				onComplete = null;
			}
			
			if (null != coroutine)
			{
				StopCoroutine(coroutine);
				coroutine = null; 
			}
		}

		public void Play(AnimationCurve curve)
		{
			Reset();
			animationCurve = curve;
			durationTime = curve.LastKeyTime();
			isPlaying = true;
			coroutine = StartCoroutine(OnUpdateFactor());
		}
		
		IEnumerator OnUpdateFactor()
		{
			// The curve is sampled before time advances: with a duration of 1.0 and 0.25 s frames,
			// it is read at 0, 0.25, 0.5 and 0.75, and then the loop exits.
			while (elapsedTime < durationTime)
			{
				if (false == isPlaying) 
				{
					yield break;
				}
				t = animationCurve.Evaluate(elapsedTime);
				elapsedTime += Time.deltaTime;
				if (true == hasUpdateCallback && null != onUpdateFloat)
				{
					onUpdateFloat(t);
				}
				yield return true;
			}
			
			if (true == hasCompleteCallback && null != onComplete)
			{
				onComplete();
			}
			// Stop runs after onComplete, so anything the callback sets up through Play or the
			// setters is cleared and stopped here.
			Stop();
		}
		
		public void SetOnUpdate(System.Action<float> onUpdate)
		{
			onUpdateFloat = onUpdate;
			hasUpdateCallback = true;
		}
		
		public void SetOnComplete(System.Action onComplete)
		{
			this.onComplete = onComplete;
			hasCompleteCallback = true;
		}
	}
}
