/*
 * Event queued by CheckCombo when _turnStart is false, as after a magic swap. Its constructor
 * either finds multi-base objects to handle or picks the next step into the static
 * _turnEndProcess, which it shares with TurnEnd. Process then runs that step's pending action and
 * clears it. After that it either waits for ready jewels to fall or queues a Match; for any other
 * step it adds the clear check.
 */
using Momo;
using UnityEngine;

public partial class Stage : UnityEngine.MonoBehaviour
{
	public class MoveEnd : IEvent
	{
		private bool _checkCheckMultiBaseObjects;

		public MoveEnd(Stage s)
		{
			// When this is true, _turnEndProcess is left as it is; damaged blocks are cleared
			// either way.
			_checkCheckMultiBaseObjects = s.CheckMultiBaseObjects();
			if (!_checkCheckMultiBaseObjects)
			{
				_turnEndProcess = GetNextState(s, _turnEndProcess);
			}
			s.ClearDamagedBlockThisMatch();
		}

		/// <summary>
		/// Ignores current: a pending multiply snowflake wins over firefly, and with neither set
		/// the result is CHECK_OVERFLOW_MAGICPOT, which Process handles in its default case.
		/// </summary>
		public TurnEndState GetNextState(Stage s, TurnEndState current)
		{
			TurnEndState result = TurnEndState.NONE;
			bool hasMultiplySnowFlake = s._multiplySnowFlakeAction != null;
			bool hasFirefly = s._equipFireflyLightAction != null;
			if (hasMultiplySnowFlake)
			{
				result = TurnEndState.CHECK_MULTIPLY_SNOWFLAKE;
			}
			else if (hasFirefly)
			{
				result = TurnEndState.CHECK_FIREFLY;
			}
			else
			{
				result = TurnEndState.CHECK_OVERFLOW_MAGICPOT;
			}
			return result;
		}

		public void Process(Stage s)
		{
			if (_checkCheckMultiBaseObjects)
			{
				s.ClearBigHammer();
				// Jewels still waiting mean a fall is added at the front once effects finish; with
				// none waiting, matching is queued directly.
				if (Jewel.readyCount > 0)
				{
					s.AddFirst(new WaitForEffect(delegate
					{
						s.AddFallFirstly();
					}));
				}
				else
				{
					s.AddLast(new Match());
				}
			}
			else
			{
				switch (_turnEndProcess)
				{
				case TurnEndState.CHECK_MULTIPLY_SNOWFLAKE:
					if (s._multiplySnowFlakeAction != null)
					{
						s._multiplySnowFlakeAction();
						// Nulling the action keeps it from running again on a later step.
						s._multiplySnowFlakeAction = null;
					}
					if (Jewel.readyCount > 0)
					{
						s.AddFirst(new WaitForEffect(delegate
						{
							s.AddFallFirstly();
						}));
					}
					else
					{
						s.AddLast(new Match());
					}
					break;
				case TurnEndState.CHECK_FIREFLY:
					if (s._equipFireflyLightAction != null)
					{
						s._equipFireflyLightAction();
						s._equipFireflyLightAction = null;
					}
					if (Jewel.readyCount > 0)
					{
						s.AddFirst(new WaitForEffect(delegate
						{
							s.AddFallFirstly();
						}));
					}
					else
					{
						s.AddLast(new Match());
					}
					break;
				// Both the magic-pot step and NONE end here in the clear check.
				default:
					s.AddEvent_CheckClear();
					break;
				}
			}
			s.Remove(this);
		}
	}
}
