/*
 * Ray-gun effect. On execute it picks a gun spot from the configured positions and turns the root
 * toward the target. It plays the In clip, then fires the laser at the target with a long camera
 * shake. After duration it raises "bang" with a short strong shake, hides the laser and plays the
 * Out clip, which ends in completion. The In and Out clip names are derived once in OnAwake from
 * animationClip.
 */
using System;
using System.Collections.Generic;
using Momo;
using UnityEngine;

namespace DorroRa.InGame
{
	public class StageItemEffectObject_RayGun : StageItemEffectObject
	{
		[Serializable]
		public class ObjectPosition
		{
			public Vector3 position;

			public Vector3 scale;

			/// <summary>
			/// Squared distance, used only for ordering, so no square root is taken.
			/// </summary>
			public float distanceFromTarget;

			public void SetDistanceFromTarget(Vector3 target)
			{
				distanceFromTarget = (target - position).sqrMagnitude;
			}
		}

		public float duration = 1f;

		public float cameraShakingAmount = 3f;

		public LaserEffect laser;

		public List<ObjectPosition> rayGunPositionList;

		protected string clipIn;

		protected string clipOut;

		private Vector3 rotationTemp;

		protected override void OnAwake()
		{
			// Example: an animationClip of "Gun" gives "Gun_In" and "Gun_Out"; since this runs
			// from Awake, later changes to animationClip do not alter these names.
			clipIn = $"{animationClip}_{"In"}";
			clipOut = $"{animationClip}_{"Out"}";
		}

		public override void OnReady(bool initActive)
		{
			base.OnReady(initActive);
			if (laser != null)
			{
				laser.gameObject.SetActive(value: false);
			}
			if ((bool)root)
			{
				root.transform.up = Vector3.up;
			}
		}

		public override void OnEnter(Vector3 position)
		{
			base.OnEnter(position);
		}

		protected void SortingGunPositionList(Vector3 target)
		{
			rayGunPositionList.ForEach(delegate(ObjectPosition info)
			{
				info.SetDistanceFromTarget(target);
			});
			// The comparer puts y before x, so the order is descending and index 0 is the position
			// farthest from the target.
			rayGunPositionList.Sort((ObjectPosition x, ObjectPosition y) => y.distanceFromTarget.CompareTo(x.distanceFromTarget));
		}

		protected virtual ObjectPosition GetGunPosition(Vector3 target)
		{
			// An empty list logs an error and returns null instead of a position.
			if (rayGunPositionList.Count <= 0)
			{
				Logger.LogError("!!!!!!!! 연출시 자리를 꼭 설정해주세용");
				return null;
			}
			SortingGunPositionList(target);
			return rayGunPositionList[0];
		}

		protected void SetObjectTransform(Vector3 pos, Vector3 scale, Vector3 lookAt)
		{
			root.transform.localScale = scale;
			// Turns the root's current up axis toward lookAt, then keeps only the z Euler angle,
			// so the root rotates flat in the view plane and tilt around x and y is dropped.
			root.transform.SetPositionAndRotation(pos, Quaternion.FromToRotation(root.transform.up, (lookAt - pos).normalized));
			rotationTemp.x = 0f;
			rotationTemp.y = 0f;
			rotationTemp.z = root.transform.localEulerAngles.z;
			root.transform.localEulerAngles = rotationTemp;
		}

		public override void OnExcute(Transform target, Action<string> _onEvent = null, Action _onComplete = null)
		{
			// Only animationClip itself changes here; clipIn and clipOut were fixed in OnAwake.
			animationClip = clipIn;
			if (!root)
			{
				return;
			}
			root.SetActive(value: true);
			ObjectPosition gunPosition = GetGunPosition(target.position);
			SetObjectTransform(gunPosition.position, gunPosition.scale, target.position);
			if (playAnimation != null)
			{
				playAnimation.StopAndPlay(clipIn, delegate
				{
					if ((bool)laser)
					{
						laser.TargetPosition = target.position;
						laser.gameObject.SetActive(value: true);
					}
					CameraShaking.Shake(duration, cameraShakingAmount);
					// The timer lasts as long as the laser shake, so the bang shake starts when
					// the laser shake ends.
					StartCoroutine(playTimer(duration, delegate
					{
						CameraShaking.Shake(0.1f, bangCameraShakingAmount);
						if (_onEvent != null)
						{
							_onEvent("bang");
						}
						if (laser != null)
						{
							laser.gameObject.SetActive(value: false);
						}
						// _onComplete is passed to the Out clip, so completion fires after that
						// clip ends, not at the bang.
						playAnimation.StopAndPlay(clipOut, _onComplete);
					}));
				});
			}
		}
	}
}
