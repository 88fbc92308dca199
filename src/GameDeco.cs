/*
 * Animates a set of decoration objects into view. Each one is reset to zero scale, then scaled up
 * in turn on a spring ease. After that, those that have an Animation play it after a random delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameDeco : MonoBehaviour
{
	public GameObject[] _deco;

	public bool _randomAni;

	public void ShowAppearAni()
	{
		for (int i = 0; i < this._deco.Length; i++)
		{
			if (this._deco[i].GetComponent<Animation>())
			{
				this._deco[i].GetComponent<Animation>().Stop();
			}
			// Zero scale keeps each deco invisible while active until its tween reaches it.
			this._deco[i].transform.localScale = Vector3.zero;
			this._deco[i].SetActive(true);
		}
		base.StartCoroutine(this.StartAppearAni());
	}

	public void HideDeco()
	{
		for (int i = 0; i < this._deco.Length; i++)
		{
			this._deco[i].SetActive(false);
		}
	}

	private IEnumerator StartAppearAni()
	{
		for (int i = 0; i < this._deco.Length; i++)
		{
			// Decos start 0.2 s apart, so with three decos the last tween starts at 0.6 s and ends
			// at 1.1 s.
			yield return new WaitForSeconds(0.2f);
			LeanTween.scale(this._deco[i], Vector3.one, 0.5f).setEase(LeanTweenType.easeSpring).setOnComplete(new Action(this.ShowCloudAni));
		}
		yield break;
	}

	/// <summary>
	/// Runs once for each finished tween, and each run schedules every animated deco again, each
	/// time with a new random delay between 0 and 1.5 s.
	/// </summary>
	private void ShowCloudAni()
	{
		for (int i = 0; i < this._deco.Length; i++)
		{
			if (this._deco[i].GetComponent<Animation>())
			{
				float time = UnityEngine.Random.Range(0f, 1.5f);
				base.StartCoroutine(this.StartRandomAni(this._deco[i], time));
			}
		}
	}

	private IEnumerator StartRandomAni(GameObject obj, float time)
	{
		yield return new WaitForSeconds(time);
		// The deco may have been destroyed during the wait, for example when the controller swaps
		// zones.
		if (obj != null)
		{
			obj.GetComponent<Animation>().Play();
		}
		yield break;
	}
}
