/*
 * Ends a combo chain. Outside party time, and while scores apply, it announces the highest combo
 * tier reached and sends no announcement below Lv1. It then zeroes the combo and queues TurnEnd or
 * MoveEnd at the front before leaving the queue.
 */
using Momo;
using UnityEngine;

public partial class Stage : UnityEngine.MonoBehaviour
{
	public class CheckCombo : IEvent
	{
		public void Process(Stage s)
		{
			int combo = Scoreboard.instance.combo;
			if (!s.isPartyTime && Scoreboard.instance.isApplyScore)
			{
				if (combo >= ConstantValues.CommonDefine.comboCount_Lv3)
				{
					s.NotifyCombo(Combo.Excellent);
				}
				else if (combo >= ConstantValues.CommonDefine.comboCount_Lv2)
				{
					s.NotifyCombo(Combo.Great);
				}
				else if (combo >= ConstantValues.CommonDefine.comboCount_Lv1)
				{
					s.NotifyCombo(Combo.Good);
				}
			}
			Scoreboard.instance.combo = 0;
			// _turnStart is the static flag that TurnStart's constructor sets; it is false after a
			// magic swap.
			if (_turnStart)
			{
				s.AddFirst(new TurnEnd(s));
			}
			else
			{
				s.AddFirst(new MoveEnd(s));
			}
			s.Remove(this);
		}
	}
}
