/*
 * TurnEnd event, queued by CheckCombo while _turnStart is set. On creation it either finds
 * multi-base objects to handle or advances the static _turnEndProcess to the next end-of-turn
 * step, and in both cases clears damaged blocks. GetNextState walks a fixed order of steps: bujang
 * turn, end action, conveyor, freeze snowflake, multiply snowflake, firefly, bomb action. It takes
 * the first pending one at or after a point set by the current step, and falls back to
 * CHECK_OVERFLOW_MAGICPOT when none is pending.
 */
using Momo;
using UnityEngine;

public partial class Stage : UnityEngine.MonoBehaviour
{
	public partial class TurnEnd : IEvent
	{
		private bool _checkCheckMultiBaseObjects;

		public TurnEnd(Stage s)
		{
			// When this is true, _turnEndProcess is left unchanged for this event.
			_checkCheckMultiBaseObjects = s.CheckMultiBaseObjects();
			if (!_checkCheckMultiBaseObjects)
			{
				_turnEndProcess = GetNextState(s, _turnEndProcess);
			}
			s.ClearDamagedBlockThisMatch();
		}

		public TurnEndState GetNextState(Stage s, TurnEndState current)
		{
			TurnEndState result = TurnEndState.NONE;
			// A step counts as pending while its Stage action is still set, or for bujang while
			// bujangTurn is positive; current only chooses where in the order the search begins.
			bool hasBujangTurn = s.Data.bujangTurn > 0;
			bool hasTurnEndAction = s._turnEndAction != null;
			bool hasFreezeSnowFlake = s._freezeSnowFlakeAction != null;
			bool hasMultiplySnowFlake = s._multiplySnowFlakeAction != null;
			bool hasFirefly = s._equipFireflyLightAction != null;
			bool hasBombEndAction = s._bombEndAction != null;
			bool hasConveyor = s._conveyorAction != null;
			// For example, from NONE with no bujang turns, no end action and a conveyor action
			// set, the result is CHECK_CONVEYOR; with nothing set at all it is
			// CHECK_OVERFLOW_MAGICPOT.
			switch (current)
			{
			case TurnEndState.NONE:
				if (hasBujangTurn)
				{
					result = TurnEndState.CHECK_BUJANG;
				}
				else if (hasTurnEndAction)
				{
					result = TurnEndState.CHECK_END_ACTION;
				}
				else if (hasConveyor)
				{
					result = TurnEndState.CHECK_CONVEYOR;
				}
				else if (hasFreezeSnowFlake)
				{
					result = TurnEndState.CHECK_FREEZE_SNOWFLAKE;
				}
				else if (hasMultiplySnowFlake)
				{
					result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
				}
				else if (hasFirefly)
				{
					result = TurnEndState.CHECK_FIREFLY;
				}
				else if (hasBombEndAction)
				{
					result = TurnEndState.CHECK_BOMB_ACTION;
				}
				else
				{
					result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				}
				break;
			// Each earlier step only moves the search past itself, so bujang, end action and
			// conveyor can each be chosen at most once per pass from NONE.
			case TurnEndState.CHECK_BUJANG:
				if (hasTurnEndAction)
				{
					result = TurnEndState.CHECK_END_ACTION;
				}
				else if (hasConveyor)
				{
					result = TurnEndState.CHECK_CONVEYOR;
				}
				else if (hasFreezeSnowFlake)
				{
					result = TurnEndState.CHECK_FREEZE_SNOWFLAKE;
				}
				else if (hasMultiplySnowFlake)
				{
					result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
				}
				else if (hasFirefly)
				{
					result = TurnEndState.CHECK_FIREFLY;
				}
				else if (hasBombEndAction)
				{
					result = TurnEndState.CHECK_BOMB_ACTION;
				}
				else
				{
					result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				}
				break;
			case TurnEndState.CHECK_END_ACTION:
				if (hasConveyor)
				{
					result = TurnEndState.CHECK_CONVEYOR;
				}
				else if (hasFreezeSnowFlake)
				{
					result = TurnEndState.CHECK_FREEZE_SNOWFLAKE;
				}
				else if (hasMultiplySnowFlake)
				{
					result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
				}
				else if (hasFirefly)
				{
					result = TurnEndState.CHECK_FIREFLY;
				}
				else if (hasBombEndAction)
				{
					result = TurnEndState.CHECK_BOMB_ACTION;
				}
				else
				{
					result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				}
				break;
			case TurnEndState.CHECK_CONVEYOR:
				if (hasFreezeSnowFlake)
				{
					result = TurnEndState.CHECK_FREEZE_SNOWFLAKE;
				}
				else if (hasMultiplySnowFlake)
				{
					result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
				}
				else if (hasFirefly)
				{
					result = TurnEndState.CHECK_FIREFLY;
				}
				else if (hasBombEndAction)
				{
					result = TurnEndState.CHECK_BOMB_ACTION;
				}
				else
				{
					result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				}
				break;
			// These four share one tail that restarts at multiply snowflake, so a pending multiply
			// snowflake or firefly action is chosen again even after its own step. For example,
			// from CHECK_FIREFLY with the multiply action still set, the result is
			// CHECK_MULTIPLY_SNOWFLAKE. Freeze snowflake is not offered again from here.
			case TurnEndState.CHECK_FREEZE_SNOWFLAKE:
			case TurnEndState.CHECK_MULTIPLY_SNOWFLAKE:
			case TurnEndState.CHECK_FIREFLY:
			case TurnEndState.CHECK_OVERFLOW_MAGICPOT:
				if (hasMultiplySnowFlake)
				{
					result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
				}
				else if (hasFirefly)
				{
					result = TurnEndState.CHECK_FIREFLY;
				}
				else if (hasBombEndAction)
				{
					result = TurnEndState.CHECK_BOMB_ACTION;
				}
				else
				{
					result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				}
				break;
			case TurnEndState.CHECK_BOMB_ACTION:
				// After the bomb action only the magic-pot check remains, whatever else is still
				// pending.
				result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				break;
			default:
				result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
				break;
			}
			return result;
		}
	}
}
