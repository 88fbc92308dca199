/*
 * Drives the remaining-turn balloon on the in-game HUD: it shows the count, switches between a
 * normal look and a warning look at five turns or fewer, and plays balloon clips through a
 * PlayAnimation wrapper created on demand. OnCheckState is the entry point after a turn change and
 * routes to OnNormal or OnWarning. When turns are added, it first plays the plus-turn effect and
 * clip and runs the state check only when that clip ends. The warning flag is the shared state
 * that stops the warning clips from restarting. The highlight methods lift the balloon above the
 * curtain layer.
 */
using UnityEngine;
using System;
using Momo;
using static Momo.ConstantValues;
using Momo.Extensions;
using Momo.GameDesign;
using UniRx;
using Opencoding.Console;

namespace DorroRa.InGame
{
	public class InGameTurn : MonoBehaviour 
	{
		public Animation				TurnAnimation;
		public tk2dSprite				TurnBg;
		public GameObject				TurnSiren;
		public tk2dTextMesh				TurnCount;
		public tk2dTextMesh				TurnCountUnder5;

		public Transform				EffectStartPoint;

		[Header("보너스타임 꼬리 속도 커브")]
		public AnimationCurve			speedCurveInBonusTime;

		public MomoEffectBase			plusTurnEffectPrefab;

		/// <summary>
		/// Created on first use as a child of this object, then reused and hidden again when its
		/// play callback fires.
		/// </summary>
		MomoEffectBase plusTurnEffect = null;

		PlayAnimation playAnimation = null;
		/// <summary>
		/// True while the warning look is shown; OnWarning sets it, while OnNormal and OnLevelClear
		/// clear it.
		/// </summary>
		bool warning			= false;

        void PlayPlusTurnEffect()
        {
            if(plusTurnEffect == null)
		    {
			    plusTurnEffect = Instantiate(plusTurnEffectPrefab, transform);
		    }

			if(plusTurnEffect != null)
			{
				plusTurnEffect.gameObject.SetActive(true);
				AudioController.Play("SFX_Skill_AddTurn");

				plusTurnEffect.Play(() => {
					plusTurnEffect.gameObject.SetActive(false);
				});
			}
        }

		/// <summary>
		/// Falls back to this object's own position when no start point is assigned.
		/// </summary>
		public Vector3 GetEffectStartPosition()
		{
			if(EffectStartPoint != null)
			{
				return EffectStartPoint.position;
			}
			else
			{
				return transform.position;
			}
		}

		void Awake()
		{
			OnInit();
			warning = false;
		}

		/// <summary>
		/// Every animation path calls this first; it does nothing once the wrapper exists or when
		/// no Animation is assigned.
		/// </summary>
		void OnInit()
		{
			if(playAnimation == null	&& TurnAnimation != null)
				playAnimation = new PlayAnimation(TurnAnimation);
		}

		public void HighlightText_Turn(bool enable)
		{
			if (enable) {
				// Adding the Curtain offset draws the text above the curtain; passing false
				// restores the base order.
				TurnCount.SortingOrder = SpriteSortingOrder.Curtain + SpriteSortingOrder.RemainTurnText;
				TurnCountUnder5.SortingOrder = SpriteSortingOrder.Curtain + SpriteSortingOrder.RemainTurnText;

			} else {
				TurnCount.SortingOrder = SpriteSortingOrder.RemainTurnText;
				TurnCountUnder5.SortingOrder = SpriteSortingOrder.RemainTurnText;

			}

		}

		public void HighlightTurnBallon(bool enable)
		{
			if (enable) {
				TurnBg.SortingOrder = SpriteSortingOrder.Curtain + SpriteSortingOrder.RemainTurnBg;
				TurnCount.SortingOrder = SpriteSortingOrder.Curtain + SpriteSortingOrder.RemainTurnText;
				TurnCountUnder5.SortingOrder = SpriteSortingOrder.Curtain + SpriteSortingOrder.RemainTurnText;

			} else {
				TurnBg.SortingOrder = SpriteSortingOrder.RemainTurnBg;
				TurnCount.SortingOrder = SpriteSortingOrder.RemainTurnText;
				TurnCountUnder5.SortingOrder = SpriteSortingOrder.RemainTurnText;

			}
		}

