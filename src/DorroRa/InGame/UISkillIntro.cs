/*
 * Drives a skill activation intro. A caller places the object with SetTransform, then calls
 * CreateCar to set the skill label from the buff type and spawn a vehicle prefab under carRoot,
 * then calls PlayEffect to play the intro and outro clips around the skill callback. The spawned
 * vehicle is kept in linkedCarPrefab, which PlayEffect and StopEffect both act on, so CreateCar
 * must succeed before either is called.
 */
using UnityEngine;
using System;
using DorroRa.InGame.Effect;
using Momo;

namespace DorroRa.InGame
{
	public class UISkillIntro : MonoBehaviour
	{
		public Animation rootAnimation;
		/// <summary>
		/// Built in Awake only when rootAnimation is assigned, yet PlayEffect uses it without a
		/// null check.
		/// </summary>
		private PlayAnimation rootPlayAnimation;

		public UILabel label_skillType;
		public Transform carRoot;

		private GameObject linkedCarPrefab;

		private void Awake() {
			if (rootAnimation != null) {
				rootPlayAnimation = new PlayAnimation (rootAnimation);
			}
		}

		public void SetTransform (Transform parent, int _layer)
		{
			gameObject.layer = _layer;
			transform.parent = parent;
			transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Buff ids not listed here, and keys whose lookup returns empty text, fall back to a fixed
		/// two-line markup text. The label is written only when it is assigned.
		/// </summary>
		private void SetTypeLabel(BuffId carType) {
			string skillType = string.Empty;

			switch (carType) {
			case BuffId.ScoreUp:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_scoreup");
				break;
			case BuffId.MoveUp:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_moveup");
				break;
			case BuffId.RemoveBlock:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_randomremove");
				break;
			case BuffId.RemoveStone:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_stoneremove");
				break;
			case BuffId.RemoveIce:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_iceremove");
				break;
			case BuffId.RemoveCage:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_cageremove");
				break;
			case BuffId.RemoveLava:
				skillType = Momo.Localization.Get ("vehicle_skill_alarm_lavaremove");
				break;
			case BuffId.RemoveFidget:
                skillType = Momo.Localization.Get ("vehicle_skill_alarm_meteoriteremove");
				break;
			}

			if (skillType.IsNullOrEmpty()) {
				skillType = "[i][C003D7]SKILL[-]\n[1958CB]ACTIVATE[-]";
			}

			if (label_skillType != null) {
				label_skillType.text = skillType;
			}
		}

		public GameObject CreateCar (string carPrefabName, int _layer, int carType)
		{
			// The label is set before the load, so it updates even when the prefab is missing and
			// null is returned.
			SetTypeLabel ((BuffId)carType);

			string prefabPath = ConstantValues.Path.PrefabTransportFolderPath + carPrefabName;
			GameObject prefabTransport = Resources.Load <GameObject> (prefabPath);
			if (null == prefabTransport) {
				Logger.LogError ("[SkillEffectPopup/Ready]prefab path error : " + prefabPath);
				return null;
			}

			// Only the root object's layer is set; child objects keep the layers stored in the
			// prefab.
			this.linkedCarPrefab = UnityEngine.Object.Instantiate (prefabTransport);
			this.linkedCarPrefab.layer = _layer;
			this.linkedCarPrefab.transform.parent = carRoot;
			this.linkedCarPrefab.transform.localScale = Vector3.one;
			this.linkedCarPrefab.transform.localPosition = Vector3.zero;
			this.linkedCarPrefab.SetActive (true);

			return this.linkedCarPrefab;
		}

		public void PlayEffect(Action onSkillExcute, Action onFinished) 
		{
			this.linkedCarPrefab.SetActive (true);

			var car = this.linkedCarPrefab.GetComponent<TransportController> ();
			if (!car.gameObject.activeSelf) {
				car.gameObject.SetActive (true);
			} 
			car.MoveAnimationAsPrefab ();

			// The skill callback runs once the intro clip completes and is then nulled, so it
			// fires at most once. After that the outro plays and reports completion through
			// onFinished.
			this.rootPlayAnimation.StopAndPlay ("Anim_SkillActive_In", () => {
				if (onSkillExcute != null) {
					onSkillExcute();
					onSkillExcute = null;
				}

				this.rootPlayAnimation.StopAndPlay ("Anim_SkillActive_Out", onFinished);
			});
		}

		public void StopEffect() 
		{
			if (null == this.linkedCarPrefab) {
				Logger.LogError ("[SkillEffectPopup/StopTransport]Car prefab is not found");
				return;
			}

			TransportController tc = this.linkedCarPrefab.GetComponent<TransportController> ();
			tc.StopAnimation ();

			if (rootAnimation.isPlaying) {
				rootAnimation.Stop ();
			}
		}
	}
}
