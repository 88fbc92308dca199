/*
 * Plays sounds from animation events, where the event's string parameter names the sound and a
 * positive int parameter caps how many times it plays. Counts are kept per sound name and reset on
 * each enable, so the cap applies per activation.
 */
using DorroRa;
using UnityEngine;
using System.Collections.Generic;
using Momo;

namespace DorroRa.UI
{
	/// <summary>
	/// UI에서 소리 재생
	/// </summary>
	public class UISoundPlay : MonoBehaviour
	{
        Dictionary<string, int> playCount = new Dictionary<string, int>();

		void OnEnable()
		{
			Logger.LogWarning("UISoundPlay::OnEnable");
			playCount.Clear();
		}
		public void PlaySound(AnimationEvent value)
		{
			if (!string.IsNullOrEmpty(value.stringParameter))
			{

				// Zero or a negative value means no cap: the sound plays on every event.
				if (value.intParameter <= 0)
				{
					AudioController.Play(value.stringParameter);
				}
				else
				{
					if(!playCount.ContainsKey(value.stringParameter))
					{
						playCount.Add(value.stringParameter, 0);
					}
					playCount[value.stringParameter] = playCount[value.stringParameter] + 1;

					// The count keeps rising on every event; e.g. with a cap of 2 the first two
					// events play and later ones stay silent until the next enable.
					if (value.intParameter >= playCount[value.stringParameter])
					{
						Logger.LogWarning("UISoundPlay::AudioController.Play " + value.stringParameter);
						AudioController.Play(value.stringParameter);
					}
				}
			}
		}


	}

	



}
