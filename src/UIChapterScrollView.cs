using UniRx;
using UnityEngine;

/// <summary>
/// Watches the planet (chapter) scroll view and publishes how near it rests to a planet: 1 when a
/// planet is centred, falling to 0 halfway between two. The lobby fades its buttons with it.
/// </summary>
public class UIChapterScrollView : MonoBehaviour
{
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIWrapContent wrapContent;

	public readonly ReactiveProperty<double> uniRxChapterScrollingValue = new ReactiveProperty<double>(1d);

	void Update()
	{
		if (scrollView == null)
			scrollView = GetComponentInChildren<UIScrollView>(true);
		if (wrapContent == null)
			wrapContent = GetComponentInChildren<UIWrapContent>(true);
		if (scrollView == null || wrapContent == null || wrapContent.itemSize <= 0)
			return;

		Vector3 p = scrollView.transform.localPosition;
		float along = scrollView.movement == UIScrollView.Movement.Vertical ? p.y : p.x;
		float frac = Mathf.Repeat(along / wrapContent.itemSize, 1f);
		uniRxChapterScrollingValue.Value = 1d - 2d * Mathf.Min(frac, 1f - frac);
	}

	void OnDestroy()
	{
		uniRxChapterScrollingValue.Dispose();
	}
}
