/*
 * Shows or hides a mission check mark, and plays its sprite animation each time it is shown.
 */
using UnityEngine;

public class UIMissionCheckMark : MonoBehaviour
{
	public tk2dSpriteAnimator checkSpriteAnimation;

	public void SetActive(bool active)
	{
		base.gameObject.SetActive(active);
		if (active)
		{
			this.checkSpriteAnimation.Play();
		}
	}
}
