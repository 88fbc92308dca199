/*
 * Drives one end of a rocket: Play sets its sprite, attaches a pooled trail effect to headPoint
 * and runs the RocketBurst animation, and the end stays alive until that animation completes or
 * Stop is called. On completion it marks itself dead before calling back, so the caller's IsAlive
 * check already sees it finished, and then returns the trail to the pool. Stop uses the pool
 * stored by Play, so Play must run first.
 */
using System;
namespace DorroRa.InGame{
    using Momo;
    using DorroRa;
    using UnityEngine;

    public class RocketHead : MonoBehaviour
    {
        public Animation bodyAnimation;
        public tk2dSprite headImage;

        PlayAnimation bodyPlay;
        public Transform headPoint;

        private Flyweights effectPool;
        private MomoEffectBase headEffect;

        private bool IsLive = false;

        private void Awake() {
            if (bodyPlay == null) {
                bodyPlay = new PlayAnimation(bodyAnimation);
            }
        }

        public Vector3 GetPosition() {
            return headPoint.position;
        }

        public bool IsAlive() {
            return IsLive;
        }

        public void Play(Flyweights pools, Category category, Action onComplete) {
            // Sprite names are one-based: category 0 uses block_rocket_1.
            if(headImage != null) { headImage.SetSprite($"block_rocket_{(int)category + 1}"); }

            effectPool = pools;
            GameObject headEffectObj = (GameObject)effectPool.Acquire(Momo.PrefabNames.Effect.eff_Rocket_trail);
            headEffect = headEffectObj.GetComponent<MomoEffectBase>();
            headEffect.SetParent(headPoint);
            headEffect.Play(-0.1f,null);
            bodyAnimation.gameObject.SetActive(true);

            IsLive = true;
            PlayMoveRocket(bodyPlay, () => {
                IsLive = false;
                if (onComplete != null) { onComplete.Invoke(); }
                if (headEffect != null) {
                    effectPool.Release(headEffect.gameObject);
                    headEffect = null;
                }
            });
        }

        void PlayMoveRocket(PlayAnimation ani, Action onComplete) {
            if(ani != null) {
                ani.StopAndPlay("RocketBurst", onComplete);
            }
        }

        /// <summary>
        /// Marks this end dead, plays a hit effect named effectName at the head point (none for a
        /// null or empty name), returns the trail to the pool and hides the body.
        /// </summary>
        public void Stop(string effectName) {
            IsLive = false;

            if (!effectName.IsNullOrEmpty()) {
                GameObject hitEffect = (GameObject)effectPool.Acquire(effectName);
                MomoEffectBase effect = hitEffect.GetComponent<MomoEffectBase>();
                effect.transform.SetPositionAndRotation(GetPosition(), transform.rotation);
                effect.Play(() => { effectPool.Release(hitEffect); });
            }
            // headEffect is nulled after release so the completion callback set in Play does not
            // release it a second time.
            if (headEffect != null) {
                effectPool.Release(headEffect.gameObject);
                headEffect = null;
            }

            if (bodyPlay != null) {
                bodyPlay.Stop();
                bodyAnimation.gameObject.SetActive(false);
            }
        }
    }
}
