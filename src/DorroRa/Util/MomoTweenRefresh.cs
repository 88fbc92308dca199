using UnityEngine;

namespace DorroRa.Util
{
	/// <summary>
	/// The shuffle effect of one jewel: its local position goes to the new place while switchSprite,
	/// laid over the jewel with the old image, fades out, so the old colour turns into the new one.
	/// </summary>
	public class MomoTweenRefresh : MomoTween
	{
		public tk2dSprite switchSprite;

		void Awake()
		{
			if (switchSprite != null)
				return;

			// Added at run time, so the overlay is made here, in the collection of the jewel's own
			// sprite.
			var source = GetComponentInChildren<tk2dSprite>();
			var overlay = new GameObject("SwitchSprite");
			overlay.transform.parent = transform;
			overlay.transform.localPosition = Vector3.zero;
			overlay.transform.localScale = Vector3.one;
			switchSprite = overlay.AddComponent<tk2dSprite>();
			if (source != null)
				switchSprite.SetSprite(source.Collection, source.spriteId);
			overlay.SetActive(false);
		}

		protected override void OnBegin()
		{
			switchSprite.gameObject.SetActive(true);
		}

		protected override void Apply(float t)
		{
			transform.localPosition = Vector3.Lerp(_from, _to, t);
			var c = switchSprite.color;
			c.a = 1f - t;
			switchSprite.color = c;
		}

		protected override void OnFinish()
		{
			switchSprite.gameObject.SetActive(false);
		}

		public override void Stop()
		{
			base.Stop();
			if (switchSprite != null)
				switchSprite.gameObject.SetActive(false);
		}
	}
}
