/*
 * Swaps two jewels on screen with a transporter gun. Execute places the gun root facing the
 * midpoint of the jewels and plays the In clip. It then hides both jewels, aims one laser at each,
 * and starts a target effect for each. After delayTiem each jewel's transform is lifted, carried
 * above the other's position and dropped there. After duration plus catchedTime the jewels are
 * shown again, "bang" fires, and the Out clip plays. OnExcute stores firstTarget, secondTarget and
 * center before calling GetGunPosition, which reads them.
 */
using System;
using Momo;
using static Momo.ConstantValues;
using UnityEngine;

namespace DorroRa.InGame
{
	public class StageItemEffectObject_Transporter : StageItemEffectObject_RayGun
	{
		/// <summary>
		/// Wait after the In clip before the carry starts.
		/// </summary>
		public float delayTiem = 0.3f;

		/// <summary>
		/// Lift time; with duration it also sets the wait before the bang.
		/// </summary>
		public float catchedTime = 0.3f;

		/// <summary>
		/// Multiplied by Stage.BASE_DIS_Y to give how far each jewel rises above its start and
		/// above its destination.
		/// </summary>
		public float catchedHight = 1f;

		/// <summary>
		/// Time of the bouncing drop onto the destination.
		/// </summary>
		public float dropTime = 0.1f;

		public LaserEffect secondLaser;

		public Transporter_TargetEffect targetEffect_1;

		public Transporter_TargetEffect targetEffect_2;

		private Vector3 center;

		private Jewel firstTarget;

		private Jewel secondTarget;

		public override void OnReady(bool initActive)
		{
			base.OnReady(initActive);
			if (secondLaser != null)
			{
				secondLaser.gameObject.SetActive(value: false);
			}
			if (targetEffect_1 != null)
			{
				targetEffect_1.SetActive(value: false);
			}
			if (targetEffect_2 != null)
			{
				targetEffect_2.SetActive(value: false);
			}
		}

		private Vector3 GetCenterPos(Vector3 target_1, Vector3 target_2)
		{
			// Halfway point between the two jewels.
			return Vector3.Lerp(target_1, target_2, 0.5f);
		}

		protected override ObjectPosition GetGunPosition(Vector3 target)
		{
			if (rayGunPositionList.Count <= 0)
			{
				Logger.LogError("!!!!!!!! 연출시 자리를 꼭 설정해주세용");
				return null;
			}
			SortingGunPositionList(target);
			// Here target is the midpoint, so this is the direction from it to the first jewel,
			// and perpendicular is at right angles to it in the xy plane.
			Vector3 toFirstTarget = (firstTarget.transform.position - target).normalized;
			Vector3 perpendicular = new Vector3(0f - toFirstTarget.y, toFirstTarget.x);
			// The list was just sorted farthest first, so the farthest spot well off the jewel
			// line wins; if none qualifies, the farthest spot overall is used.
			foreach (ObjectPosition rayGunPosition in rayGunPositionList)
			{
				// Both vectors are unit length, so the dot product lies in -1 to 1. After the sign
				// is dropped, a value of at least 0.4 means the gun spot lies within about 66
				// degrees of the perpendicular, off to one side of the line joining the jewels.
				float alignment = Vector3.Dot(perpendicular, (rayGunPosition.position - center).normalized);
				Logger.Log(alignment);
				if (alignment < 0f)
				{
					alignment *= -1f;
				}
				if (alignment <= 1f && alignment >= 0.4f)
				{
					return rayGunPosition;
				}
			}
			return rayGunPositionList[0];
		}

