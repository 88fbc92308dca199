/*
 * Drives the animated destruction of board blocks as passive objects nested in Stage: plain
 * matched bursts, question-box openings, rainbow balls that fire staggered rays at targets, and
 * rockets that clear cells outward from both ends. Work is staged through chained callbacks:
 * animator completions, effect events and DelegationWorker timed delays, so most results arrive
 * well after a constructor returns. Each burst skips cells that
 * stage.ContainsDamagedBlockThisMatch reports, so overlapping bursts in one match hit a cell once.
 * Effects come from and go back to stage.flyweights. Each passive removes itself from the stage
 * when its chain ends or when it cannot start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using DorroRa.InGame;

public partial class Stage : MonoBehaviour
{
	public partial class MatchedBlockBurst : BurstToNotifyNeighbor
	{
		public static readonly float BlockScaleTime = 0.2f;
		public static readonly Vector3 ShrinkBlockScale = new Vector3(0.75f, 0.75f, 1f);

        /// <summary>
        /// Bursts a batch of blocks. It returns at once on an empty array. Damage propagation is
        /// reset to on, then possibly turned off for this call. Each non-null block not yet damaged
        /// this match gets its colour tile and fixture prepared, then must pass CheckBurst. Only
        /// jewel-breakable blocks go on to CustomizedBurst or to the per-block action chosen by
        /// blockScaleEffect.
        /// </summary>
        private void Burst(Stage stage, BaseHold[] blocksToBurst, bool enableBurstHyper, bool hideHyper, bool useItem, bool disableDamagePropagation, bool blockScaleEffect, bool drawingTile)
		{
			if (blocksToBurst.Length <= 0)
				return;

            // 폭발 전파 활성화.
            damagePropagation = true;

            // Runs after the flag is reset to true, so whatever this call changes is not
            // overwritten later in this method.
            if (disableDamagePropagation)
            {
                DisableDamagePropagation();
            }

            if (!enableBurstHyper)
			{
				// When hyper bursts are disabled, the caller's drawingTile is replaced. It becomes
				// true if any non-null block has an active colour tile; for example [null,
				// inactive, active] gives true.
				drawingTile = blocksToBurst.ToList().Exists(b => (null != b && true == b.IsActiveColorTile));
			}
		
			Action<BaseHold> playBlockMatchAniAndBurstAction = null;

			if (blockScaleEffect)
			{
				// Every block overwrites UnloadTiming, so after the loop it holds the value from
				// the last animated block. The burst itself waits for the Block_Match animation to
				// finish.
				playBlockMatchAniAndBurstAction = block => 
				{
					block.SpecialBlockTargetedBlock = true;
					UnloadTiming = block.jewel.Animator.StopAndPlay(
						JewelAnimator.eAniType.Block_Match,
						() => { Burst(stage, block, hideHyper); });
				};
			}
			else
			{
				// Without the scale effect the block bursts immediately, with no animation.
				playBlockMatchAniAndBurstAction = block => { Burst(stage, block, hideHyper); };
			}

			foreach (var block in blocksToBurst)
			{
				if (block == null)
					continue;

				var blockID = block.IDbyCoord;
				// A block already hit in this match is skipped entirely, before any tile painting
				// or fixture work.
				if (stage.ContainsDamagedBlockThisMatch(blockID))
					continue;

				// Painting happens before CheckBurst, so a block that later fails CheckBurst still
				// has its tile drawn and CheckedColorTile cleared.
				if (drawingTile)
				{
                    block.DrawingColorTile();
                    block.CheckedColorTile = false;
				}

                // The fixture is readied even when the jewel is not burst further down.
                if (block.isDamagedFixture)
                {
                    block.ReadyToDamageAttachment();
                }

                if (!block.CheckBurst(enableBurstHyper))
                    continue;

                if (true == block.isJewelBreakable)
                {
                    if (true == IsNeedCustomizedBurst(block))
                    {
                        // Receives true when propagation was turned off for this call, because the
                        // flag is negated.
                        CustomizedBurst(stage, block, !damagePropagation);
                    }
                    else if (null != playBlockMatchAniAndBurstAction)
                    {
                        playBlockMatchAniAndBurstAction.Invoke(block);
                    }
                }
            }
		}

		/// <summary>
		/// Returns false only for a null block; otherwise it plays the default burst effect and
		/// returns true. A hyper block that is not being hidden keeps its jewel and has its sprite
		/// scale reset to 1. Any other non-rainbow block is marked as targeted and its jewel hidden
		/// per hideJewel. A rainbow block gets only the effect.
		/// </summary>
		private bool Burst(Stage stage, BaseHold block, bool hideHyper = false, bool hideJewel = true)
		{
			if (block == null)
				return false;

			stage.PlayDefaultBurstEffect(block, block.category, null);

			if (block.IsHyper && !hideHyper)
			{
				block.jewel.sprite.transform.localScale = Vector3.one;
			}
			else if (!block.isRainbow)
			{
				block.SpecialBlockTargetedBlock = true;

				if (block.jewel != null)
					block.jewel.Hide(hideJewel);
			}

			return true;
		}

		/// <summary>
		/// Removes this passive from the stage's list.
		/// </summary>
		private void Unload(Stage stage)
		{
			stage.Remove(this);
		}

        /// <summary>
        /// For each non-null block holding a jewel, lava or jelly, neighbours are notified only
        /// while damagePropagation is still on. Fixture damage is applied separately and does not
        /// depend on that flag.
        /// </summary>
        private void DamageAttachment(Stage stage, BaseHold[] blocksToBurst, bool useItem)
		{
			foreach (var block in blocksToBurst)
			{
				if (block == null)
					continue;
				
                if ( (block.jewel != null) || block.ContainObject(Momo.PrefabNames.Lava) || block.ContainObject(Momo.PrefabNames.Jelly) )
                {
                    if (true == damagePropagation)
                    {
					    NotifyBlockDamagedToNeighbors(stage, block, useItem);
                    }
                }

                if (block.isDamagedFixture)
                    block.DamageAttachment(useItem /*isNeedBurstJelly*/, block.QuestionBoxOpen /*isPlayEffect*/);
			}
		}
	}

	public class OpenQuestionBox : BurstToNotifyNeighbor
	{
		public static readonly string QuestionText = "gre94168";
		
		/// <summary>
		/// Removes itself at once when the target has no jewel, or is pared or already damaged.
		/// Otherwise it damages the attachment without jelly or effect and records the normal-block
		/// achievement. It then opens the box either immediately or after the Block_QuestionBox
		/// animation. Either path ends with stage.Remove once MisteryBang or the null-jewel path
		/// calls onNext.
		/// </summary>
		public OpenQuestionBox(Stage stage, BaseHold target, bool useScaleEffect, bool damagedToNeighbors = true)
		{
			if (null == target.jewel)
			{
				stage.Remove(this);
				return;
			}
			
			if (target.IsPared || target.IsAlreadyDamaged())
			{
				stage.Remove(this);
				return;
			}

            target.DamageAttachment(false, false);

            // 여기에서 category를 먼저 저장한다(jewel이 사라질 수 있기 때문에! )
            Category blockCategory = target.jewel.category;
			// The position is captured together with the category, before the jewel can disappear.
			Vector3 effectPosition = target.transform.position;

            //'?' 블럭이지만 베이스 홀 위에 재료물초가 있는 경우
            //중첩 시 무한 루프 빠질 수 있으니 주의.
            stage.AchieveNormalBlock(blockCategory, target);

			if (useScaleEffect == false)
			{
				PlayBurstEffect(stage, target.jewel, blockCategory, effectPosition, damagedToNeighbors,
                    onNext: () => { stage.Remove(this); });

				return;
			}

			// Set for the length of the opening animation. BurstJewelByRocket reads it so that it
			// does not start a second question-box burst on this hold. It is cleared in
			// PlayBurstEffect.
			target.jewel.isOpenQuestionBoxAni = true;

			target.jewel.Animator.StopAndPlay(
				JewelAnimator.eAniType.Block_QuestionBox,
				() =>
				{
					// target.jewel is read again when the animation ends. If the jewel is gone by
					// then, PlayBurstEffect only calls onNext.
					PlayBurstEffect(stage, target.jewel, blockCategory, effectPosition, damagedToNeighbors,
                        onNext: () => { stage.Remove(this); });
				});
		}

		/// <summary>
		/// Always returns true; RainbowBurst and RocketBurst override it the same way.
		/// </summary>
		public override bool HoldStageUpdate()
		{
			return true;
		}

        /// <summary>
        /// With no jewel, only onNext runs. Otherwise it plays the sound, optionally notifies
        /// neighbours with useItem false, and resets the sprite scale. The MisteryBang completion
        /// then calls onNext before clearing the animation flag.
        /// </summary>
        private void PlayBurstEffect(Stage stage, Jewel jewel, Category blockCategory, Vector3 effectPosition, bool damagedToNeighbors, Action onNext)
		{
			if (null == jewel)
			{
				if (null != onNext)
					onNext();

                // The == test above and ReferenceEquals disagree only when the type's equality
                // operator reports a non-null reference as null. In that case the flag is still
                // cleared.
                if (!object.ReferenceEquals(null, jewel))
                    jewel.isOpenQuestionBoxAni = false;
				return;
			}
            AudioController.Play(AudioNames.InGame.BreakQuestionBox);

            //일반 폭발 시 물초까지 깨짐.
            if ( true == damagedToNeighbors )
                NotifyBlockDamagedToNeighbors(stage, jewel.basehold, false);

			jewel.sprite.gameObject.transform.localScale = Vector3.one;

			jewel.MisteryBang( () => 
			{
				if (null != onNext) 
					onNext();

                jewel.isOpenQuestionBoxAni = false;
			});
		}
	}

	// 레인보우 블럭 폭발.
	public class RainbowBurst : BurstToNotifyNeighbor
	{
		private Stage _stage;
		/// <summary>
		/// Pooled effect that carries the whole burst sequence. It is returned to flyweights in the
		/// play completion callback.
		/// </summary>
		private DorroRa.InGame.RainbowBallBurstEffect burstEffect;
		/// <summary>
		/// Cleanup returned by ShootPointRayFromRainbowBall. It is run only in the final
		/// BurstTargets completion callback.
		/// </summary>
		private Action releaseBaseHoldAttached;
		private bool drawingTile;
		private readonly float _sineCurvePowerMin 	= 30f;
		private readonly float _sineCurvePowerMax 	= 60f;
		/// <summary>
		/// Gap between ray launches. Only targets that are actually shot advance it, so the fourth
		/// valid target launches at 0.36 s.
		/// </summary>
		private readonly float _delaySecondsToNextRay = 0.12f;
		/// <summary>
		/// Flight time of each ray. A target is handled this long after its ray starts.
		/// </summary>
		private readonly float _shootTime = 0.35f;
		/// <summary>
		/// Starts at 1.5 s but is replaced by the effect's own burstDelayTime before anything waits
		/// on it.
		/// </summary>
		private float _burstDelayTime = 1.5f;

		private List<BaseHold> markerList = new List<BaseHold>();
        private List<MomoEffectBase> targetEffectList = new List<MomoEffectBase>();

		/// <summary>
		/// Hides the rainbow jewel, and bangs a combined ball if one is given; either ball's active
		/// colour tile turns tile drawing on. An empty target list, or a failed effect creation,
		/// calls onBurstComplete and removes the passive. Otherwise the effect's event shakes the
		/// stage, damages the rainbow ball's attachment (unless an item was used), notifies
		/// neighbours and fires the rays. Its completion bursts all targets and then finishes.
		/// </summary>
		public RainbowBurst(Stage stage, BaseHold rainbowBall, BaseHold combiBall, List<BaseHold> baseHoldsToBreak, HyperCategory typeToHyperize, Action onBurstComplete,
                            bool useItem)
		{
			_stage = stage;

			rainbowBall.jewel.Hide(false);
			
            _stage = stage;

			drawingTile = rainbowBall.IsActiveColorTile;

			if (null != combiBall)
			{
				drawingTile |= combiBall.IsActiveColorTile;
				combiBall.jewel.Hide(true);
				combiBall.jewel.SetNormal();
				combiBall.jewel.NormalBang(false, true);
			}

			if (null == baseHoldsToBreak || baseHoldsToBreak.Count == 0)
			{
				Logger.Log("[RainbowBurst]no jewels to break");
				
                if (null != onBurstComplete)
					onBurstComplete();

				stage.Remove(this);
				return;
			}
			
			// The as cast yields null both when the pool returns nothing and when the component is
			// another type. The null check below covers both cases.
			burstEffect = CreateMomoEffect(Momo.PrefabNames.Effect.RainbowBalllBurst, rainbowBall.transform.position) as RainbowBallBurstEffect;
			
			if (null == burstEffect)
			{
				if (null != onBurstComplete)
					onBurstComplete();

				stage.Remove(this);
				return;
			}

			releaseBaseHoldAttached = null;

			Notify(stage, rainbowBall.jewel, HyperCategory.I);

			burstEffect.Play(
				_onEvent: ( eventValue ) =>
				{
					_stage.Shake("RainbowBallBurst");
					
					if (null != rainbowBall)
					{
						if (false == useItem)
							rainbowBall.DamageAttachment(false, false);
			
						NotifyBlockDamagedToNeighbors(_stage, rainbowBall);
					}
					
					// Each target in baseHoldsToBreak triggers exactly one onShooted call, on
					// whichever path it takes. The counter therefore reaches Count once every ray
					// has resolved.
					int shotCount = 0;
					releaseBaseHoldAttached = ShootPointRayFromRainbowBall(
													rainbowBall.jewel,
													baseHoldsToBreak,
													typeToHyperize,
													() =>
											        {
												        shotCount += 1;
												        if (shotCount == baseHoldsToBreak.Count)
												        { 
													        // Setting the counter to Int32.MinValue keeps any
													        // later call from matching Count again. For example,
													        // with three targets a fourth call would give
													        // MinValue + 1, not 3.
													        shotCount = Int32.MinValue;
												            if (null != burstEffect)
                                                            {
                                                                _burstDelayTime = burstEffect.burstDelayTime;

                                                                DelegationWorker.DriveCoroutineWaitForSeconds(_burstDelayTime, () =>
                                                                {
                                                                    AudioController.Play("SFX_Block_Rainbow_1");

                                                                    burstEffect.PlayEffect((GameObject effectPrefab) =>
                                                                    {
                                                                        rainbowBall.PlayMomoEffect(effectPrefab, null, null);
                                                                    });

					                                                burstEffect.Stop();
                                                                });
												            }
												        }
											        });
				},
				_onComplete: () =>
				{
					rainbowBall.jewel.Hide(true);
					
					stage.flyweights.Release(burstEffect);

					stage.NotifyBurstHyperBlock(HyperCategory.I);

					// The returned duration is not needed here, because completion is signalled
					// through the oncomplete callback, which also releases markers and pop
					// effects.
					float timeToOnComplete = BurstTargets(stage, baseHoldsToBreak.ToArray(), drawingTile, oncomplete: () => 
					{
						if (null != onBurstComplete)
							onBurstComplete();
						
						if (null != releaseBaseHoldAttached)
							releaseBaseHoldAttached();

						stage.Remove(this);
					});
				});
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

        /// <summary>
        /// Returns null when the pool gives no object or the object has no MomoEffectBase
        /// component.
        /// </summary>
        private MomoEffectBase CreateMomoEffect(string prefabName, Vector3 pos)
        {
            GameObject fxGameObject = _stage.CreateFlyweightObject(prefabName, pos);
            MomoEffectBase fx= null;

            if (null != fxGameObject)
            {
                fx = fxGameObject.GetComponent<MomoEffectBase>();
            }

            return fx;
        }

		/// <summary>
		/// Schedules one ray per valid target, spaced _delaySecondsToNextRay apart. Targets that
		/// are null, have no jewel, are hidden or have already banged are counted immediately and
		/// do not add to the spacing. Each ray starts at the rainbow sprite and eases to the target
		/// jewel over _shootTime. It then triggers the collision handling and shows the target's
		/// marker. The returned action hides the recorded markers and stops the pop effects.
		/// </summary>
		private Action ShootPointRayFromRainbowBall(Jewel rainbowBall, List<BaseHold> baseHoldsToBreak, HyperCategory typeToHyperize, Action onShooted)
		{
            float breakBlockDelay = 0f;
			markerList.Clear();
            targetEffectList.Clear();

			Vector3 startPoint = Vector3.zero;
            Quaternion rot_identity = Quaternion.identity;
			foreach (var targetHold in baseHoldsToBreak)
			{
				if (null == targetHold || !targetHold.HasJewel() || targetHold.jewel.IsHide || targetHold.jewel.isAlreadyBang)
				{
					onShooted();
					continue;
				}

				// startPoint is one variable shared by every queued closure. Each iteration writes
				// the rainbow sprite position at scheduling time, so all rays read the last value
				// written.
				startPoint = rainbowBall.sprite.transform.position;

                DelegationWorker.DriveCoroutineWaitForSeconds(breakBlockDelay, () =>
                {
                    MomoEffectBase rayEffect = CreateMomoEffect(Momo.PrefabNames.RainbowPointRay, targetHold.transform.position);
                    if (null == rayEffect)
                    {
                        onShooted();
                        return;
                    }

                    // The end point is read when the ray launches, not when it is scheduled.
                    Vector3 endPoint = targetHold.jewel.sprite.transform.position;

                    rayEffect.SetTransform(startPoint, rot_identity);

                    AudioController.Play(AudioNames.InGame.SFX_Block_RainbowMove);

                    rayEffect.Play(_duration: -1f, _onComplete: () =>
                    {
                        // The pooled ray object is returned to flyweights from this completion
                        // callback.
                        _stage.flyweights.Release(rayEffect.gameObject);
                    });

                    LeanTween.value(rayEffect.gameObject, 0f, 1f, _shootTime)
                             .setEase(LeanTweenType.easeInOutQuad)
                             .setOnUpdate((float lerpValue) =>
                    {
                        Vector3 shootingPoint = Vector3.Lerp(startPoint, endPoint, lerpValue);

                        rayEffect.SetTransform(shootingPoint, rot_identity);
                    });

                    markerList.Clear();

                    DelegationWorker.DriveCoroutineWaitForSeconds(_shootTime, () =>
                    {
                        rayEffect.Stop();

                        // The jewel is checked again, because it may have gone during the flight.
                        if (null == targetHold || !targetHold.HasJewel())
                        {
                            onShooted();
                            return;
                        }

                        OnPointRayCollisionToBlock(targetHold, endPoint, typeToHyperize);
                        markerList.Add(targetHold);

                        targetHold.ShowBaseHoldMarker(0);

                        onShooted();
                    });
                });

                breakBlockDelay += _delaySecondsToNextRay;
			}

			// The closure reads both lists when it is invoked, not when it is created.
			return () =>
			{
				markerList.ForEach(baseHold => baseHold.HideBaseHoldMark(0.25f));
				
                targetEffectList.ForEach(fx => fx.Stop());
			};
		}
		
		private void OnPointRayCollisionToBlock(BaseHold targetHold, Vector3 collisionPoint, HyperCategory typeToHyperize)
		{
			// The pop effect is kept so that the cleanup action can stop it later.
			var clip = targetHold.PlayMomoEffect(Momo.PrefabNames.RainbowPointRayPop, null, null);
            targetEffectList.Add(clip);

			if (typeToHyperize != HyperCategory.Normal)
			{
	            // Jewels that are already hypers keep their own kind; the others become the
	            // requested hyper type.
	            if (targetHold.jewel.equipment != Equipment.Hyper)
	                targetHold.jewel.EquipHyper(typeToHyperize, false);
			}

			targetHold.jewel.Animator.StopAndPlay(
				JewelAnimator.eAniType.Block_Rainbow_Target,
				() => {});
		}

		/// <summary>
		/// Sorts targets into three groups: breakable hypers, breakable jewels not yet damaged this
		/// match, and everything else (which includes those jewels). It damages neighbouring lava
		/// first. It then schedules the bursts on one growing timeline and returns the total, which
		/// is when oncomplete fires.
		/// </summary>
		private float BurstTargets(Stage stage, BaseHold[] baseHoldsToBreak, bool drawingTile, Action oncomplete = null)
		{
			float durationToExclusiveActionField = 0f;

			breakableHyperizeList.Clear();
			breakableList.Clear();
			breakableJewelList.Clear();

			foreach (var baseHold in baseHoldsToBreak)
			{
				if (null != baseHold)
				{
					baseHold.SpecialBlockTargetedBlock = true;

                    // broken? 전에 이웃한 Lava부터 파괴시키는건 문제가 되므로, burst 할 때 파괴시킨다. : 레인보우, 콤비
                    // 이미 태권 용사나 메가 미뇬으로 격파된 용암은 이웃한 용암 파괴 체크 하지 않음 : 레인보우, 콤비.
                    DamagedToNeighborsLava(baseHold, false);

                    if (baseHold.isJewelBreakable && baseHold.IsHyper)
						breakableHyperizeList.Add(baseHold);
					else
					{
						if (baseHold.isJewelBreakable
							&& !stage.ContainsDamagedBlockThisMatch(baseHold.IDbyCoord))
						{
							breakableJewelList.Add(baseHold);
						}

						breakableList.Add(baseHold);
					}
				}
			}

			// Each breakableList entry adds its own delay after it is scheduled, and a skipped
			// entry adds 0. Two match-animated jewels with a 0.5 s clip, then one other block,
			// fire at 0, 0.5 and 1.0. Hypers then follow at 1.0 + d, 1.0 + 2d, and so on, where d
			// is _chainBangDelayOfHyperBlock.
			float bangDelay = 0f;
			foreach (var baseHold in breakableList)
			{
				bangDelay = 0f;

				if (baseHold != null
					&& baseHold.jewel != null
					&& baseHold.jewel.breakIHyper == false)
				{
					if (breakableJewelList.Contains(baseHold))
					{					
						bangDelay = baseHold.jewel.Animator.GetAnimationClipLength(JewelAnimator.eAniType.Block_Match);
					}
					else
					{
						bangDelay = _chainBangDelayOfHyperBlock;
					}

					DelegationWorker.DriveCoroutineWaitForSeconds(durationToExclusiveActionField, () =>
                    {
                        // Membership is checked when the delay fires, using the list as it stands
                        // then.
                        if (breakableJewelList.Contains(baseHold))
						{
							AudioController.Play(AudioNames.InGame.RainbowBreak);

							baseHold.jewel.Animator.StopAndPlay(
								JewelAnimator.eAniType.Block_Match,
								() =>
								{
									baseHold.PlayMomoEffect(Momo.PrefabNames.Effect.eff_skillblock_rainbow);

                                    //태권 용사, 메가 미뇬 대박에서 레인보우 소환 시 폭발 대상 목록에 투사된 블록까지 포함하여 파괴되는 버그 수정.
                                    BurstTarget(stage, baseHold, drawingTile);
                                    
									// 깨지는 레인보우에 1차 이펙트가 처리되지 않는 문제 수정.	
									NotifyBlockDamagedToNeighbors(stage, baseHold);
									baseHold.InitSpecialTargeted();
									baseHold.HideBaseHoldMark(0.25f);
                                    // A hold whose question box is open also collects its impact,
                                    // after the burst and neighbour notification.
                                    if (true == baseHold.QuestionBoxOpen)
                                    {
                                        baseHold.CollectImpacted(false);
                                    }
								}
							);
						}
						else
						{
							BurstTarget(stage, baseHold, drawingTile);
							baseHold.InitSpecialTargeted();
							baseHold.HideBaseHoldMark(0.25f);
						}
					});
				}
				
				durationToExclusiveActionField += bangDelay;
			}

			// Hypers are scheduled after every ordinary target, each one a chain delay after the
			// previous.
			foreach (var baseHold in breakableHyperizeList)
			{
				if (baseHold != null
					&& baseHold.jewel != null
					&& baseHold.jewel.breakIHyper == false)
				{
					DelegationWorker.DriveCoroutineWaitForSeconds(durationToExclusiveActionField, () =>
                    {
						BurstTarget(stage, baseHold, drawingTile);
						baseHold.InitSpecialTargeted();
						baseHold.HideBaseHoldMark(0.25f);
					});

					durationToExclusiveActionField += _chainBangDelayOfHyperBlock;
				}
			}

			DelegationWorker.DriveCoroutineWaitForSeconds(durationToExclusiveActionField, () =>
            {
				if (null != oncomplete)
					oncomplete();
			});

			return durationToExclusiveActionField;
		}
	}

	// 하단 로켓 버스트
	private class RocketBurst : RocketBurstBase
	{
        /// <summary>
        /// The rocket's own jewel. It is hidden when the effect is acquired, and bursting skips it.
        /// </summary>
        private Jewel _rocketJewel = null;

        /// <summary>
        /// Starts true when an item is used, so rocket-neighbour notification happens at most once
        /// and never for item bursts.
        /// </summary>
        private bool _isNeighborsDamaged = false;

		bool _useItem = false;
		
		/// <summary>
		/// Interval between steps. Each step clears one cell from each end, so a head of 5 and a
		/// tail of 3 finish their last cell at 0.24 s, and the step at 0.30 s finds both queues
		/// empty.
		/// </summary>
		private float breakBlockPeriodTime = 0.06f;
		private float _timeToDestination = 0.6f;
		/// <summary>
		/// Added to _timeToDestination to size the marker display: (0.2 + 0.6) * 0.9 = 0.72 s.
		/// </summary>
		private float burstDelayTime = 0.2f;

        LPDirection headDirection = LPDirection.None;
        LPDirection tailDirection = LPDirection.None;

        HyperCategory hyperCategory;
        GameObject burstObject;
        DorroRa.InGame.RocketBurstEffect rocketBurstEffect;

		Queue<BaseHold> headBreakList = new Queue<BaseHold>();
		Queue<BaseHold> tailBreakList = new Queue<BaseHold>();

		/// <summary>
		/// The first Baram hold on each side is handed to the effect.
		/// </summary>
		BaseHold stopByRock_head = null;
		BaseHold stopByRock_tail = null;

		/// <summary>
		/// Builds the head and tail queues, skipping the rocket's own cell, and marks and paints
		/// the cells. It acquires and positions the effect, then starts it. After burstDelayTime
		/// the effect's action starts the stepwise clearing loop; its completion releases the
		/// effect and removes the passive. With both arrays null or empty, or no pooled effect, the
		/// passive removes itself instead.
		/// </summary>
		public RocketBurst(Stage stage, Jewel rocketJewel, Category category, HyperCategory hyper, BaseHold[] baseHoldsToBreakFromHead, BaseHold[] baseHoldsToBreakFromTail, bool useItem)
		{
			hyperCategory = hyper;
            stopByRock_head = null;
            stopByRock_tail = null;

			tailBreakList.Clear();
			headBreakList.Clear();

			if (baseHoldsToBreakFromHead.IsNullOrEmpty() && baseHoldsToBreakFromTail.IsNullOrEmpty())
			{
				Logger.LogError("[RocketBurst]no jewels to break");

				stage.Remove(this);
				return;
			}

			_rocketJewel = rocketJewel;
			// Must follow the assignments of hyperCategory and _rocketJewel, because ReadyToBurst
			// reads both.
			burstObject = ReadyToBurst(stage);
            if (null == burstObject)
            {
                stage.Remove(this);
                return;
            }

			// Painting is sticky outward from the rocket. With an inactive rocket and head cells
			// [inactive, active, inactive], the first is left alone and the last two are painted.
			var isActiveDrawingColorTile = rocketJewel.basehold.IsActiveColorTile;
			foreach (var baseHold in baseHoldsToBreakFromHead)
			{
				if (baseHold.IDbyCoord == rocketJewel.IDbyCoord)
					continue;

				headBreakList.Enqueue(baseHold);
								
				isActiveDrawingColorTile |= baseHold.IsActiveColorTile;

				if (isActiveDrawingColorTile)
				{
					baseHold.DrawingColorTile();
					baseHold.CheckedColorTile = false;
				}
				
				baseHold.SpecialBlockTargetedBlock = true;

				markingHolders.Add(baseHold);
			
				if (baseHold.IsBaram && null == stopByRock_head)
					stopByRock_head = baseHold;
			}

			// Reset for the tail, so each side's painting depends only on its own cells.
			isActiveDrawingColorTile = rocketJewel.basehold.IsActiveColorTile;
			foreach (var baseHold in baseHoldsToBreakFromTail)
			{
				if (baseHold.IDbyCoord == rocketJewel.IDbyCoord)
					continue;

				tailBreakList.Enqueue(baseHold);

				isActiveDrawingColorTile |= baseHold.IsActiveColorTile;

				if (isActiveDrawingColorTile)
				{
					baseHold.DrawingColorTile();
					baseHold.CheckedColorTile = false;
				}

				baseHold.SpecialBlockTargetedBlock = true;

				markingHolders.Add(baseHold);

				if (baseHold.IsBaram && null == stopByRock_tail)
					stopByRock_tail = baseHold;
			}

			markingHolders.Add(rocketJewel.basehold);
		
			ShowBaseHoldMarker(stage, markingHolders, ((burstDelayTime + _timeToDestination) * 0.9f));

			_useItem = useItem;

            // Without an item, the rocket's own fixture is damaged straight away.
            if (_rocketJewel.basehold.isDamagedFixture && !useItem )
    			_rocketJewel.basehold.DamageAttachment(false /*isNeedBurstJelly*/, false /*isPlayEffect*/);

			if (_useItem)
			{
				_isNeighborsDamaged = true;
			}
			else
			{
				_isNeighborsDamaged = false;
			}

            this.SetRocketMoveDirection(hyperCategory);

            this.Notify(stage, rocketJewel, HyperCategory.Four);

			rocketBurstEffect.Play(
                stage,
				category,
				stopByRock_tail, 
				stopByRock_head, 
				onAction: () => 
				{
					DelegationWorker.DriveCoroutineWaitForSeconds(burstDelayTime, () =>
                    {
						BurstJewelOnRocket(stage);
                        DamagedToRocketJewelNeighbors(stage);
					});
				},
				_onComplete: () =>
				{
                    this.Unload(stage.flyweights);
                    stage._passives.Remove(this);
                });

			
		}
		
		public override bool HoldStageUpdate()
		{
			return true;
		}

        public override void Process(Stage s)
        {
        }

        /// <summary>
        /// Returns null when the "RocketBurst" pool is empty. Otherwise it places the effect at the
        /// rocket pivot, using the rotation for hyperCategory, and hides the rocket jewel.
        /// </summary>
        private GameObject ReadyToBurst(Stage stage)
        {
            GameObject burstObject = (GameObject) stage.flyweights.Acquire("RocketBurst");

            if (null == burstObject)
                return null;

            rocketBurstEffect = burstObject.GetComponent<RocketBurstEffect>();

            rocketBurstEffect.SetPositionAndRotation(_rocketJewel.Pivot.position, GetRotation(hyperCategory));

            _rocketJewel.Hide(true);

            return burstObject;
        }

        /// <summary>
        /// FourAsc tilts 60° clockwise about Z and FourDsc 60° counter-clockwise; vertical and
        /// every other category are unrotated.
        /// </summary>
        private Quaternion GetRotation(HyperCategory category)
        {
            switch (category)
            {
                case HyperCategory.FourAsc:
                    return Quaternion.AngleAxis(-60f, Vector3.forward);
                case HyperCategory.FourDsc:
                    return Quaternion.AngleAxis(60f, Vector3.forward);
                case HyperCategory.FourVrt:
                    return Quaternion.identity;
                default:
                    return Quaternion.identity;
            }
        }
		
		/// <summary>
		/// A null hold means that side's queue is already empty. Baram holds go to StopByRock.
		/// Otherwise, a hold not yet damaged this match is burst, unless it holds the rocket jewel
		/// itself; holds without a jewel still go through for attachments and tiles. Neighbouring
		/// lava is damaged in every non-null case.
		/// </summary>
		private void BurstJewelOnRocket(Stage stage, eRocketBody rocketBody, BaseHold baseHoldOnRocket)
		{
			if (null == baseHoldOnRocket)
				return;

            baseHoldOnRocket.SpecialBlockTargetedBlock = false;

			if (baseHoldOnRocket.IsBaram)
			{
                Logger.LogError($"head baseHold x:{baseHoldOnRocket.posX}, y:{baseHoldOnRocket.posY}");
				StopByRock(stage, rocketBody, baseHoldOnRocket);
			}
			else
			{
			    // 중첩된 폭발이 발생했을 때 이미 폭발한 위치에서 폭발이 발생하지 않게 조정.
                if (false == stage.ContainsDamagedBlockThisMatch(baseHoldOnRocket.IDbyCoord))
                { 
	                if (baseHoldOnRocket.HasJewel())
	                {
                        if (baseHoldOnRocket.jewel != _rocketJewel)
		                    BurstJewelByRocket(stage, baseHoldOnRocket);
	                }
	                else
	                {
		                BurstJewelByRocket(stage, baseHoldOnRocket);
	                }
                }
			}
				
			DamagedToNeighborsLava(baseHoldOnRocket, _useItem);
		}

        /// <summary>
        /// Nulls the reference after release, so the second call from the other ending path does
        /// nothing.
        /// </summary>
        private void Unload(Flyweights flyweights)
        {
            if (null != burstObject)
            {
                flyweights.Release(burstObject);
            }

            burstObject = null;
        }

		// recursion //
        private void BurstJewelOnRocket(Stage stage)
        {
			if (headBreakList.IsNullOrEmpty() && tailBreakList.IsNullOrEmpty())
			{
				stage._passives.Remove(this);

                if (false == rocketBurstEffect.IsAlive())
                {
                    Unload(stage.flyweights);
                }

				return;
			}

			BurstJewelOnRocket(
				stage, 
				eRocketBody.HEAD, 
				(headBreakList.IsNullOrEmpty() == false ? headBreakList.Dequeue() : null));
			
			BurstJewelOnRocket(
				stage,
				eRocketBody.TAIL,
				(tailBreakList.IsNullOrEmpty() == false ? tailBreakList.Dequeue() : null));

            DelegationWorker.DriveCoroutineWaitForSeconds(breakBlockPeriodTime, () =>
            {
                BurstJewelOnRocket(stage);
            });
		}

		/// <summary>
		/// The jewel is banged only when the stage reports that the rock burst succeeded.
		/// </summary>
		private void StopByRock(Stage stage, eRocketBody rocketBody, BaseHold targetBlock)
		{
			if (stage.BurstRock(targetBlock))
			{
                targetBlock.jewel.NormalBang(false, true);
			}
		}

		/// <summary>
		/// Returns "block_rocket_1" whatever the category.
		/// </summary>
		private string GetRocketSpriteName(Category category)
		{
            int rocketNumber = 1;

			return string.Format("block_rocket_{0}", rocketNumber);
		}

        /// <summary>
        /// Both destinations start at the rocket, then stretch to the farthest target in the head
        /// and tail directions on each axis. For FourAsc, a rocket at (0,0) with targets at (1,1)
        /// and (-2,-2) gives head (1,1) and tail (-2,-2). An unsupported category logs and returns
        /// with both left at the rocket.
        /// </summary>
        private void GetRocketBodyDestinations(Jewel rocketJewel, Jewel[] jewelsToBreak, ref Vector3 headDestination, ref Vector3 tailDestination)
        {
			headDestination = rocketJewel.transform.position;
			tailDestination = rocketJewel.transform.position;

			for (int i = 0; i < jewelsToBreak.Length; ++i)
			{
				Vector3 target = jewelsToBreak[i].sprite.transform.position;

				switch (rocketJewel.hyperCategory)
				{
					case HyperCategory.FourAsc:
						if (target.x > headDestination.x) headDestination.x = target.x;
						if (target.y > headDestination.y) headDestination.y = target.y;
						if (target.x < tailDestination.x) tailDestination.x = target.x;
						if (target.y < tailDestination.y) tailDestination.y = target.y;
						break;
					case HyperCategory.FourDsc:
						if (target.x < headDestination.x) headDestination.x = target.x;
						if (target.y > headDestination.y) headDestination.y = target.y;
						if (target.x > tailDestination.x) tailDestination.x = target.x;
						if (target.y < tailDestination.y) tailDestination.y = target.y;
						break;
					case HyperCategory.FourVrt:
						if (target.y > headDestination.y) headDestination.y = target.y;
						if (target.y < tailDestination.y) tailDestination.y = target.y;
						break;
					default:
						Logger.LogError("[RocketBurst]not supported hyper category - " + rocketJewel.hyperCategory);
						return;
				}
			}
        }

        /// <summary>
        /// 로켓 폭발 이펙트에 대한 주변 블럭에 대한 처리가 생각보다 시간이 걸림에 따라, 선행처리 한다.
        /// 로켓은 fixture 먼저 처리하기 땜시! //
        /// </summary>
        private void DamagedToRocketJewelNeighbors(Stage stage)
        {
            if (null == _rocketJewel)
                return;

		    if (null == _rocketJewel.basehold)
			    return;

            // 폭발 전파 or 폭발 전파에 의한 폭발인 경우 한번만 전파 처리.
            if (false == _isNeighborsDamaged && (false == _rocketJewel.basehold.CollectNeighbors().IsNullOrEmpty()))
            {
				// Runs only when the rocket's hold has neighbours. The flag is set only after
				// notifying, so a hold with no neighbours leaves it false.
				NotifyBlockDamagedToNeighbors(stage, _rocketJewel.basehold);
				_isNeighborsDamaged = true;
            }
        }

        /// <summary>
        /// Maps the diagonal and vertical rocket kinds to opposite head and tail directions;
        /// anything else gets None for both.
        /// </summary>
        private void SetRocketMoveDirection(HyperCategory hyperCategory)
        {
			switch (hyperCategory)
            {
                case HyperCategory.FourAsc:
                    headDirection = LPDirection.NorthEast;
                    tailDirection = LPDirection.SouthWest;
                    break;
                case HyperCategory.FourDsc:
                    headDirection = LPDirection.NorthWest;
                    tailDirection = LPDirection.SouthEast;
                    break;
                case HyperCategory.FourVrt:
                    headDirection = LPDirection.North;
                    tailDirection = LPDirection.South;
                    break;
                default:
                    headDirection = LPDirection.None;
                    tailDirection = LPDirection.None;
                    break;
            }
        }
	}

	protected class RocketBurstBase : BurstToNotifyNeighbor
	{
        public RocketBurstBase()
		{
		}

        protected enum eRocketBody
        {
            HEAD,
            TAIL
        }

        /// <summary>
        /// Skips holds whose jewel is already hidden (unless their fixture is damaged), and holds
        /// already hit this match. It damages attachments and draws a checked colour tile before
        /// testing breakability. Mystery jewels open as question boxes. Other jewels bang
        /// immediately; non-I kinds also get the default effect and are hidden, including hypers
        /// that Bang left visible.
        /// </summary>
        protected void BurstJewelByRocket(Stage stage, BaseHold targetBaseHold)
        {
            // 현재 폭발이 지워진 홀이면 넘긴다.
            if ( null != targetBaseHold.jewel
                && true == targetBaseHold.jewel.IsHide
                && false == targetBaseHold.isDamagedFixture )
                return;

            if (stage.ContainsDamagedBlockThisMatch(targetBaseHold.IDbyCoord))
                return;

			// Read before the attachment is damaged, so the breakability decision uses the state
			// from before this hit.
			bool isJewelBreakable = targetBaseHold.isJewelBreakable;
			if (targetBaseHold.HasAttachment)
			{
				targetBaseHold.DamageAttachment(false /*isNeedBurstJelly*/, false /*isPlayEffect*/);
			}

            if (targetBaseHold.CheckedColorTile)
			{
				targetBaseHold.DrawingColorTile();		
				targetBaseHold.CheckedColorTile = false;
			}

			if (isJewelBreakable == false)
				return;

            if (targetBaseHold.jewel.IsMistery)
            {
                // Skipped while an OpenQuestionBox animation is already running on this jewel.
                if (false == targetBaseHold.jewel.isOpenQuestionBoxAni)
                    stage.BurstQuestionBox(targetBaseHold, true, false);

                return;
            }
		
			if (targetBaseHold.IsHyper)
				targetBaseHold.Bang(true /*immediacy*/, false /*hideJewel*/, false);
			else
				targetBaseHold.Bang(true /*immediacy*/, true /*hideJewel*/, false);

			if (targetBaseHold.jewel.hyperCategory != HyperCategory.I)
			{
				stage.PlayDefaultBurstEffect(targetBaseHold, targetBaseHold.category, null);
				targetBaseHold.jewel.Hide(true);
			}
        }
	}

	// 블록 폭발 시 한꺼번에 폭발시키지 않고, 블록 폭발 스킬블록 터지는 시간 만큼 시간차를 두고 폭발 시킨다.
	private partial class SkillRay : IPassive
	{
		private Stage linkedStage;
	}

}
