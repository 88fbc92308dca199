/*
 * A lobby button that opens the daily bonus event popup when clicked and starts hidden. Once the
 * popup closes, the button is shown again only if at least one day has passed since the last daily
 * bonus reward. Update plays an idle animation each time a countdown runs out, picking at random
 * between an extra clip and the button's normal clip. InitAwake sets the animation component, so
 * Update does nothing until InitAwake has run.
 */
using System;
using UnityEngine;

namespace DorroRa.UI
{
#pragma warning disable 1591
    public class UIDailybonusEventButton : MonoBehaviour
    {
        [SerializeField] string _extraIdleAnimName;
        /// <summary>
        /// Compared against a random value in 0 to 1, so 0.25 picks the extra clip about a quarter
        /// of the time.
        /// </summary>
        [SerializeField] float _extraIdleAnimChance;

        private Animation _anim;
        private MPUIButton MPButton = null;
        /// <summary>
        /// Seconds left before the next idle clip is chosen; float.MaxValue effectively stops the
        /// choosing.
        /// </summary>
        private float _nextAnimDetermination;


        public void InitAwake()
        {
            if (MPButton == null)
            {
                MPButton = gameObject.GetComponent<MPUIButton>();
            }

            if (MPButton != null)
            {
                MPButton.Initialized(new EventDelegate.Callback(OnClick_EventButton));
            }

            SetActive(false);

            _anim = GetComponent<Animation>();
            var animClip = _anim.GetClip(MPButton.NormalAnimation);
            if (animClip != null)
            {
                // The first choice waits one full normal clip; with a 2 s clip, that is 2 s.
                _nextAnimDetermination = animClip.length;
            }
            else
            {
                _nextAnimDetermination = float.MaxValue;
            }
        }

        void Update()
        {
            if (_anim == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_extraIdleAnimName))
            {
                return;
            }

            // Each choice restarts the countdown from the clip now set on the component.
            if (_nextAnimDetermination < 0f)
            {
                if (UnityEngine.Random.Range(0f, 1f) < _extraIdleAnimChance)
                {
                    _anim.PlayAnimationClip(_extraIdleAnimName);
                }
                else if (MPButton != null)
                {
                    _anim.PlayAnimationClip(MPButton.NormalAnimation);
                }

                var playingAnimClip = _anim.clip;
                if (playingAnimClip != null)
                {
                    _nextAnimDetermination = playingAnimClip.length;
                }
                else
                {
                    // With no clip to time, the next choice comes after one second.
                    _nextAnimDetermination = 1f;
                }
            }
            else
            {
                _nextAnimDetermination -= Time.deltaTime;
            }
        }

        public void SetActive(bool isAvailable)
        {
            gameObject.SetActive(isAvailable);
        }

        public void OnClick_EventButton()
        {
            Logger.Log("OnClick_EventButton");

            // While a LobbyMapInfoTool instance exists, clicks are ignored.
            if (LobbyMapInfoTool.Instance != null)
            {
                return;
            }

            OpenDailyBonusEventPopup();
        }

        public void OpenDailyBonusEventPopup(Action onComplete = null)
        {
            PopupManager.Instance.OpenPopup<DailybonusEventPopupController>(
                    "DailybonusEventPopupController"
                    , (popup) =>
                    {

                    }, null, () =>
            {
                var passDayCount = GameDataHelper.GetElapsedDaysFromLastDailybonusRewardReceived();
                // Zero elapsed days hides the button.
                SetActive(passDayCount > 0);

                onComplete?.Invoke();
            }, "Prefabs/UI/Popup/");
        }
    }
}
