/*
 * Shows or hides a tutorial cutout and, when it is shown, moves it onto one of the preset target
 * transforms. After the default animation clip's length has passed, it reports the cutout's world
 * position to the caller.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorroRa.InGame
{
	public class UITutorialCutout : MonoBehaviour
	{
		public Transform[] targetPosition;

		private Animation bodyAnimation;

		private void Awake()
		{
			this.bodyAnimation = base.gameObject.GetComponent<Animation>();
		}

		public void Show(bool show, int index = 0, Action<Vector3> onFinished = null)
		{
			base.gameObject.SetActive(show);
			if (show)
			{
				// index must be inside targetPosition; there is no bounds check.
				base.transform.position = this.targetPosition[index].position;
				base.StartCoroutine(this.WaitAnimation(delegate
				{
					if (onFinished != null)
					{
						onFinished(base.transform.position);
					}
				}));
			}
		}

		private IEnumerator WaitAnimation(Action onFinished = null)
		{
			// With no Animation or no clip, nothing yields before the callback, so the callback
			// runs at once, inside the StartCoroutine call in Show.
			if (this.bodyAnimation != null && this.bodyAnimation.clip != null)
			{
				yield return new WaitForSeconds(this.bodyAnimation.clip.length);
			}
			if (onFinished != null)
			{
				onFinished();
			}
			yield break;
		}
	}
}
