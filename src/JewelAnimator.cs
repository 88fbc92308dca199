/*
 * Drives a jewel's animations through two Animation components. The main one plays eAniType clips
 * by name, and a PlayAnimation wrapper around an optional idle Animation loops the special blocks'
 * idle clips. Clip lengths are cached once, from the first animator built, and StopAndPlay with a
 * callback uses them to schedule that callback through DelegationWorker. Every play begins with
 * Stop, which cancels the pending callback, stops both animations and resets the animated
 * transform. After a bounce or a question box opening, LoopScalingOnSpecialBlock picks the idle
 * loop from the jewel's equipment.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class JewelAnimator {

    public enum eAniType {
        Unknown = 0,

        Block_Idle,
        Block_Bounce,
        Block_Match,
        Block_MakeSpecialBlock,
        Block_QuestionBox,
        Block_QuestionBox_Open,
        Block_QuestionBox_Disturb,
        Block_SelectedAsLevelClearBonus,
        Block_Booster,
        Block_Bomb,
        Block_BoosterItem,
        InGameSkill_SelectBlock,
        Block_Rainbow_Target,
        Block_SkillBurstMove,
        Block_SwitchJewel_L,
        Block_SwitchJewel_R,
        Block_SwitchJewel_P,
    }

    /// <summary>
    /// Shared by all animators and keyed by clip type. It is filled only while empty, so the first
    /// animator's Animation decides which lengths exist.
    /// </summary>
    static Dictionary<eAniType, float> s_aniLengthTable = new Dictionary<eAniType, float>();

    private Jewel                     linkedJewel;
    private Animation                 linkedAnimation;
    private DorroRa.InGame.PlayAnimation playIdleAnimation;


    IEnumerator WaitEnumerator;

    private List<eAniType> reservedAnimationList = new List<eAniType>();



    public JewelAnimator(Jewel jewel, Animation animation, Animation idleAnimation) {

        linkedJewel = jewel;
        linkedAnimation = animation;


        // With a null jewel or Animation, construction stops here, with no idle player and no
        // cache filling.
        if (null == jewel) {
            Debug.LogError("[JewelAnimator]jewel is null");
            return;
        }

        if (null == linkedAnimation) {
            Debug.LogError("[JewelAnimator]not found animation : " + jewel.ToString());
            return;
        }



        if (idleAnimation != null && playIdleAnimation == null)
        {
            playIdleAnimation = new DorroRa.InGame.PlayAnimation(idleAnimation);
        }

        // 최초 애니메이션의 재생시간을 캐싱합니다.
        if (s_aniLengthTable.Count <= 0) {
            AnimationClip[] clips = linkedAnimation.GetClips();
            foreach (AnimationClip clip in clips) {
                // Every clip name must be an eAniType member, since Enum.Parse throws
                // ArgumentException otherwise.
                eAniType aniType = (eAniType)Enum.Parse(typeof(eAniType), clip.name);

                if (aniType == eAniType.Unknown)
                    continue;

                s_aniLengthTable.Add(aniType, clip.length);
            }
        }

    }



    /// <summary>
    /// Returns 0 for a type with no cached clip, unlike StopAndPlay, which indexes the table
    /// directly and throws KeyNotFoundException for such a type.
    /// </summary>
    public float GetAnimationClipLength(eAniType clip)
    {
        return (s_aniLengthTable.ContainsKey(clip))
                ? (s_aniLengthTable[clip])
                : 0.0f;
    }


    // Bounced of block on board
    public void Land()
    {
        StopAndPlay(eAniType.Block_Bounce, LoopScalingOnSpecialBlock);
    }



    public void LoopScalingOnSpecialBlock()
    {
        // A falling jewel, or one without a basehold, keeps whatever is playing; a basehold held
        // in place by a fixture gets everything stopped.
        if (linkedJewel.movement == Movement.Falling)
            return;

        if(linkedJewel.basehold == null)
        {
            return;
        }

        if (linkedJewel.basehold.isNotMovableByFixture)
        {
            Stop();
            return;
        }


        // Hyper FourAsc, FourDsc, FourVrt, BoomBall, TargetBall and I, the cupcakes and Baram loop
        // their idle clip. Other hyper categories and Chameleon leave the current animation
        // running. A bomb starts its warning only once bombTimer is at or below
        // TURN_BOMB_WARNING_START, and any other equipment is stopped.
        switch (linkedJewel.equipment)
        {
            case Equipment.Hyper:

                switch (linkedJewel.hyperCategory)
                {
                    case HyperCategory.FourAsc:
                    case HyperCategory.FourDsc:
                    case HyperCategory.FourVrt:

                        PlayIdleAnimation("Block_Rocket_Idle");

                        break;

                    case HyperCategory.BoomBall:
                        PlayIdleAnimation("Block_Tnt_Idle");
                        break;

                    case HyperCategory.TargetBall:
                        PlayIdleAnimation("Block_Dart_Idle");
                        break;

                    case HyperCategory.I:
                        PlayIdleAnimation("Block_Rainbow_Idle");
                        break;

                }

                break;
                
            case Equipment.CupCake1:
            case Equipment.CupCake2:
            case Equipment.CupCake3:

                PlayIdleAnimation("Block_Bell_Idle");

            break;

            case Equipment.Baram:
                PlayIdleAnimation("Block_Tornado_Idle");
                break;

            case Equipment.Bomb:

                if (linkedJewel.bombTimer <= Momo.ConstantValues.Bomb.TURN_BOMB_WARNING_START)
                    EnableWarningToBomb();

                break;
            case Equipment.Chameleon:

                break;

            default:
                Stop();
                break;
        }
    }


    private void PlayIdleAnimation(string clip, Action onFinished = null, bool checkSameclip = true, float delayTime = 0.0f)
    {
        // Needs the idle Animation passed to the constructor; attached sprites are switched on
        // before the loop starts.
        linkedJewel.AttachedSpritesOn();
        playIdleAnimation.StopAndPlay(clip, onFinished, delayTime, checkSameclip);
    }



    public void SelectedAsLevelClearBonus()
    {
        StopAndPlay(eAniType.Block_SelectedAsLevelClearBonus, 

					() => {
							if (linkedJewel != null)
                                linkedJewel.sprite.transform.localPosition = Vector3.zero;
							}
                   );
    }


    public void SelectedAsBoosterItem(Action onFinished)
    {
        if (linkedJewel.movement == Movement.Falling)
            return;

        StopAndPlay( eAniType.InGameSkill_SelectBlock
                   , onFinished
                   );
    }

    public void PlayBoosterItemEffectAnimation(Action onEffect)
    {
        StopAndPlay( eAniType.Block_BoosterItem,
                     onEffect
                    );
    }

    public void OpenQuestionBox(Action onNext, eAniType openQuestionBoxAniType) {
        // A falling jewel skips the animation and calls onNext at once, so the caller continues
        // either way.
        if (linkedJewel.movement == Movement.Falling) {
            if (onNext != null)
                onNext();

            return;
        }

        StopAndPlay(  openQuestionBoxAniType,

                        () => { 
                        // Resets the sprite position and scale left by the open clip, restarts the
                        // idle loop for the new block, then calls onNext.
                        linkedJewel.sprite.transform.localPosition = Vector3.zero;
                        linkedJewel.sprite.transform.localScale = Vector3.one;


                        LoopScalingOnSpecialBlock();


                        if (onNext != null)
                            onNext();

                    }
                   );
    }

    

    public void EnableWarningToBomb() {
        StopAndPlay(eAniType.Block_Bomb);
        // Sets the playback time to the seconds since the level loaded instead of the rewound 0,
        // so every bomb warning takes its position from the same clock.
        linkedAnimation[eAniType.Block_Bomb.ToString()].time = Time.timeSinceLevelLoad;
    }


    public void DisableWarningToBomb() {
        // Stops only while the bomb clip is playing, so another animation is not cut off.
        if (linkedAnimation.IsPlaying(eAniType.Block_Bomb.ToString()))
            Stop();
    }


    public void Stop() {
        // The pending wait is cancelled first, so the interrupted clip's onFinished and its
        // AttachedSpritesOFF never run.
        if (WaitEnumerator != null)
            DelegationWorker.StopDelegationCoroutine(WaitEnumerator);

        WaitEnumerator = null;

        // stop
        if (linkedAnimation != null && linkedAnimation.isPlaying )
            linkedAnimation.Stop();

        if (playIdleAnimation != null)
            playIdleAnimation.Stop();

        Init();
    }


    private void Init() {
        if (linkedAnimation != null) {
            // Disabling the component and restoring identity position, scale and rotation undoes
            // whatever pose the stopped clip left.
            linkedAnimation.enabled = false;
            linkedAnimation.gameObject.transform.localPosition = Vector3.zero;
            linkedAnimation.gameObject.transform.localScale = Vector3.one;
            linkedAnimation.gameObject.transform.localRotation = Quaternion.identity;
        }
        linkedJewel.AttachedSpritesOFF();
    }



    private void StopAndPlay(eAniType aniType) {
        Stop();

        linkedJewel.AttachedSpritesOn();

        linkedAnimation.enabled = true;
        linkedAnimation.Rewind(aniType.ToString());
        linkedAnimation.Play(aniType.ToString());
    }


    public float StopAndPlay(eAniType aniType, Action onFinished, float delayTime = 0.0f) {
        StopAndPlay(aniType);

        // The callback fires after clip length plus delayTime, but the return value is the clip
        // length alone: a 0.5 s clip with delay 0.2 calls back at 0.7 s and returns 0.5. The clip
        // itself starts at once, and onFinished runs before the attached sprites are switched off.
        WaitEnumerator = WaitForTime(s_aniLengthTable[aniType] + delayTime,
								() => { if (onFinished != null) onFinished();
                                linkedJewel.AttachedSpritesOFF();
									});
        DelegationWorker.DriveCoroutine(WaitEnumerator);

        return s_aniLengthTable[aniType];
    }










    private IEnumerator WaitForTime(float time, Action onNext) {
        yield return new WaitForSeconds(time);

        if (onNext != null)
            onNext();
    }




    public void PlayUFOColorChange(Action onFinished)
    {
        PlayIdleAnimation("Block_UFO_Change", onFinished);
    }

}