		public override void OnExcute(Jewel target_1, Jewel target_2, Action<string> _onEvent = null, Action _onComplete = null)
		{
			animationClip = clipIn;
			if (!root)
			{
				return;
			}
			// These fields, and center just below, must be set before GetGunPosition, which reads
			// firstTarget and center.
			firstTarget = target_1;
			secondTarget = target_2;
			root.SetActive(value: true);
			center = GetCenterPos(target_1.transform.position, target_2.transform.position);
			ObjectPosition gunPosition = GetGunPosition(center);
			SetObjectTransform(gunPosition.position, gunPosition.scale, center);
			if (playAnimation != null)
			{
				playAnimation.StopAndPlay(clipIn, delegate
				{
					if (_onEvent != null)
					{
						_onEvent("link");
					}
					// The jewels stay hidden while their transforms are carried; each target
					// effect is given its jewel's sprite name.
					target_1.Hide(hide: true);
					target_2.Hide(hide: true);
					if ((bool)laser)
					{
						laser.TargetPosition = target_1.transform.position;
						laser.gameObject.SetActive(value: true);
					}
					if ((bool)secondLaser)
					{
						secondLaser.TargetPosition = target_2.transform.position;
						secondLaser.gameObject.SetActive(value: true);
					}
					if ((bool)targetEffect_1)
					{
						targetEffect_1.Play(target_1.sprite.GetSpriteName(), null);
					}
					if ((bool)targetEffect_2)
					{
						targetEffect_2.Play(target_2.sprite.GetSpriteName(), null);
					}
					StartCoroutine(playTimer(delayTiem, delegate
					{
						// Each jewel is sent to the other's position, and each laser tracks its
						// own jewel.
						CarryTargetBlocks(firstTarget, firstTarget.transform, secondTarget.transform.position, targetEffect_1, laser);
						CarryTargetBlocks(secondTarget, secondTarget.transform, firstTarget.transform.position, targetEffect_2, secondLaser);
						// The wait covers the lift (catchedTime) and carry (duration) phases of
						// CarryTargetBlocks; the dropTime bounce is not part of it.
						StartCoroutine(playTimer(duration + catchedTime, delegate
						{
							target_1.Hide(hide: false);
							target_2.Hide(hide: false);
							CameraShaking.Shake(0.1f, bangCameraShakingAmount);
							if (_onEvent != null)
							{
								_onEvent("bang");
							}
							// The Out clip gets an empty callback, and _onComplete runs right away
							// instead of after that clip.
							playAnimation.StopAndPlay(clipOut, delegate
							{
							});
							if (_onComplete != null)
							{
								_onComplete();
							}
						}));
					}));
				});
			}
		}

		private void TweenPosition(Transform targetBlock, Vector3 to, float time, LeanTweenType tweenType, Action<float> onSetUpdate = null, Action<Vector3> onSetUpdateVector3 = null, Action onComplete = null)
		{
			// Wraps LeanTween.move with an ease and optional per-frame float, per-frame position
			// and completion callbacks; callers pass null for those they do not need.
			LeanTween.move(targetBlock.gameObject, to, time).setEase(tweenType).setOnUpdate(delegate(float t)
			{
				onSetUpdate?.Invoke(t);
			})
				.setOnUpdateVector3(delegate(Vector3 v)
				{
					onSetUpdateVector3?.Invoke(v);
				})
				.setOnComplete((Action)delegate
				{
					if (onComplete != null)
					{
						onComplete();
					}
				});
		}

		private void CarryTargetBlocks(Jewel jewel, Transform target, Vector3 to, Transporter_TargetEffect targetEffect, LaserEffect laserEffect)
		{
			Vector3 position = target.position;
			// The lift point is the jewel's current position raised by catchedHight times
			// Stage.BASE_DIS_Y.
			position.y += Stage.BASE_DIS_Y * catchedHight;
			if (jewel != null && jewel.basehold != null)
			{
				// Drawing order is reset, then raised to the effect layer so the carried jewel and
				// its attachments draw above the board; the final drop callback resets it again.
				jewel.basehold.RevertDrawingOrderWithAttachment();
				jewel.basehold.SetJewelSpriteDrawingOrderWithAttachments(SpriteSortingOrder.Block.Effect);
			}
			// Three chained tweens follow. First a lift over catchedTime with easeInBack. Then a
			// carry to the raised destination over duration with easeInOutQuart. Last a drop onto
			// the destination over dropTime with easeOutBounce. The laser follows the jewel in the
			// first two.
			TweenPosition(target, position, catchedTime, LeanTweenType.easeInBack, null, delegate(Vector3 pos)
			{
				laserEffect.TargetPosition = pos;
			}, delegate
			{
				Vector3 lifted = to;
				lifted.y += Stage.BASE_DIS_Y * catchedHight;
				LeanTween.move(target.gameObject, lifted, duration).setEase(LeanTweenType.easeInOutQuart).setOnUpdateVector3(delegate(Vector3 pos)
				{
					laserEffect.TargetPosition = pos;
				})
					.setOnComplete((Action)delegate
					{
						// The laser and target effect are hidden before the drop begins.
						if (laserEffect != null)
						{
							laserEffect.gameObject.SetActive(value: false);
						}
						if (targetEffect != null)
						{
							targetEffect.SetActive(value: false);
						}
						TweenPosition(target, to, dropTime, LeanTweenType.easeOutBounce, null, null, delegate
						{
							if (jewel != null && jewel.basehold != null)
							{
								jewel.basehold.RevertDrawingOrderWithAttachment();
							}
						});
					});
			});
		}
	}
}
