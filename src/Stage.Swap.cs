/*
 * Carries out a block swap as a stage event. _Swap checks that the blocks are pickable and handles
 * the magic-swap shortcut, then asks Query whether the pair forms a hyper combination, a normal
 * match or nothing. Both blocks are tweened through moveTweenAction, and its completion callback
 * acts on that outcome. With no match, Exchange is called again and a second tween runs; otherwise
 * hyper or match handling queues TurnStart and other events. Stage input is off while tweening,
 * and the event removes itself from the stage when its path ends.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Stage : MonoBehaviour
{
	partial class Swap : IEvent
	{
		/// <summary>
		/// Bit values, so a single result can carry Match and HyperBang together, as the &amp;
		/// tests below check.
		/// </summary>
		protected enum EQueryResult
		{
			None = 0x00,
			Match = 0x01,
			HyperCombination = 0x02,
			HyperBang = 0x04,
		}

		void _Swap(Stage s)
		{
			_stage = s;

			// If either jewel that is present can't be picked, the event is handed to PumpEvent
			// and nothing is swapped.
			if (lhs != null && !lhs.IsPickable || rhs != null && !rhs.IsPickable)
			{
				s.PumpEvent(this);
				return;
			}

			// 교체 하려는 블럭들을 알림
			s.NotifyBlockSwap(lhs, rhs);

			int save_order = lhs ? lhs.sprite.SortingOrder : 0;

			// 마법사의 토끼나 일괄 지우기, 닌자의 꼬마폭탄 교체시에 마법봉의 lhs와 rhs는 교체 하지 않습니다.
			IsExchangedData = !(rhs != null && rhs.hyperCategory == HyperCategory.I && lhs.hyperCategory != HyperCategory.I && lhs.isChangeable || rhs != null && rhs.hyperCategory == HyperCategory.TargetBall && lhs.IsHyper && lhs.hyperCategory != HyperCategory.TargetBall && lhs.isChangeable);
			if (IsExchangedData || lhs.hyperCategory == HyperCategory.I)
			{
				Exchange();
			}

			// Magic swaps skip animation and matching: Fall and TurnStart are queued and the event
			// ends at once.
			if (_magicSwap)
			{
				DoMagicSwap();
				_stage.Remove(this);
				_action = delegate(Stage ss) { };
				return;
			}

			if (lhs != null)
			{
				lhs.swapping = true;
			}

			if (rhs != null)
			{
				rhs.swapping = true;
			}

			// Within this method, input comes back on only in the no-match path, after its second
			// tween ends.
			_stage.inputEnabled = false;

			var moveTweenAction = new System.Action<System.Action, Jewel>((onTweenCompleted, sineScale) => {
				// tweenCount rises as each tween starts and falls as each completes, so
				// onTweenCompleted fires when the last running tween ends. Example: two tweens go
				// 1, 2, then 1, 0 and fire.
				int tweenCount = 0;
				System.Action onCompleted = () => {
					if (--tweenCount == 0)
						onTweenCompleted();

				};

				if (swapEffect_lhs == null && lhs != null)
				{
					AudioController.Play(AudioNames.InGame.SFX_Block_Switch);
					swapEffect_lhs = lhs.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_swapeff, (eff) =>
					{
						eff.SetParent(lhs.transform);
						eff.SetEmission(true);
					});
				}

				if (lhs != null)
				{
					// 이런 경우는 교체 요청한 블럭이 능력 사용중인 히어로 블럭일 경우에만 발생합니다.
					if (IsExchangedData)
					{
						LeanTween.moveLocal(lhs.gameObject, Vector3.zero, s._swapDuration).setEase(LeanTweenType.easeOutSine).setOnStart(() => {
							tweenCount++;
						}).setOnComplete(onCompleted);
					}
					else if (rhs != null)
					{
						// Without exchanged data, lhs flies to rhs's world position and is hidden
						// on arrival, with rhs drawn two orders above it; save_order keeps rhs's
						// old order.
						save_order = rhs.sprite.SortingOrder;
						rhs.SetSpriteOrder(lhs.sprite.SortingOrder + 2);

						LeanTween.move(lhs.gameObject, rhs.transform.position, s._swapDuration).setEase(LeanTweenType.easeOutBack).setOnStart(() => {
							tweenCount++;
						}).setOnComplete(() => {
							lhs.Hide(true);
							if(onCompleted != null)
								onCompleted();
						});
					}

					if (swapEffect_rhs == null && rhs != null)
					{
						AudioController.Play(AudioNames.InGame.SFX_Block_Switch);
						swapEffect_rhs = rhs.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_swapeff, (eff) =>
						{
							eff.SetParent(rhs.transform);
							eff.SetEmission(true);
						});
					}

					// Pairs meant to go off at once play the burst animation on rhs instead of a
					// tween, so they add nothing to tweenCount.
					if (rhs != null)
					{
						// hyper + hyper, hyperI + R3 이런 경우는 바로 터트려 버립니다.
						if ((rhs.IsHyper && lhs.IsHyper && rhs.hyperCategory != HyperCategory.I && rhs.hyperCategory != HyperCategory.TargetBall) ||
							(lhs.hyperCategory == HyperCategory.I && rhs.isChangeable) ||
							(lhs.hyperCategory == HyperCategory.TargetBall && rhs.hyperCategory != HyperCategory.I && rhs.IsHyper))
						{
							// 스왑하지 않고, 교체만 하는 경우..
							// HyperI와 다른블록이 교체하는데... 다른블럭도 IsHyper이면 여기로구나..
							rhs.Animator.StopAndPlay(JewelAnimator.eAniType.Block_SkillBurstMove, null);
						}
						else
						{
							LeanTween.moveLocal(rhs.gameObject, Vector3.zero, s._swapDuration).setEase(LeanTweenType.easeOutSine).setOnStart(() => {
								tweenCount++;
							}).setOnComplete(onCompleted);
						}
					}
				}

				if (sineScale != null)
				{
					// sineScale scales out and back once, each half taking half the swap duration.
					LeanTween.scale(sineScale.gameObject, this.scaleVector, s._swapDuration * 0.5f).setLoopPingPong(1);
				}
			});

			// lhs is drawn two orders above rhs so it passes over it during the tween.
			save_order = lhs ? lhs.sprite.SortingOrder : 0;
			if (lhs != null && rhs != null)
			{
				lhs.SetSpriteOrder(rhs.sprite.SortingOrder + 2);
			}

			HashSet<Jewel> matchSet = null;
			EQueryResult queryResult = Query(out matchSet);

			// 3매치 미발생의 경우
			if (queryResult == EQueryResult.None)
			{
				// No match: after the first tween, Exchange runs again, sprite orders are reset
				// and a second tween runs with rhs pulsing. Only when that ends are the swapping
				// flags cleared, input re-enabled and the event removed.
				moveTweenAction(
					delegate()
					{
						Exchange();

						// 돌아갈 떄 모든 내용들을 원래대로 돌려 놓는다.
						if (lhs != null) lhs.SetSpriteOrder(save_order);

						if (rhs != null && lhs != null)
						{
							save_order = rhs.sprite.SortingOrder;
							rhs.SetSpriteOrder(lhs.sprite.SortingOrder + 2);
						}

						moveTweenAction(() => {
							SwapFXRelease();

							if (lhs != null) lhs.swapping = false;
							if (rhs != null)
							{
								rhs.swapping = false;
								rhs.SetSpriteOrder(save_order);
							}

							_stage.inputEnabled = true;

							NotMatched();
							_stage.Remove(this);
						}, rhs);
					}, lhs);

				// The rollback notice goes out right away, before either tween has finished.
				s.NotifyBlockSwapRollBack();
			}
			// 하이퍼 조합, 
			else if (queryResult == EQueryResult.HyperCombination)
			{
				// Hyper combination: a single tween pass with no pulse, after which rhs is hidden
				// and the combination is queued.
				moveTweenAction(() => {
					SwapFXRelease();

					if (lhs != null)
					{
						lhs.swapping = false;
						lhs.SetSpriteOrder(save_order);
					}

					if (rhs != null)
					{
						rhs.swapping = false;
						rhs.Hide(true);
					}

					DoHyperCombinaton();

					_stage.NotifyBlockSwapComplete();
					_stage.Remove(this);
				}, null);
			}
			// 하이퍼 구슬 교체 or 매치의 경우
			else
			{
				moveTweenAction(() => {
					SwapFXRelease();

					if (lhs != null)
					{
						lhs.swapping = false;
						lhs.SetSpriteOrder(save_order);
					}

					if (rhs != null)
					{
						rhs.swapping = false;
					}

					UpdateMoveDirection();

					if ((queryResult & EQueryResult.HyperBang) != 0)
					{
						// turnStart is true only when no normal match will also start a turn, so
						// the turn begins once.
						DoHyperBang((queryResult & EQueryResult.Match) == 0);
					}

					if ((queryResult & EQueryResult.Match) != 0)
					{
						Match(matchSet);
					}

					_stage.NotifyBlockSwapComplete();
					_stage.Remove(this);
				}, null);
			}

			_action = delegate (Stage ss) {};
		}

		void SwapFXRelease()
		{
			if (swapEffect_lhs != null)
			{
				swapEffect_lhs.SetEmission(false);
				swapEffect_lhs.Stop();
				swapEffect_lhs = null;
			}

			if (swapEffect_rhs != null)
			{
				swapEffect_rhs.SetEmission(false);
				swapEffect_rhs.Stop();
				swapEffect_rhs = null;
			}
		}

		public void UpdateMoveDirection()
		{
			// lhs gets the reverse of the direction from lhs's hold to rhs's hold, and rhs gets
			// that direction itself; for example, North gives lhs South and rhs North. Any other
			// result only logs.
			switch (baseHold_lhs.GetNeighborDir(baseHold_rhs))
			{
				case LPDirection.North: if (lhs != null) { lhs.moveDirection = LPDirection.South; } if (rhs != null) { rhs.moveDirection = LPDirection.North; } break;
				case LPDirection.NorthEast: if (lhs != null) { lhs.moveDirection = LPDirection.SouthWest; } if (rhs != null) { rhs.moveDirection = LPDirection.NorthEast; } break;
				case LPDirection.NorthWest: if (lhs != null) { lhs.moveDirection = LPDirection.SouthEast; } if (rhs != null) { rhs.moveDirection = LPDirection.NorthWest; } break;
				case LPDirection.South: if (lhs != null) { lhs.moveDirection = LPDirection.North; } if (rhs != null) { rhs.moveDirection = LPDirection.South; } break;
				case LPDirection.SouthEast: if (lhs != null) { lhs.moveDirection = LPDirection.NorthWest; } if (rhs != null) { rhs.moveDirection = LPDirection.SouthEast; } break;
				case LPDirection.SouthWest: if (lhs != null) { lhs.moveDirection = LPDirection.NorthEast; } if (rhs != null) { rhs.moveDirection = LPDirection.SouthWest; } break;
				default: Logger.Log("Left hand side jewel  is not a neighbor of right one."); break;
			}
		}

		protected EQueryResult Query(out HashSet<Jewel> matchedJewelSet)
		{
			// 두개다 하이퍼 블럭일 경우 하이퍼 조합이 발생합니다.
			bool hyperCombination = lhs != null && rhs != null &&
				((lhs.IsHyper && rhs.IsHyper) ||
				 ((lhs.hyperCategory == HyperCategory.I ||
				   lhs.hyperCategory == HyperCategory.P) && !rhs.IsNotEffectedByHoney && !rhs.IsEventBlock) ||
				 (!lhs.IsNotEffectedByHoney && (rhs.hyperCategory == HyperCategory.I ||
										   rhs.hyperCategory == HyperCategory.P) && !lhs.IsEventBlock));

			if (hyperCombination == true)
			{
				matchedJewelSet = null;
				return EQueryResult.HyperCombination;
			}

			EQueryResult result = (EQueryResult)(_stage.judge.Query(out matchedJewelSet, lhs, rhs) ? 1 : 0);
			return result;
		}

		protected void DoHyperBang(bool turnStart)
		{
			if (turnStart)
			{
				UpdateMoveDirection();
				_stage.AddFirst(new Stage.TurnStart(_magicSwap));
			}

			if (lhs != null && lhs.IsHyper)
			{
				// Each hyper paints its own hold's color tile first when the other hold's tile is
				// active, then bangs.
				if (baseHold_rhs.IsActiveColorTile)
				{
					baseHold_lhs.DrawingColorTile();
				}
				lhs.Bang(false);
			}
			if (rhs != null && rhs.IsHyper)
			{
				if (baseHold_lhs.IsActiveColorTile)
				{
					baseHold_rhs.DrawingColorTile();
				}
				rhs.Bang(false);
			}

			if (turnStart)
			{
				Scoreboard.instance.Match();
			}
		}

		protected void DoHyperCombinaton()
		{
			UpdateMoveDirection();

			// 매치된 목록이 와서는 안된다.
			_stage.AddFirst(new Stage.HyperCombination(lhs, rhs, lhs.category, false));
			// Both events are added with AddFirst, TurnStart after HyperCombination.
			_stage.AddFirst(new Stage.TurnStart(_magicSwap));
			Scoreboard.instance.Match();
		}

		protected void DoMagicSwap()
		{
			// Fall is added only when none is queued, so repeated magic swaps don't add a second
			// one; TurnStart is always added.
			if (!_stage.HasEvent(typeof(Stage.Fall)))
			{
				_stage.AddFirst(new Stage.Fall(_stage, false));
			}

			_stage.AddFirst(new Stage.TurnStart(_magicSwap));
		}


		protected void Match(HashSet<Jewel> matchedJewelSet)
		{
			// 지워진 내역에 lhs혹은 rhs가 있을 경우에만 턴 소모
			if (matchedJewelSet.Contains(lhs))
			{
				UpdateMoveDirection();
				_stage.judge.Apply();
				_stage.AddFirst(new Stage.TurnStart(_magicSwap));
			}
			else if (matchedJewelSet.Contains(rhs))
			{
				// Reached only when lhs isn't in the set, so the judge's changes are applied and
				// TurnStart is queued once, even when both blocks matched.
				UpdateMoveDirection();
				_stage.judge.Apply();
				_stage.AddFirst(new Stage.TurnStart(_magicSwap));
			}
		}

		protected void NotMatched()
		{
			// Only simulation runs queue a clear check after a swap that made no match.
			if (_stage.isSimulation)
			{
				_stage.AddEvent_CheckClear();
			}
		}
	}
}
