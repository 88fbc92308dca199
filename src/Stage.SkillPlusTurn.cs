/*
 * A passive that runs once: it highlights the turn counter, shows a turn trail for the stored
 * extra turns, then removes itself.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
	class SkillPlusTurn : IPassive
	{
		Stage _stage = null;
		int _plusTurn = 0;

		public SkillPlusTurn(int plusTurn)
		{
			this._plusTurn = plusTurn;
		}

		public override void Process(Stage s)
		{
			_stage = s;
			_stage.InGameUI.HighlightText_Turn(true);
			_stage.ShowTurnTrail(_plusTurn, false);
			
			_stage.Remove(this);
		}
	}
}
