public partial class Stage : UnityEngine.MonoBehaviour
{
	private class PassiveInserter : IEvent
	{
		private IPassive _passive;

		public PassiveInserter(IPassive passive)
		{
			_passive = passive;
		}

		public void Process(Stage s)
		{
			s._passives.AddLast(_passive);
			s.Remove(this);
			// After removing itself, the inserter runs the new first event of _events in this same
			// call.
			if (s._events.Count > 0)
			{
				s._events.First.Value.Process(s);
			}
		}
	}
}
