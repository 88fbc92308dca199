/*
 * Plays a rocket burst made of a body animation followed by two RocketHead ends flying apart. Play
 * stores the callbacks and stop blocks, spawns a pooled burst effect and disables the component
 * while the body animation runs. PlayHeadAndTail then re-enables it and launches both ends. While
 * enabled, FixedUpdate halts any end that has reached its stop block, and CheckFinished invokes
 * onComplete once neither end is alive, whether reached from an end's callback or from the
 * FixedUpdate poll.
 */
using System;
namespace DorroRa.InGame{
    using Momo;
    using DorroRa;
    using static Momo.ConstantValues;
    using UnityEngine;

    /// <summary>
    /// UnityEvent :: RocketBurst Animation
    /// </summary>
    public class RocketBurstEffect : MonoBehaviour
    {
        [SerializeField] public Transform Pivot;
        public Animation bodyAnimation;
        [SerializeField] public RocketHead head;
        [SerializeField] public RocketHead tail;

        PlayAnimation bodyPlay;
        Stage stage;
        System.Action onComplete;

        /// <summary>
        /// Blocks at which each end must stop early; each is cleared once its end stops there.
        /// </summary>
        BaseHold stopByRock_head = null;
        BaseHold stopByRock_tail = null;
        /// <summary>
        /// Scratch field reused for the block found under each end's position.
        /// </summary>
        BaseHold raycastBlock = null;

        private void Awake() {
            // Without an assigned Pivot, SetPositionAndRotation moves this component's own
            // transform.
            if (Pivot == null) { Pivot = transform; }
            if (bodyPlay == null) {
                bodyPlay = new PlayAnimation(bodyAnimation);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) {
            Pivot.SetPositionAndRotation(position, rotation);
        }

        public Vector3 GetPosition_Tail() {
            return tail.GetPosition();
        }

        public Vector3 GetPosition_Head() {
            return head.GetPosition();
        }

        public bool IsAlive() {
            return (head.IsAlive() || tail.IsAlive());
        }

        /// <summary>
        /// The burst effect comes from the pool, is tinted with the block colour for the category
        /// and goes back to the pool when it finishes; without a MomoEffectBase component it is
        /// neither positioned nor played.
        /// </summary>
        void PlayEffect(Flyweights pools, Category category) {
            GameObject effectObj = (GameObject)pools.Acquire(Momo.PrefabNames.Effect.eff_skillblock_rocket);
            MomoEffectBase effect = effectObj.GetComponent<MomoEffectBase>();

            if (effect != null)
            {
                effectObj.transform.SetPositionAndRotation(transform.position, Quaternion.identity);
                effect.SetColor(Momo.MomoExtension.BlockColor(category));
                effect.Play(() => {
                    pools.Release(effectObj);
                });
            }
        }

        public void Play(Stage s, Category category, BaseHold stopTail, BaseHold stopHead, System.Action onAction, System.Action _onComplete) {
            // Random.Range with int arguments excludes the upper bound, so these categories are
            // replaced by a random value from 0 to 6.
            if (category == Category.Random || category == Category.None || category == Category.MAX) {
                category = (Category)UnityEngine.Random.Range(0, 7);
            }

            stopByRock_tail = stopTail;
            stopByRock_head = stopHead;

            // Disabled so FixedUpdate neither polls for stop blocks nor reports completion before
            // the ends launch.
            enabled = false;

            onComplete = _onComplete;
            stage = s;

            PlayEffect(stage.flyweights, category);

            // With no body animation the ends launch at once.
            if (bodyPlay != null) {
                bodyPlay.StopAndPlay("SkillBlock_Rocket", () => {
                    PlayHeadAndTail(onAction, category);
                });
            } else {
                PlayHeadAndTail(onAction, category);
            }
        }

        void PlayHeadAndTail(Action onAction, Category category) {
            enabled = true;

            // onAction runs before either end starts moving.
            if (onAction != null) { onAction.Invoke(); }

            if (head != null) {
                head.Play(stage.flyweights, category, () => { CheckFinished(); });
            }

            if (tail != null) {
                tail.Play(stage.flyweights, category, () => { CheckFinished(); });
            }
        }

        /// <summary>
        /// Also disables the component so FixedUpdate stops polling; the return value tells
        /// FixedUpdate whether it finished.
        /// </summary>
        bool CheckFinished() {
            if (!IsAlive()) {
                if (onComplete != null) {
                    onComplete.Invoke();
                }
                enabled = false;
                return true;
            }

            return false;
        }

        public void StopHead() {
            if (head != null) {
                head.Stop(Momo.PrefabNames.Effect.eff_Rocket_hit);
            }
        }

        public void StopTail() {
            if (tail != null) {
                tail.Stop(Momo.PrefabNames.Effect.eff_Rocket_hit);
            }
        }

        void CheckingStopRocketByRock() {
            if (stopByRock_tail != null) {
                raycastBlock = stage.BaseHoldByWorldPosition(GetPosition_Tail());
                // An end stops when the block under its world position has the same IDbyCoord as
                // its stop block, meaning it has reached that block.
                if(raycastBlock != null && raycastBlock.IDbyCoord == stopByRock_tail.IDbyCoord) {
                    StopTail();
                    stopByRock_tail = null;
                }
            }

            if(stopByRock_head != null) {
                raycastBlock = stage.BaseHoldByWorldPosition(GetPosition_Head());
                if(raycastBlock != null && raycastBlock.IDbyCoord == stopByRock_head.IDbyCoord) {
                    StopHead();
                    stopByRock_head = null;
                }
            }
        }

        /// <summary>
        /// Runs only while enabled, which Play, PlayHeadAndTail and CheckFinished switch.
        /// </summary>
        private void FixedUpdate() {
            if (CheckFinished()) {
                enabled = false;
                return;
            }

            CheckingStopRocketByRock();
        }
    }
}
