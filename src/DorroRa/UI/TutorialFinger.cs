using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>
	/// The pointing finger of the tutorial popup: taps in place (Click) or slides again and again from
	/// one point to another to show a drag (Drag); Hide stops it and hides it.
	/// </summary>
	public class TutorialFinger : MonoBehaviour
	{
		public enum State
		{
			None,
			Click,
			Drag
		}

		[SerializeField] private float clickScale = 0.8f;
		[SerializeField] private float clickTime = 0.4f;
		[SerializeField] private float dragTime = 1f;

		private State _state = State.None;
		public State CurrentState { get { return _state; } }

		/// <summary>
		/// The finger's widgets are drawn from this depth up, in their order under the finger.
		/// </summary>
		public void SetDepth(int depth)
		{
			var widgets = GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].depth = depth + i;
			}
		}

		public void SetState(State state)
		{
			Stop();
			_state = state;

			if (state == State.Click)
			{
				LeanTween.scale(gameObject, Vector3.one * clickScale, clickTime * 0.5f).setLoopPingPong();
			}
		}

		/// <summary>
		/// Slides from one world position to the other, starting over from the first each time.
		/// </summary>
		public void PlayDraged(Vector3 from, Vector3 to)
		{
			Stop();
			_state = State.Drag;

			transform.position = from;
			LeanTween.move(gameObject, to, dragTime).setFrom(from).setLoopClamp();
		}

		public void Hide()
		{
			Stop();
			_state = State.None;
			gameObject.SetActive(false);
		}

		private void Stop()
		{
			LeanTween.cancel(gameObject);
			transform.localScale = Vector3.one;
		}

		private void OnDestroy()
		{
			LeanTween.cancel(gameObject);
		}
	}
}
