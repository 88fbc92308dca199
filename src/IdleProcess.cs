/*
 * Passive that counts idle time and shows a hint after Times.HintPeriod. It also queues an
 * IdleEffect once RandomBlockAnimationPeriod has passed since the last one. Any busy frame resets
 * both timers.
 */
using static Momo.ConstantValues;
using UnityEngine;

public partial class Stage : UnityEngine.MonoBehaviour
{
	private class IdleProcess : IPassive
	{
		private Stage _stage;

		private float _accumulated;

		private float _blinkTime;

		public IdleProcess(Stage s)
		{
			_stage = s;
			_blinkTime = Time.time;
		}

		public override void Process(Stage s)
		{
			if (s.isBusy)
			{
				_accumulated = 0f;
				_blinkTime = Time.time;
				return;
			}
			// Hint time only grows while input is enabled, but the blink timer keeps running
			// either way.
			if (s.inputEnabled)
			{
				_accumulated += Time.deltaTime;
			}
			if (_accumulated > Times.HintPeriod)
			{
				s.Hint();
				_accumulated = 0f;
			}
			if (Time.time - _blinkTime > Times.RandomBlockAnimationPeriod)
			{
				_blinkTime = Time.time;
				s.AddFirst(new IdleEffect(s));
			}
		}
	}
}
