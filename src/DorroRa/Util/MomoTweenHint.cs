using UnityEngine;

namespace DorroRa.Util
{
	/// <summary>
	/// The move hint: the object nudges a little toward the world point it could swap with, a few
	/// times, while the over effect pulses in step, then it goes back to where it started.
	/// </summary>
	public class MomoTweenHint : MomoTween
	{
		const float Duration = 1.5f;
		const int Nudges = 3;
		const float Reach = 0.2f;

		public tk2dSprite overEffect;

		Vector3 _restLocal;
		Vector3 _reachLocal;

		/// <summary>
		/// from and to are world points; the nudge is worked out in the parent's space, so the
		/// object stays with its parent if that moves meanwhile.
		/// </summary>
		public void Play(Vector3 from, Vector3 to)
		{
			// A new hint over a running one starts from the rest point.
			Stop();
			_restLocal = transform.localPosition;
			var reach = (to - from) * Reach;
			_reachLocal = transform.parent != null ? transform.parent.InverseTransformVector(reach) : reach;
			Play(from, to, Duration, 0f, Mode.Linear);
		}

		public override void Stop()
		{
			if (!IsPlaying)
				return;
			base.Stop();
			Restore();
		}

		protected override void Apply(float t)
		{
			// 0 -> 1 -> 0 once per nudge.
			float swing = Mathf.PingPong(t * Nudges * 2f, 1f);
			float eased = swing * swing * (3f - 2f * swing);
			transform.localPosition = _restLocal + _reachLocal * eased;
			SetOverAlpha(eased);
		}

		protected override void OnFinish()
		{
			Restore();
		}

		void Restore()
		{
			transform.localPosition = _restLocal;
			SetOverAlpha(0f);
		}

		void SetOverAlpha(float alpha)
		{
			if (overEffect == null)
				return;
			var c = overEffect.color;
			c.a = alpha;
			overEffect.color = c;
		}
	}
}
