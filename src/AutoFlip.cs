using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns a page of its Book by script (Book Page Curl asset, as the game modified it): the turn
/// runs over AnimationFramesCount steps spread across PageFlipTime seconds, reporting each step to
/// onUpdate, and a turn asked for while another runs is ignored.
/// </summary>
public class AutoFlip : MonoBehaviour
{
	public Book ControledBook;
	public float PageFlipTime = 1f;
	public int AnimationFramesCount = 40;

	public Action<int> onUpdate;

	private bool isFlipping = false;
	public bool IsFlipping { get { return isFlipping; } }

	public void FlipRightPage()
	{
		if (isFlipping)
			return;

		StartCoroutine(FlipPage(FlipMode.RightToLeft));
	}

	public void FlipLeftPage()
	{
		if (isFlipping)
			return;

		StartCoroutine(FlipPage(FlipMode.LeftToRight));
	}

	private IEnumerator FlipPage(FlipMode mode)
	{
		isFlipping = true;

		float frameTime = PageFlipTime / AnimationFramesCount;
		for (int i = 0; i < AnimationFramesCount; i++)
		{
			if (onUpdate != null)
				onUpdate(i);

			yield return new WaitForSeconds(frameTime);
		}

		// The turn is over before the book's listeners run, so they may start the next one.
		isFlipping = false;
		ControledBook.Flipped(mode);
	}
}