		public void SetTurnCount(int count)
		{
			TurnCount.text = count.ToString();
			TurnCountUnder5.text = count.ToString();
		}

		public void OnLevelClear()
		{
			warning = false;

			OnInit();

			if(TurnSiren != null)
				TurnSiren.SetActive(false);
			
			TurnBg.SetSprite("ingame_bg_move");
			TurnCount.gameObject.SetActive(true);
			TurnCountUnder5.gameObject.SetActive(false);
			
			if(playAnimation != null)
				playAnimation.StopAndPlay("InGameTurnBaloon_LevelClear", null);
		}

		/// <summary>
		/// With bPlus true, the use-turn clip is skipped because the plus path plays its own clip.
		/// </summary>
		void OnNormal(bool bPlus)
		{
			if(warning == true)
			{
				OnInit();

				if(playAnimation != null)
				playAnimation.StopAndPlay("InGameTurnBaloon_5warning_End", () =>
				{
					if(TurnSiren != null)
						TurnSiren.SetActive(false);
				});

				TurnBg.SetSprite("ingame_bg_move");
				TurnCount.gameObject.SetActive(true);
				TurnCountUnder5.gameObject.SetActive(false);
			}
			else if(bPlus == false)
			{
				// OnUsed returns early while warning is set, but here warning is already false, so
				// the clip plays.
				OnUsed();
			}

			warning = false;
		}

		void OnWarning()
		{
			if(warning == false)
			{
				TurnBg.SetSprite("ingame_bg_5move");
				TurnCount.gameObject.SetActive(false);
				TurnCountUnder5.gameObject.SetActive(true);

				OnInit();

                AudioController.Play("SFX_UI_Siren");

                if (playAnimation != null)
                {
                    playAnimation.StopAndPlay("InGameTurnBaloon_5warning", () =>
                    {
                        playAnimation.StopAndPlay("InGameTurnBaloon_5warning_Loop", null);
                    });
                }
			}

			warning = true;
		}

		public void OnCheckState(bool bPlus, int turn)
		{
			Action nextAction = () =>
			{
				// Example: turn 6 calls OnNormal and turn 5 calls OnWarning; the two conditions
				// never overlap, so exactly one runs.
				if(turn > 5)	OnNormal(bPlus);
				if(turn <= 5)	OnWarning();
			};

			if(bPlus == true)
			{
				OnInit();

				if(playAnimation != null)
				{
					// Read before OnNormal(true) clears the flag.
					bool wasWarning = warning;
					// When warning was set, this also starts the warning end clip, which the
					// StopAndPlay below then restarts with a callback.
					OnNormal(true);
					PlayPlusTurnEffect();

					Action playPlus = () => playAnimation.StopAndPlay("InGameTurnBaloon_5_PlusMove",
						nextAction);

					if(wasWarning)
					{
						// Let the warning end clip finish and turn the siren off before the plus animation.
						playAnimation.StopAndPlay("InGameTurnBaloon_5warning_End", () =>
						{
							if(TurnSiren != null)
								TurnSiren.SetActive(false);
							playPlus();
						});
					}
					else
					{
						playPlus();
					}

					return;
				}
			}

			// Also reached when bPlus is true but no animation exists, so the state updates at
			// once.
			nextAction();
		}

		private void OnUsed()
		{
			if(warning == true)
				return;

			OnInit();

            if (playAnimation != null)
            {
                playAnimation.StopAndPlay("InGameTurnBaloon_UseTurn", null);
            }
		}
	}
}
