using UnityEngine;

namespace DorroRa.Util
{
	/// <summary>
	/// Tweens the local scale of its object.
	/// </summary>
	public class MomoTweenScale : MomoTween
	{
		protected override void Apply(float t)
		{
			transform.localScale = Vector3.Lerp(_from, _to, t);
		}
	}
}
