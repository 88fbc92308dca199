/*
 * Event that, unless created for a magic swap, spends one turn clamped at 0 and runs the
 * turn-start and bomb-start actions. For levels up to 30 it also sends an app event with the
 * used-turn count.
 */
using Momo;
using DorroRa.Network;

public partial class Stage : UnityEngine.MonoBehaviour
{
	public class TurnStart : IEvent
	{
		public TurnStart(bool magicSwap)
		{
			// Static flag that CheckCombo later reads to choose between TurnEnd and MoveEnd.
			_turnStart = !magicSwap;
		}

		public void Process(Stage s)
		{
			if (_turnStart)
			{
				// Goes through the turn setter, so usedTurn already counts this turn when it is
				// sent below.
				s.turn--;
				if (s.turn < 0)
				{
					s.turn = 0;
				}
				if (s._turnStartAction != null)
				{
					s._turnStartAction();
				}
				if (s._bombStartAction != null)
				{
					s._bombStartAction();
				}
				if (s.mapIndex <= 30)
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEventKeyR("Funnel Level Match Times_Lv", $"STAGE_FINISHED_{s.mapIndex}", null, AppEventParam.New("StageNo", s.mapIndex), AppEventParam.New("Count", s.usedTurn));
				}
			}
			s.RetryPlayChargeTurn();
			s.Remove(this);
		}
	}
}
