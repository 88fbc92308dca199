/*
 * Nested Stage passives that run special-block bursts and the level-clear bonus show.
 * BurstToNotifyNeighbor is the shared base. Its BurstTargets splits targets into hyper, plain and
 * jewel lists, bursts plain holds at once, chains hyper holds with a stagger, then bangs jewels
 * and signals completion. Most combination bursts gather target holds in their constructor and
 * hand them to SetSpecialBlockBurst; their Bang resets and scores both specials, bursts the
 * targets and removes the passive from the stage. DoubleTargetBallBurst does all of its work in
 * its constructor. ClearBonusShow drives a coroutine that flies trails to shuffled jewels,
 * hyperizes them, then removes itself and queues the clear check.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Momo;
using UnityEngine.Assertions;
using Effect;
using Effect.Layer;
using DorroRa.Collections;
using DorroRa.Patterns;
using DorroRa.ResourceManagement;
using Patterns;

public partial class Stage : MonoBehaviour
{
	private partial class BlockMergingToHyper : BurstToNotifyNeighbor
	{
		/// <summary>
		/// Drops this passive from the stage's _passives on every path: a null jewel, a null hold,
		/// or the end of the merge. Merged jewels that are not Normal go back to their saved
		/// positions at full alpha; Normal ones are hidden.
		/// </summary>
		private void ChangeHyperJewelShape(Jewel hyperJewel, List<Jewel> jewelsToMerge, List<Vector3> jewelsToMergePositions)
		{
			if (hyperJewel == null)
			{
				_stage._passives.Remove(this);
				return;
			}
			if (hyperJewel.basehold == null)
			{
				_stage._passives.Remove(this);
				return;
			}
			// Resets the special-targeted state of the blocks in SpecialBlockTargetedBlockList
			// before the hyper jewel starts its looping scale.
			foreach (BaseHold specialBlockTargetedBlock in SpecialBlockTargetedBlockList)
			{
				specialBlockTargetedBlock.InitSpecialTargeted();
			}
			hyperJewel.Animator.LoopScalingOnSpecialBlock();
			hyperJewel.basehold.TargetBallTargetedBlock = false;
			// Index j pairs each merged jewel with its saved position, so jewelsToMergePositions
			// must be at least as long as jewelsToMerge.
			for (int j = 0; j < jewelsToMerge.Count; j++)
			{
				if (jewelsToMerge[j].hyperCategory != HyperCategory.Normal)
				{
					jewelsToMerge[j].transform.position = jewelsToMergePositions[j];
					jewelsToMerge[j].sprite.SetAlpha(1f);
				}
				else
				{
					jewelsToMerge[j].Hide();
				}
			}
			_stage._passives.Remove(this);
		}
	}

	public class ClearBonusShow : IPassive
	{
		private int bonusSoundProgress;
		/// <summary>
		/// Counts pick attempts still to launch; the coroutine's first loop ends when it reaches
		/// zero.
		/// </summary>
		private int remainPickCount;
		/// <summary>
		/// One cached wait object is reused for the 0.27 second gap between picks.
		/// </summary>
		private WaitForSeconds _delaySecondsToNextPick = new WaitForSeconds(0.27f);
		private readonly int maxBonusSoundProgress = 10;
		private List<BaseHold> selectedBaseholdList = new List<BaseHold>();
		private Queue<Jewel> jewelQueue = new Queue<Jewel>();
		/// <summary>
		/// Pause after every trail has landed, before the show removes itself and queues the clear
		/// check.
		/// </summary>
		private float DelaySecondsToReleaseEffects = 0.5f;
		/// <summary>
		/// Each picked jewel gets one of these five types. Random.Range with int bounds excludes
		/// the upper bound, so the index runs 0 to 4.
		/// </summary>
		private List<HyperCategory> randomHyper = new List<HyperCategory>
		{
			HyperCategory.FourAsc,
			HyperCategory.FourDsc,
			HyperCategory.FourVrt,
			HyperCategory.BoomBall,
			HyperCategory.TargetBall
		};

		public ClearBonusShow(Stage stage, int selectionCount, Action<Jewel> onSelectedJewel)
		{
			// The predicate flags jewels on hyper holds, already banged jewels and Baram-equipped
			// ones. The collected list is shuffled so that picks come in random order.
			List<Jewel> list = stage.CollectJewels((Jewel jewel) => (jewel.basehold.IsHyper || jewel.isAlreadyBang || jewel.equipment == Equipment.Baram) ? true : false);
			list.Shuffle();
			selectedBaseholdList.Clear();
			jewelQueue.Clear();
			list.ForEach(delegate(Jewel j)
			{
				jewelQueue.Enqueue(j);
			});
			bonusSoundProgress = 0;
			remainPickCount = selectionCount;
			// The coroutine is owned by the stage MonoBehaviour, so it stops if the stage object
			// is disabled or destroyed.
			stage.StartCoroutine(Play(stage, jewelQueue, selectionCount, onSelectedJewel));
		}

		public void PlayBonusBlockSound()
		{
			bonusSoundProgress = 1;
			// bonusSoundProgress is set to 1 just before formatting, so every pick plays the same
			// sound name.
			string name = string.Format(AudioNames.InGame.SelectedBonusBlockOnMissionClear, bonusSoundProgress);
			AudioController.Play(name);
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

		/// <summary>
		/// Two counters work together. remainPickCount counts launches. The local selectionCount
		/// counts landings: it drops at once when the queue is empty, otherwise in the trail's
		/// landing callback. Example: selectionCount 3 with 2 queued jewels gives three launches
		/// 0.27 s apart. The third passes null to onSelectedJewel and counts down at once. The
		/// second loop then waits for both trails to land, followed by a 0.5 s pause.
		/// </summary>
		private IEnumerator Play(Stage stage, Queue<Jewel> jewelQueue, int selectionCount, Action<Jewel> onSelectedJewel)
		{
			while (remainPickCount > 0)
			{
				Jewel selectedJewel = null;
				if (jewelQueue.Count > 0)
				{
					selectedJewel = jewelQueue.Dequeue();
				}
				if (selectedJewel != null)
				{
					AudioController.Play("SFX_UI_BonusTime_2");
					RayToBaseHold(stage, Momo.PrefabNames.Effect.eff_clear_trail, selectedJewel.basehold, stage.InGameUI.Texts.Turn.GetEffectStartPosition(), delegate
					{
						selectedBaseholdList.Add(selectedJewel.basehold);
						selectedJewel.basehold.PlayClearBonusEffect();
						PlayBonusBlockSound();
						selectedJewel.Hyperize(randomHyper[UnityEngine.Random.Range(0, randomHyper.Count)]);
						selectedJewel.Animator.SelectedAsLevelClearBonus();
						selectionCount--;
					});
				}
				else
				{
					selectionCount--;
				}
				// Called at launch, before the trail lands, and with null once the queue is empty,
				// so the callback must accept null.
				onSelectedJewel(selectedJewel);
				remainPickCount--;
				yield return _delaySecondsToNextPick;
			}
			// Waits one frame at a time until every launched trail has reported landing.
			while (selectionCount > 0)
			{
				yield return null;
			}
			yield return new WaitForSeconds(DelaySecondsToReleaseEffects);
			stage.Remove(this);
			// The picks done, the clear check moves party time on: the specials burst (HyperBonus), then LaunchClear.
			stage.AddEvent_CheckClear();
		}

		/// <summary>
		/// Takes a pooled trail effect, returned to the pool when its Play finishes, and moves it
		/// along a curve from the turn UI to the hold. On arrival, onComplete runs before the
		/// effect is stopped. The turn UI's bonus-time speed curve is used when that UI exists,
		/// otherwise null.
		/// </summary>
		private void RayToBaseHold(Stage stage, string prefabName, BaseHold to, Vector3 from, Action onComplete)
		{
			GameObject flyingBlockObject = (GameObject)stage.flyweights.Acquire(prefabName);
			flyingBlockObject.transform.position = from;
			flyingBlockObject.transform.localScale = Vector3.one;
			// Row 0 gives factor 1 and speed 1.0. Row 11 gives factor 0 and speed 0.4. Row 5.5
			// gives speed 0.7.
			float rowFactor = 1f - to.posY / 11f;
			float speed = 0.4f + 0.6f * rowFactor;
			MomoEffectBase flyingObj = flyingBlockObject.GetComponent<MomoEffectBase>();
			flyingObj.Play(-1f, delegate
			{
				stage.flyweights.Release(flyingBlockObject);
			});
			DorroRa.InGame.InGameTurn turnUI = stage.InGameUI.GetTurnUI();
			flyingBlockObject.PlayMovementWithCurveRandomAngle(Vector3.one, from, to.transform.position, speed, 0f, delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
				if (flyingObj != null)
				{
					flyingObj.Stop();
				}
			}, null, (!turnUI) ? null : turnUI.speedCurveInBonusTime);
		}

		/// <summary>
		/// Waits the given seconds, then runs onNext if one is given.
		/// </summary>
		private IEnumerator WaitForTime(float time, Action onNext)
		{
			yield return new WaitForSeconds(time);
			if (onNext != null)
			{
				onNext();
			}
		}
	}

	/// <summary>
	/// Bursts two adjacent boom balls as a CombBB combination. The first ball is the burst centre
	/// and the second is its partner.
	/// </summary>
	private class DoubleBoomBallBurst : SpecialBlockBurst
	{
		private Jewel _boomBall_1;

		private Jewel _boomBall_2;

		public DoubleBoomBallBurst(Stage stage, Jewel boomBall_1, Jewel boomBall_2, List<BaseHold> baseHoldsToBreak, Action onComplete)
		{
			_boomBall_1 = boomBall_1;
			_boomBall_2 = boomBall_2;
			// Damaged fixtures on both balls' holds take their damage before the burst starts.
			if (_boomBall_1.basehold.isDamagedFixture)
			{
				_boomBall_1.basehold.DamageAttachment(false, false);
			}
			if (_boomBall_2.basehold.isDamagedFixture)
			{
				_boomBall_2.basehold.DamageAttachment(false, false);
			}
			// Removes the two balls' own holds from the caller's list, in place, so they are not
			// burst again as ordinary targets. List.Remove drops only the first occurrence.
			if (baseHoldsToBreak.Contains(_boomBall_1.basehold))
			{
				baseHoldsToBreak.Remove(_boomBall_1.basehold);
			}
			if (baseHoldsToBreak.Contains(_boomBall_2.basehold))
			{
				baseHoldsToBreak.Remove(_boomBall_2.basehold);
			}
			// The partner callback hides the second ball and resets it to normal when it is
			// non-null.
			SetSpecialBlockBurst(stage, boomBall_1, HyperCategory.CombBB, baseHoldsToBreak.ToArray(), false, onComplete, boomBall_2, delegate(Jewel j)
			{
				if (j != null)
				{
					j.Hide();
					j.SetNormal();
				}
			});
		}

		protected override string GetStageShakePresetName(Jewel jewel)
		{
			return "DoubleBombballBurst";
		}

		/// <summary>
		/// Plays the stage shock itself with the double-bomb preset and returns false.
		/// </summary>
		protected override bool ShowShockEffect(Stage stage, Jewel jewel)
		{
			stage.Shock(jewel, "DoubleBombballBurst");
			return false;
		}


		public override bool HoldStageUpdate()
		{
			return true;
		}

		protected override string GetBurstEffectName(Jewel hyperJewel)
		{
			return "DoubleBombBurst";
		}

		/// <summary>
		/// Both balls are reset, banged and scored as Hyper before the targets burst. The caller's
		/// onComplete runs before this passive removes itself. useItem is always passed as false
		/// here.
		/// </summary>
		protected override void Bang(Stage stage, Jewel hyperJewel, BaseHold[] blocksToBurst, bool useItem, Action onComplete = null)
		{
			_boomBall_1.SetNormal();
			_boomBall_2.SetNormal();
			_boomBall_1.NormalBang(false, false);
			_boomBall_2.NormalBang(false, false);
			_boomBall_1.RecordScore(Equipment.Hyper, false);
			_boomBall_2.RecordScore(Equipment.Hyper, false);
			BurstTargets(stage, blocksToBurst, isDrawingTile, false, delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
				stage.Remove(this);
			});
		}
	}

	/// <summary>
	/// Bursts two rainbow balls as a CombII combination against the holds gathered by
	/// CollectBaseHold.
	/// </summary>
	private class DoubleRainbowBurst : SpecialBlockBurst
	{
		private List<BaseHold> _baseHoldList;

		private Jewel ball_1;

		private Jewel ball_2;

		public DoubleRainbowBurst(Stage stage, Action onBurstComplete, BaseHold rainbowBall_1, BaseHold rainbowBall_2)
		{
			ball_1 = rainbowBall_1.jewel;
			ball_2 = rainbowBall_2.jewel;
			if (rainbowBall_1.isDamagedFixture)
			{
				rainbowBall_1.DamageAttachment(false, false);
			}
			if (rainbowBall_2.isDamagedFixture)
			{
				rainbowBall_2.DamageAttachment(false, false);
			}
			_baseHoldList = stage.CollectBaseHold(delegate(BaseHold baseHold)
			{
				if (null == baseHold)
				{
					return true;
				}
				if (baseHold.isJewelBreakable && baseHold.hyperCategory == HyperCategory.I)
				{
					stage.AchieveHyper(HyperCategory.I, baseHold);
					return false;
				}
				return false;
			});
			if (_baseHoldList.Contains(rainbowBall_1))
			{
				_baseHoldList.Remove(rainbowBall_1);
			}
			if (_baseHoldList.Contains(rainbowBall_2))
			{
				_baseHoldList.Remove(rainbowBall_2);
			}
			// The partner callback does nothing, so the second ball is handled only in Bang.
			SetSpecialBlockBurst(stage, rainbowBall_1.jewel, HyperCategory.CombII, _baseHoldList.ToArray(), false, onBurstComplete, rainbowBall_2.jewel, delegate
			{
			});
		}

		protected override string GetStageShakePresetName(Jewel jewel)
		{
			return "DoubleRainbowBalllBurst";
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

		protected override string GetBurstEffectName(Jewel hyperJewel)
		{
			return "DoubleRainbowBalllBurst";
		}

		/// <summary>
		/// Starts the looping shake, then plays burstEffect. Its first callback fires the shock.
		/// Its second runs onBang and then returns the effect to the pool, so onBang runs before
		/// the release.
		/// </summary>
		protected override void ShowSpecialBlockBurstEffect(Stage stage, Jewel hyperJewel, Action onBang)
		{
			stage.Shake("DoubleRainbowBallLoop");
			burstEffect.Play(delegate
			{
				stage.Shock(hyperJewel, "DoubleRainbowBurst");
			}, delegate
			{
				if (onBang != null)
				{
					onBang();
				}
				stage.flyweights.Release(burstEffect);
			});
		}

		/// <summary>
		/// Both balls are hidden, reset, banged and scored before the target burst. The caller's
		/// useItem is passed through, and the passive removes itself after onComplete.
		/// </summary>
		protected override void Bang(Stage stage, Jewel hyperJewel, BaseHold[] blocksToBurst, bool useItem, Action onComplete = null)
		{
			AudioController.Play(AudioNames.InGame.RainbowRainbowBreak);
			ball_1.Hide();
			ball_2.Hide();
			ball_1.SetNormal();
			ball_2.SetNormal();
			ball_1.NormalBang(false, false);
			ball_2.NormalBang(false, false);
			ball_1.RecordScore(Equipment.Hyper, false);
			ball_2.RecordScore(Equipment.Hyper, false);
			BurstTargets(stage, blocksToBurst, isDrawingTile, useItem, delegate
			{
				if (onComplete != null)
				{
					onComplete();
				}
				stage.Remove(this);
			});
		}
	}

	/// <summary>
	/// Combines two rockets into three lines through one hold: ascending, descending and vertical,
	/// each in both directions.
	/// </summary>
	private class DoubleRocketBurst : SpecialBlockBurst
	{
		private List<BaseHold> baseHoldsToBreak = new List<BaseHold>();

		/// <summary>
		/// The target list is the three lines appended together, with no de-duplication, for
		/// SetSpecialBlockBurst. No completion action and no partner are passed.
		/// </summary>
		public DoubleRocketBurst(Stage stage, BaseHold bursthold)
		{
			baseHoldsToBreak.Clear();
			AddBreakBlocks(ref baseHoldsToBreak, stage, HyperCategory.FourAsc, bursthold);
			AddBreakBlocks(ref baseHoldsToBreak, stage, HyperCategory.FourDsc, bursthold);
			AddBreakBlocks(ref baseHoldsToBreak, stage, HyperCategory.FourVrt, bursthold);
			SetSpecialBlockBurst(stage, bursthold.jewel, HyperCategory.CombFF, baseHoldsToBreak.ToArray(), false, null, null, null);
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

		protected override float GetBaseHoldMarkerHideTime()
		{
			return -1f;
		}

		protected override string GetBurstEffectName(Jewel hyperJewel)
		{
			return "DoubleRocketBurst";
		}

		/// <summary>
		/// Ignores blocksToBurst. The centre's neighbours are notified first, then each line plays
		/// its own rocket burst from the centre. The passive removes itself right away, without
		/// waiting for the rockets.
		/// </summary>
		protected override void Bang(Stage stage, Jewel hyperJewel, BaseHold[] blocksToBurst, bool useItem, Action onComplete = null)
		{
			NotifyBlockDamagedToNeighbors(stage, hyperJewel.basehold, false);
			BreakFour(stage, HyperCategory.FourAsc, hyperJewel.basehold);
			BreakFour(stage, HyperCategory.FourDsc, hyperJewel.basehold);
			BreakFour(stage, HyperCategory.FourVrt, hyperJewel.basehold);
			stage.Remove(this);
		}

		/// <summary>
		/// Gets the category's two directions and collects the non-Baram holds along each. They go
		/// to ShowRocketBurst as two separate arrays, one per direction.
		/// </summary>
		private void BreakFour(Stage stage, HyperCategory hyper, BaseHold begin)
		{
			LPDirection[] directions = Sequence.GetDirections(hyper);
			List<BaseHold> list = new List<BaseHold>();
			List<BaseHold> list2 = new List<BaseHold>();
			list.AddRange(begin.CollectExceptBaram(directions[0]));
			list2.AddRange(begin.CollectExceptBaram(directions[1]));
			stage.ShowRocketBurst(begin.jewel, Category.Random, hyper, list.ToArray(), list2.ToArray());
		}

		/// <summary>
		/// Same collection as BreakFour, but both directions are appended to one list.
		/// </summary>
		private void AddBreakBlocks(ref List<BaseHold> list, Stage stage, HyperCategory category, BaseHold begin)
		{
			LPDirection[] directions = Sequence.GetDirections(category);
			list.AddRange(begin.CollectExceptBaram(directions[0]));
			list.AddRange(begin.CollectExceptBaram(directions[1]));
		}
	}

	/// <summary>
	/// Bursts two target balls as CombTT. All of the work starts in the constructor, and isComplete
	/// turns true once every flying block has arrived.
	/// </summary>
	private class DoubleTargetBallBurst : TargetBallBurst
	{
		public DoubleTargetBallBurst(Stage stage, Jewel hyperJewel, Jewel combiHyperJewel, Action onComplete)
		{
			isComplete = false;
			completeAction = onComplete;
			burstPrefabName = "DoubleTargetBallBurst";
			// Both balls are registered through AchieveHyper before any visuals start.
			stage.AchieveHyper(hyperJewel.hyperCategory, hyperJewel.basehold);
			stage.AchieveHyper(combiHyperJewel.hyperCategory, combiHyperJewel.basehold);
			BaseHold basehold = hyperJewel.basehold;
			BaseHold basehold2 = combiHyperJewel.basehold;
			// Tile drawing applies if either ball's hold has an active colour tile.
			drawingTile = (hyperJewel.basehold.IsActiveColorTile || basehold2.IsActiveColorTile);
			if (basehold.isDamagedFixture)
			{
				basehold.DamageAttachment();
			}
			hyperJewel.Hide();
			stage.PlayDefaultBurstEffect(basehold, hyperJewel.category);
			if (basehold2.isDamagedFixture)
			{
				basehold2.DamageAttachment();
			}
			basehold.TargetBallTargetedBlock = true;
			basehold2.TargetBallTargetedBlock = true;
			// Collects the map neighbours of the first ball's hold. The centre hold is dropped
			// even if it was returned.
			HashSet<BaseHold> breaks = new HashSet<BaseHold>();
			GetBreakNeighbors(breaks, hyperJewel, drawingTile);
			breaks.Remove(hyperJewel.basehold);
			if (breaks.Count > 0)
			{
				// Markers appear only when there are neighbours to break. They hide after
				// _playDelayTime plus 0.2 s.
				ShowBaseHoldMarker(stage, markingHolders, _playDelayTime + 0.2f);
			}
			// The position is taken now because the callback runs later, after the centre hold has
			// been unloaded.
			Vector3 jewelPos = hyperJewel.basehold.transform.position;
			Notify(stage, hyperJewel, HyperCategory.CombTT);
			// Launches four flying blocks, two per ball category, from the saved position. It then
			// resets, bangs and scores both balls and bursts the neighbours.
			ShowSpecialBlockBurstEffect(stage, hyperJewel, delegate
			{
				flyingBlocks.Clear();
				flyingBlocks.Add(CreateFlyingBlock(stage, jewelPos, hyperJewel.category));
				flyingBlocks.Add(CreateFlyingBlock(stage, jewelPos, hyperJewel.category));
				flyingBlocks.Add(CreateFlyingBlock(stage, jewelPos, combiHyperJewel.category));
				flyingBlocks.Add(CreateFlyingBlock(stage, jewelPos, combiHyperJewel.category));
				hyperJewel.SetNormal();
				combiHyperJewel.SetNormal();
				hyperJewel.NormalBang(false, false);
				hyperJewel.RecordScore(Equipment.Hyper, false);
				combiHyperJewel.NormalBang(false, false);
				combiHyperJewel.RecordScore(Equipment.Hyper, false);
				if (breaks.Count > 0)
				{
					// If the partner's hold is among the burst neighbours, basehold2 is set to
					// null so it is not unloaded again below.
					if (breaks.Contains(basehold2))
					{
						basehold2 = null;
					}
					PlayBurstEffect(stage, hyperJewel.transform);
					BurstTargets(stage, breaks.ToArray(), drawingTile, false, null);
				}
				// Fills targets with one entry per flying block, four here, because targetIndex
				// reads one target per block.
				CollectBlocksToRemove(stage, ref targets, flyingBlocks.Count);
				int targetIndex = 0;
				arraivedBlockCount = 0;
				using (List<MomoEffectBase>.Enumerator enumerator = flyingBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						MomoEffectBase flyingBlock = enumerator.Current;
						// Each arrival stops its effect and counts up. isComplete becomes true
						// when the count reaches the number of flying blocks.
						FlyToTarget(stage, targets[targetIndex], flyingBlock, delegate(BaseHold target)
						{
							flyingBlock.Stop();
							arraivedBlockCount++;
							isComplete = (arraivedBlockCount >= flyingBlocks.Count);
						});
						targetIndex++;
					}
				}
				basehold.UnloadJewel();
				basehold.InitSpecialTargeted();
				if (basehold2 != null)
				{
					basehold2.UnloadJewel();
					basehold2.InitSpecialTargeted();
				}
			}, combiHyperJewel, delegate(Jewel j)
			{
				if (j != null)
				{
					j.Hide();
				}
			});
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

		/// <summary>
		/// Plays a pooled dart effect at the transform's position and rotation, and returns it to
		/// the pool when it finishes.
		/// </summary>
		private void PlayBurstEffect(Stage s, Transform pos)
		{
			GameObject effectObject = (GameObject)s.flyweights.Acquire(Momo.PrefabNames.Effect.eff_skillblock_dart_P_dart);
			MomoEffectBase effect = effectObject.GetComponent<MomoEffectBase>();
			effect.transform.SetPositionAndRotation(pos.position, pos.rotation);
			effect.Play(delegate
			{
				s.flyweights.Release(effectObject);
			});
		}

		/// <summary>
		/// Rebuilds markingHolders from scratch. Each map neighbour has drawingTile ORed into
		/// CheckedColorTile and is flagged as target-ball targeted. Only neighbours new to the set
		/// are marked and counted. Example: 8 neighbours, 2 not on the map and 1 already in the set
		/// gives 5. A null jewel or hold gives 0.
		/// </summary>
		protected override int GetBreakNeighbors(HashSet<BaseHold> targets, Jewel hyperJewel, bool drawingTile)
		{
			int markedCount = 0;
			markingHolders.Clear();
			if (hyperJewel != null && hyperJewel.basehold != null)
			{
				foreach (BaseHold neighbor in hyperJewel.basehold.CollectNeighbors())
				{
					if (neighbor != null && neighbor.isMap)
					{
						neighbor.CheckedColorTile |= drawingTile;
						neighbor.TargetBallTargetedBlock = true;
						if (targets.Add(neighbor))
						{
							markingHolders.Add(neighbor);
							markedCount++;
						}
					}
				}
			}
			return markedCount;
		}
	}

	/// <summary>
	/// Base for burst passives. The scratch lists below are reused across calls on one instance.
	/// </summary>
	public class BurstToNotifyNeighbor : IPassive
	{
		protected List<BaseHold> markingHolders = new List<BaseHold>();

		protected List<BaseHold> breakableHyperizeList = new List<BaseHold>();

		/// <summary>
		/// BurstTargets clears these lists at its start, and its delayed callback reads
		/// breakableJewelList later, so they hold the contents of the most recent call.
		/// </summary>
		protected List<BaseHold> breakableList = new List<BaseHold>();

		protected List<BaseHold> breakableJewelList = new List<BaseHold>();

		/// <summary>
		/// Stagger between successive hyper-block bursts in BurstTargets.
		/// </summary>
		protected readonly float _chainBangDelayOfHyperBlock = 0.1f;

		protected void Notify(Stage stage, Jewel hyperJewel, HyperCategory hyperCategory)
		{
			stage.NotifyBurstHyperBlock(hyperCategory);
			stage.NotifyHyperCombination(hyperCategory, hyperJewel);
		}

		/// <summary>
		/// Recursive drain: each step dequeues one group for onBang, then waits intervalTime.
		/// Example: 3 groups at 0.2 s fire at 0, 0.2 and 0.4, and onComplete runs at about 0.6. The
		/// queue drains only when onBang is non-null.
		/// </summary>
		protected void SequentiallyRemove(Queue<List<BaseHold>> specialBurstQueue, float intervalTime, Action<List<BaseHold>> onBang, Action onComplete)
		{
			if (specialBurstQueue.IsNullOrEmpty())
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			if (onBang != null)
			{
				onBang(specialBurstQueue.Dequeue());
			}
			DelegationWorker.DriveCoroutineWaitForSeconds(intervalTime, delegate
			{
				SequentiallyRemove(specialBurstQueue, intervalTime, onBang, onComplete);
			});
		}

		protected void ShowBaseHoldMarker(Stage s, List<BaseHold> holds, float hideTime)
		{
			s.ShowBaseHoldMarker(holds, hideTime);
		}

		/// <summary>
		/// A null target gets onComplete(null) at once. Otherwise the sprite is raised to the
		/// effect sorting order and eased in with quadratic ease. onComplete must be non-null on
		/// both paths.
		/// </summary>
		protected void TweenMove(Jewel target, Vector3 to, float time, Action<Jewel> onComplete)
		{
			if (target == null)
			{
				onComplete(target);
			}
			else
			{
				target.SetSpriteOrder(Momo.ConstantValues.SpriteSortingOrder.Block.Effect);
				LeanTween.move(target.gameObject, to, time).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate
				{
					onComplete(target);
				});
			}
		}

		/// <summary>
		/// Skipped for null, pared or already damaged holds. With useItem true the short circuit
		/// means NotifiedNeighborBlockDamage is never called and nothing is recorded.
		/// </summary>
		protected void NotifyBlockDamagedToNeighbors(Stage stage, BaseHold target, bool useItem = false)
		{
			if (!(target == null) && !target.IsPared && !target.IsAlreadyDamaged())
			{
				BaseHold[] neighbors = target.CollectNeighbors();
				for (int i = 0; i < neighbors.Length; i++)
				{
					if (!(neighbors[i] == null) && !useItem && neighbors[i].NotifiedNeighborBlockDamage())
					{
						stage.AddDamagedBlockThisMatch(neighbors[i].IDbyCoord);
					}
				}
			}
		}

		/// <summary>
		/// True only for breakable holds whose jewel is equipped Mistery or Baram.
		/// </summary>
		protected bool IsNeedCustomizedBurst(BaseHold block)
		{
			if (block.isJewelBreakable)
			{
				switch (block.jewel.equipment)
				{
				case Equipment.Mistery:
					return true;
				case Equipment.Baram:
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mistery opens the question box unless it is already opening, records the hold as damaged
		/// this match, and returns true. Baram returns BurstRock's result. Any other equipment
		/// returns false. block.jewel must be non-null.
		/// </summary>
		protected bool CustomizedBurst(Stage stage, BaseHold block, bool damagedToNeighbors = false)
		{
			switch (block.jewel.equipment)
			{
			case Equipment.Mistery:
				if (!block.jewel.isOpenQuestionBoxAni)
				{
					stage.BurstQuestionBox(block, true, damagedToNeighbors);
				}
				stage.AddDamagedBlockThisMatch(block.IDbyCoord);
				return true;
			case Equipment.Baram:
				return stage.BurstRock(block);
			}
			return false;
		}

		/// <summary>
		/// Runs at most once per hold per match: the damaged-this-match check gates entry and the
		/// hold is recorded at the end. There are three paths: custom burst, default jewel burst,
		/// or a plain NormalBang.
		/// </summary>
		protected void BurstTarget(Stage stage, BaseHold target, bool drawingTile)
		{
			if (!stage.ContainsDamagedBlockThisMatch(target.IDbyCoord))
			{
				target.CheckedColorTile = drawingTile;
				bool isJewelBreakable = target.isJewelBreakable;
				if (IsNeedCustomizedBurst(target))
				{
					if (CustomizedBurst(stage, target))
					{
						// A custom burst that succeeds also gets NormalBang, and any pending
						// colour tile is drawn and cleared.
						target.NormalBang(true, true);
						if (target.CheckedColorTile)
						{
							target.DrawingColorTile();
							target.CheckedColorTile = false;
						}
					}
				}
				else if (isJewelBreakable)
				{
					stage.PlayDefaultBurstEffect(target, target.category);
					target.jewel.Hide();
					target.Bang();
				}
				else
				{
					target.NormalBang(true, true);
				}
				// Fixture damage and honey-neighbour damage apply on every path.
				if (target.isDamagedFixture)
				{
					target.DamageAttachment(false, false);
				}
				DamagedToNeighborsLava(target, false);
				stage.AddDamagedBlockThisMatch(target.IDbyCoord);
			}
		}

		/// <summary>
		/// Hyper holds are kept out of the immediate ShowMatchedBlockBurst and burst one by one,
		/// chainDelay apart. Jewels not yet damaged this match bang after the last hyper burst.
		/// Example: 3 hyper holds burst at 0, 0.1 and 0.2, then jewels bang and oncomplete runs at
		/// 0.3, and 0.3 is returned.
		/// </summary>
		protected float BurstTargets(Stage stage, BaseHold[] baseHoldsToBreak, bool drawingTile, bool useItem = false, Action oncomplete = null, bool disableDamagePropagation = true)
		{
			float chainDelay = 0f;
			breakableHyperizeList.Clear();
			breakableList.Clear();
			breakableJewelList.Clear();
			foreach (BaseHold holdToDestroy in baseHoldsToBreak)
			{
				if (!(holdToDestroy == null))
				{
					holdToDestroy.SpecialBlockTargetedBlock = true;
					DamagedToNeighborsLava(holdToDestroy, false);
					if (holdToDestroy.isJewelBreakable && holdToDestroy.IsHyper)
					{
						breakableHyperizeList.Add(holdToDestroy);
						continue;
					}
					if (holdToDestroy.isJewelBreakable && !stage.ContainsDamagedBlockThisMatch(holdToDestroy.IDbyCoord))
					{
						breakableJewelList.Add(holdToDestroy);
					}
					breakableList.Add(holdToDestroy);
				}
			}
			stage.ShowMatchedBlockBurst(breakableList.ToArray(), true, false, useItem, disableDamagePropagation, true, drawingTile);
			using (List<BaseHold>.Enumerator enumerator2 = breakableHyperizeList.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					BaseHold baseHold = enumerator2.Current;
					// Checked when the delay fires: the hold and jewel must still exist, and the
					// jewel must not be breakIHyper.
					DelegationWorker.DriveCoroutineWaitForSeconds(chainDelay, delegate
					{
						if (!(baseHold == null) && !(baseHold.jewel == null) && !baseHold.jewel.breakIHyper)
						{
							BurstTarget(stage, baseHold, drawingTile);
							baseHold.InitSpecialTargeted();
							baseHold.HideBaseHoldMark(0.25f);
						}
					});
					chainDelay += _chainBangDelayOfHyperBlock;
				}
			}
			DelegationWorker.DriveCoroutineWaitForSeconds(chainDelay, delegate
			{
				foreach (BaseHold breakableJewel in breakableJewelList)
				{
					if (breakableJewel.QuestionBoxOpen)
					{
						breakableJewel.CollectImpacted(false);
					}
					// QuestionBoxOpen is read again after CollectImpacted, so this branch sees any
					// change that call made.
					if (!breakableJewel.QuestionBoxOpen)
					{
						breakableJewel.Bang(false, true);
						breakableJewel.NormalBang(false, true);
					}
				}
				if (oncomplete != null)
				{
					oncomplete();
				}
			});
			return chainDelay;
		}

		/// <summary>
		/// Damages the attachment of each neighbour that has a Honey fixture.
		/// </summary>
		protected void DamagedToNeighborsLava(BaseHold burstBlock, bool useItem)
		{
			if (burstBlock == null)
			{
				return;
			}
			BaseHold[] neighbors = burstBlock.CollectNeighbors();
			if (neighbors.IsNullOrEmpty())
			{
				return;
			}
			foreach (BaseHold baseHold in neighbors)
			{
				if (!(baseHold == null) && baseHold.fixtureCategory == FixtureCategory.Honey)
				{
					baseHold.DamageAttachment(useItem, false);
				}
			}
		}

		/// <summary>
		/// Same neighbour scan, but the holds are only listed. The list is cleared first, even when
		/// burstBlock is null.
		/// </summary>
		protected void GetListDamagedToNeighborsLava(BaseHold burstBlock, ref List<BaseHold> neighborsLava)
		{
			neighborsLava.Clear();
			if (burstBlock == null)
			{
				return;
			}
			BaseHold[] neighbors = burstBlock.CollectNeighbors();
			if (neighbors.IsNullOrEmpty())
			{
				return;
			}
			foreach (BaseHold baseHold in neighbors)
			{
				if (!(baseHold == null) && baseHold.fixtureCategory == FixtureCategory.Honey)
				{
					neighborsLava.Add(baseHold);
				}
			}
		}
	}

	public partial class MatchedBlockBurst : Stage.BurstToNotifyNeighbor
	{
		private float UnloadTiming = 0.25f;

		private bool damagePropagation = true;

		/// <summary>
		/// A null or empty set removes the passive at once. Otherwise the unload waits 0.25 s plus
		/// this frame's deltaTime, about 0.267 s at 60 fps. Then targeted flags are reset, marks
		/// hidden, and Unload runs.
		/// </summary>
		public MatchedBlockBurst(Stage stage, BaseHold[] blocksToBurst, bool enableBurstHyper, bool hideHyper, bool useItem, bool disableDamagePropagation, bool blockScaleEffect, bool drawingTile)
		{
			if (blocksToBurst.IsNullOrEmpty())
			{
				stage.Remove(this);
				return;
			}
			UnloadTiming = 0.25f;
			Burst(stage, blocksToBurst, enableBurstHyper, hideHyper, useItem, disableDamagePropagation, blockScaleEffect, drawingTile);
			DamageAttachment(stage, blocksToBurst, useItem);
			UnloadTiming += Time.deltaTime;
			DelegationWorker.DriveCoroutineWaitForSeconds(UnloadTiming, delegate
			{
				foreach (BaseHold baseHold in blocksToBurst)
				{
					if (!(baseHold == null))
					{
						baseHold.InitSpecialTargeted();
						baseHold.HideBaseHoldMark(0.25f);
					}
				}
				Unload(stage);
			});
		}

		public override bool HoldStageUpdate()
		{
			return true;
		}

		/// <summary>
		/// damagePropagation only ever goes from true to false on an instance.
		/// </summary>
		public void DisableDamagePropagation()
		{
			damagePropagation = false;
		}
	}
}
