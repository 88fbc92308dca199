/*
 * Wraps a Unity Animation component so clips can be played by name, and keeps a table of clip
 * lengths built once from the component's clips in the constructor. StopAndPlay stops whatever is
 * running and resets the object's local transform, then plays the named clip. When a callback is
 * given, StopAndPlay also schedules it through DelegationWorker to run after the clip length plus
 * an optional delay. The pending coroutine is kept in WaitEnumerator so that a later Stop can
 * cancel it. A clip missing from the table is not played, and its callback runs at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.InGame {
    /// <summary>
    /// 애니매이션 클래스
    /// </summary>
    public class PlayAnimation {
        /// <summary>
        /// Set by the constructor and may be null, so each method that uses it checks it first.
        /// </summary>
        protected UnityEngine.Animation linkedAnimation;
        protected List<string> reservedAnimationList = new List<string>();
        /// <summary>
        /// Maps clip name to length in seconds. A name not in the table gives 0 from
        /// GetAnimationLength, and StopAndPlay does not play it.
        /// </summary>
        protected Dictionary<string, float> s_aniLengthTable = new Dictionary<string, float>();

        #region Constructor Destructor

        /// <summary>
        /// 애니매이션 초기화
        /// </summary>
        /// <param name="animation"></param>
        public PlayAnimation(UnityEngine.Animation animation) {
            linkedAnimation = animation;
            if (null == linkedAnimation) {
                Debug.LogError("[PlayAnimation]not found animation : ");
                return;
            }

            // The table is a new instance field, so it is empty here. Dictionary.Add throws if two
            // clips share a name.
            if (s_aniLengthTable.Count <= 0) {
                var clips = linkedAnimation.GetClips();
                foreach (var clip in clips) {
                    s_aniLengthTable.Add(clip.name, clip.length);
                }
            }
        }
        #endregion

        /// <summary>
        /// 실행하고있는가?
        /// </summary>
        /// <param name="clip"></param>
        /// <returns></returns>
        public bool IsPlaying(string clip) {
            if (linkedAnimation != null)
                return linkedAnimation.IsPlaying(clip);

            return false;
        }



        /// <summary>
        /// 해당 클립의 시간을 얻어오는 함수
        /// s_aniLengthTable 에 등록되지 않은 경우 0이 리턴됨 주의
        /// </summary>
        public float GetAnimationLength(string clip) {
            if (s_aniLengthTable.ContainsKey(clip))
                return s_aniLengthTable[clip];
            else
                return 0f;
        }

        /// <summary>
        /// Coroutine that will call the onFinished passed to the latest StopAndPlay. It is held
        /// here so Stop can cancel it before it fires.
        /// </summary>
        private IEnumerator WaitEnumerator = null;

        /// <summary>
        /// 애니메이션 정지
        /// </summary>
        public virtual void Stop() {
            
            // The component is disabled after stopping, and StopAndPlay enables it again before
            // playing.
            if (linkedAnimation != null && linkedAnimation.isPlaying) {
                linkedAnimation.Stop();
                linkedAnimation.enabled = false;

                // 애니메이션으로 위치값을 변경하는 경우 위치를 원상복구한다. 
                linkedAnimation.gameObject.transform.localPosition = Vector3.zero;
                linkedAnimation.gameObject.transform.localScale = Vector3.one;
                linkedAnimation.gameObject.transform.localRotation = Quaternion.identity;
            }

            // Cancelling the wait stops a callback scheduled by an earlier StopAndPlay from firing
            // after its clip was interrupted.
            if (WaitEnumerator != null)
                DelegationWorker.StopDelegationCoroutine(WaitEnumerator);

            WaitEnumerator = null;
        }

        /// <summary>
        /// 정지 후 재실행
        /// </summary>
        /// <param name="aniType"></param>
        protected void StopAndPlay(string aniType) {
            // Stop runs first, so the previous clip's pending callback is dropped and the
            // transform is reset before the new clip starts.
            Stop();

            if (linkedAnimation != null) {
                linkedAnimation.enabled = true;
                linkedAnimation.Play(aniType);
            }
        }

        /// <summary>
        /// 정지 후 재실행하고 onFinished 를 콜백으로 날려준다.
        /// </summary>
        /// <param name="aniType"></param>
        public float StopAndPlay(string aniType, Action onFinished, float delayTime = 0f, bool checkSameclip = false) {

            // With checkSameclip set, a clip that is already running is left alone, 0 is returned
            // and onFinished is not called.
            if (checkSameclip && linkedAnimation != null && linkedAnimation.IsPlaying(aniType))
                return 0f;

            if (s_aniLengthTable.ContainsKey(aniType)) {
                StopAndPlay(aniType);
                // The wait includes the delay. For example, a 1.5 s clip with delayTime 0.5 calls
                // onFinished after 2 s, but the method still returns 1.5.
                float time = s_aniLengthTable[aniType] + delayTime;

                if (null != onFinished) {
                    WaitEnumerator = WaitForTime(time, () => { onFinished(); });
                    DelegationWorker.DriveCoroutine(WaitEnumerator);
                }

                return s_aniLengthTable[aniType];
            }
            else {
                // Nothing plays for an unknown clip, and the callback runs synchronously so any
                // code chained on it still goes on.
                if (null != onFinished)
                    onFinished();
                return 0f;
            }
        }

        /// <summary>
        /// 일정 시간 경과후 실행해주기
        /// </summary>
        /// <param name="time"></param>
        /// <param name="onNext"></param>
        /// <returns></returns>
        IEnumerator WaitForTime(float time, Action onNext) {
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds(time);
            if (null != onNext)
                onNext();
        }
    }
}
