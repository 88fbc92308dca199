using System;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
	/// <summary>
	/// A wave across the board from the bottom-left corner: every tick the jewels of the next
	/// diagonal (column + row) that the skip test lets through get the per-jewel action. Once the
	/// last diagonal is reached and the jewels' own animations are over, the completion runs and the
	/// event leaves the queue. Made with the stage alone it is the idle blink of the plain jewels.
	/// </summary>
	public class IdleEffect : IEvent
	{
		const float BlinkTick = 0.04f;
		const int StepCount = MAX_BASE_WIDTH + MAX_BASE_HEIGHT - 1;

		protected readonly Stage _stage;
		readonly float _tick;
		readonly Action<Jewel> _perJewel;
		readonly Action _onComplete;
		readonly Func<Jewel, bool> _skip;

		int _step;
		float _elapsed;
		float _end;

		public IdleEffect(Stage s) : this(s, BlinkTick, Blink, null, IsNotPlainJewel)
		{
		}

		public IdleEffect(Stage s, float tick, Action<Jewel> perJewel, Action onComplete, Func<Jewel, bool> skip)
		{
			_stage = s;
			_tick = tick;
			_perJewel = perJewel;
			_onComplete = onComplete;
			_skip = skip;
		}

		public void Process(Stage s)
		{
			while (_step < StepCount && _step * _tick <= _elapsed)
			{
				PlayDiagonal(s, _step);
				_step++;
			}

			if (_step >= StepCount && _elapsed >= _end)
			{
				s.Remove(this);
				_onComplete?.Invoke();
				return;
			}

			_elapsed += Time.deltaTime;
		}

		void PlayDiagonal(Stage s, int diagonal)
		{
			var baseholds = s.baseholds;
			if (baseholds == null)
				return;

			for (int x = 0; x < baseholds.Length && x <= diagonal; x++)
			{
				int y = diagonal - x;
				if (baseholds[x] == null || y >= baseholds[x].Length)
					continue;

				var bh = baseholds[x][y];
				var jewel = bh != null ? bh.jewel : null;
				if (jewel == null || (_skip != null && _skip(jewel)))
					continue;

				_perJewel?.Invoke(jewel);
				_end = Mathf.Max(_end, _elapsed + Play(jewel, x));
			}
		}

		/// <summary>
		/// The wave's own animation on one jewel; returns how long it plays.
		/// </summary>
		protected virtual float Play(Jewel jewel, int column)
		{
			return 0f;
		}

		static void Blink(Jewel jewel)
		{
			var animator = jewel.Animator;
			if (animator.GetAnimationClipLength(JewelAnimator.eAniType.Block_Idle) > 0f)
				animator.StopAndPlay(JewelAnimator.eAniType.Block_Idle, animator.LoopScalingOnSpecialBlock);
		}

		static bool IsNotPlainJewel(Jewel jewel)
		{
			return jewel.isAlreadyBang
				|| jewel.IsHide
				|| jewel.equipment != Equipment.None
				|| jewel.basehold == null
				|| jewel.basehold.isNotMovableByFixture;
		}
	}

	/// <summary>
	/// The shuffle wave: each jewel it reaches shows the change from its old image to the colour
	/// the shuffle gave it (Jewel.PlayRefresh), swinging left on the left half of the board, right
	/// on the right half and in place in the middle column.
	/// </summary>
	public class RefreshEffect : IdleEffect
	{
		public RefreshEffect(Stage s, float tick, Action<Jewel> perJewel, Action onComplete, Func<Jewel, bool> skip)
			: base(s, tick, perJewel, onComplete, skip)
		{
		}

		protected override float Play(Jewel jewel, int column)
		{
			const int middle = MAX_BASE_WIDTH / 2;
			var clip = column < middle ? JewelAnimator.eAniType.Block_SwitchJewel_L
				: column > middle ? JewelAnimator.eAniType.Block_SwitchJewel_R
				: JewelAnimator.eAniType.Block_SwitchJewel_P;
			return jewel.PlayRefresh(Vector3.zero, jewel.category, clip);
		}
	}
}
