/*
 * Runs a boost item sequence on the attached Animation: one In clip, one or more Throw clips, then
 * an Out clip. Animation events call Event_Throw, which hands ItemStartPosition to the caller, and
 * Event_End, which advances through the end delegate for that clip; these delegates are reassigned
 * as the sequence goes on. onFinished runs after Out ends.
 */
using UnityEngine;

namespace DorroRa.InGame
{
	[RequireComponent(typeof(Animation))]
	public class BoostItemEvent : MonoBehaviour
	{
		public enum AnimationType
		{
			BoostItem_In,
			BoostItem_Out,
			BoostItem_Throw,
		}

		private Animation _animation;

		public Transform ItemStartPosition;

		protected System.Action<Transform> onThrowAction;
		protected System.Action onEndAction_In;
		protected System.Action onEndAction_Out;
		protected System.Action onEndAction_Throw;
		public int ItemDepth = 300;
		private int throwCount = 0;

		/// <summary>
		/// _throwcount sets how many Throw clips play; 0 or less still plays one, because the count
		/// is decremented before it is checked.
		/// </summary>
		public void PlayIn(System.Action<Transform> onThrow, System.Action onFinished, int _throwcount = 1)
		{
			throwCount = _throwcount;
			if (_animation == null)
			{
				_animation = gameObject.GetComponent<Animation>();
			}
			if (_animation != null)
			{
				onThrowAction = onThrow;
				onEndAction_In = PlayThrow;
				onEndAction_Out = onFinished;
				_animation.Stop();
				_animation.Play(AnimationType.BoostItem_In.ToString());
			}
		}

		protected void PlayThrow()
		{
			OnThrow(ref throwCount);

			if (_animation != null)
			{
				_animation.Stop();
				_animation.Play(AnimationType.BoostItem_Throw.ToString());
			}
		}

		/// <summary>
		/// With a count of 2, the first throw leaves 1 and queues another Throw; the second leaves
		/// 0 and queues Out.
		/// </summary>
		private void OnThrow(ref int count)
		{
			--count;
			if (count <= 0)
			{
				onEndAction_Throw = PlayOut;
			}
			else
			{
				onEndAction_Throw = PlayThrow;
			}
		}

		protected virtual void PlayOut()
		{
			if (_animation != null)
			{
				_animation.Stop();
				_animation.Play(AnimationType.BoostItem_Out.ToString());
			}
		}

		public void Event_End(AnimationType type)
		{
			switch (type)
			{
				case BoostItemEvent.AnimationType.BoostItem_In:
					if (onEndAction_In != null)
					{
						onEndAction_In();
					}
					break;
				case BoostItemEvent.AnimationType.BoostItem_Out:
					if (onEndAction_Out != null)
					{
						onEndAction_Out();
					}
					break;
				case BoostItemEvent.AnimationType.BoostItem_Throw:
					if (onEndAction_Throw != null)
					{
						onEndAction_Throw();
					}
					break;
			}
		}

		public void Event_Throw()
		{
			if (onThrowAction != null)
			{
				onThrowAction(ItemStartPosition);
			}
		}
	}
}
