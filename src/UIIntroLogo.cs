/*
 * Plays the logo sound and starts tween group 0 of the logo. After 2 seconds, waited in two steps,
 * it starts group 1, then waits another second before calling onComplete.
 */
using System;
using System.Collections;
using Momo;
using UnityEngine;
using DorroRa;

public class UIIntroLogo : MonoBehaviour
{
	public GameObject m_Logo;

	public IEnumerator StartLogo(Action onComplete)
	{
		Logger.LogAppTaskTime("Momo Logo Start");
		AudioController.Play(AudioNames.CorpLogo.MomoBI);

		UITweener[] tweener = m_Logo.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweener.Length; i++)
		{
			if (tweener[i].tweenGroup == 0)
				tweener[i].enabled = true;
		}

		yield return new WaitForSeconds(		0.37f		);
		yield return new WaitForSeconds(		1.63f		);

		for (int i = 0; i < tweener.Length; i++)
		{
			if (tweener[i].tweenGroup == 1)
				tweener[i].enabled = true;
		}

		yield return new WaitForSeconds(1f);

		if (null != onComplete)
			onComplete();
		
		Logger.LogAppTaskTime("Momo Logo Finished");
	}
}
