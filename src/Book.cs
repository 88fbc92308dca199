using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The page-curl book (Book Page Curl asset, as the game modified it) that an AutoFlip turns: the
/// open page pair and the event raised when a page has been turned.
/// </summary>
public class Book : MonoBehaviour
{
	public int currentPage = 0;

	public UnityEvent OnFlip = new UnityEvent();

	/// <summary>
	/// Back to the first page pair, as the book was when it first opened.
	/// </summary>
	public void InitObjectToStart()
	{
		currentPage = 0;
	}

	/// <summary>
	/// Ends a turn in the given direction: right to left opens the next pair, left to right the
	/// previous one (never before the first), then OnFlip is raised.
	/// </summary>
	public void Flipped(FlipMode mode)
	{
		if (mode == FlipMode.RightToLeft)
		{
			currentPage += 2;
		}
		else
		{
			currentPage = Mathf.Max(0, currentPage - 2);
		}

		OnFlip.Invoke();
	}
}
