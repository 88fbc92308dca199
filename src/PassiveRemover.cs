public partial class Stage : UnityEngine.MonoBehaviour
{
	private class PassiveRemover : IEvent
	{
		private IPassive _passive;

		public PassiveRemover(IPassive passive)
		{
			_passive = passive;
		}

		public void Process(Stage s)
		{
			// Only when the passive was actually in the list does this event leave the queue and
			// run the next one; otherwise it stays queued.
			if (s._passives.Remove(_passive))
			{
				s.Remove(this);
				if (s._events.Count > 0)
				{
					s._events.First.Value.Process(s);
				}
			}
		}
	}
}
