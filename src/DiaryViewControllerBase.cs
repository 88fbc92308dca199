using UnityEngine;

/// <summary>
/// A page view of the diary (constellations, story toons). The diary shows and hides its views and tells
/// them when a page flip starts, advances and ends; a view flipped away is hidden when the flip ends.
/// </summary>
public class DiaryViewControllerBase : MonoBehaviour
{
	protected bool isShowingByFlip;
	protected int flipFramesCount;

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void OnStartFlipAnimation(bool isShow, int aniFramesCount)
	{
		isShowingByFlip = isShow;
		flipFramesCount = aniFramesCount;
	}

	public virtual void UpdateFlipAnimation(int frameIndex)
	{
	}

	public virtual void OnFinishedFlipAnimation()
	{
		if (!isShowingByFlip)
			Hide();
	}

	public virtual void OnClose()
	{
	}
}
