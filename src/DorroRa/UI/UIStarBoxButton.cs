/*
 * Drives a star-box button from the inventory's star-point count and its maximum, and opens a
 * reward popup when the box is full. Inventory changes feed UpdateStarBoxPointCount, which sets
 * the label, the progress fill and the animator's IsMax flag through SetStarBox. A click either
 * asks the server to open the chest or shows the pressed animation and the tooltip. The button's
 * collider is switched off and on as the Appear and Disappear animation states are entered and
 * exited, so clicks are blocked while the box is hidden or animating.
 */
using DorroRa.Data;
using DorroRa.Service;

using System;
using System.Collections;
using System.Collections.Generic;

using UniRx;
using DorroRa.Service.Contents;

namespace DorroRa.UI
{
    public class UIStarBoxButton : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Animator parameter names come from ToString, so renaming a member breaks the match with
        /// the animator. IsMax is set as a bool; Pressed, Appear and Disappear are fired as
        /// triggers; the state callbacks also receive Add, Appear and Disappear.
        /// </summary>
        public enum AnimatorParam
        {
            IsMax = 0,
            Add,
            Appear,
            Disappear,
            Pressed
        }

        public UnityEngine.BoxCollider BoxCollider_Button;
        public UILabel Label_StarCount;
        public UISprite StarProgress;
        public UnityEngine.Animator StarBoxAnimator;

        protected bool isMaxPoint;
        protected int maxPoint;
        protected int curPoint;

        private IDisposable pointSubscribe;
        private IDisposable maxPointSubscribe;

        [UnityEngine.SerializeField] private UIToolTip tooltip = null;

        protected UIRewardPopupController rewardPopup;
        protected Action onRewardPopupClosed;
        protected Action onOpenRewardPopup;

        /// <summary>
        /// Sent to the server as OpenInLobby when the chest is opened; subclasses override it to
        /// report a different context.
        /// </summary>
        protected virtual bool IsLobby => true;

        private void Awake()
        {
            // Falls back to a collider on the same GameObject, so EnableButton works without an
            // assigned reference.
            if (BoxCollider_Button == null)
            {
                BoxCollider_Button = gameObject.GetComponent<UnityEngine.BoxCollider>();
            }

            //스타상자 별사용
            PopupManager.Instance.GetController<UIRewardPopupController>($"{nameof(UIStarBoxRewardPopupController)}", popup =>
            {
                // Gets the reward popup controller ahead of time and keeps it hidden until
                // OnOpenBox opens it.
                popup.gameObject.SetActive(false);
            });


            OnAwake();//자신의 처리를 한다.
        }

        protected virtual void OnAwake()
        {
            // AddTo(this) ends both subscriptions when this GameObject is destroyed. Either a
            // count change or a maximum change triggers a full reread of both values.
            GameService.Inventory.ObserveItemCount(ItemId.StarPoint).Subscribe(count =>
            {
                UpdateStarBoxPointCount();
            }).AddTo(this);

            GameService.Inventory.MaxStarPointObservable().Subscribe(_ =>
            {
                UpdateStarBoxPointCount();
            }).AddTo(this);
        }

        public void EnableButton(bool enable)
        {
            if (BoxCollider_Button != null)
            {
                BoxCollider_Button.enabled = enable;
            }
        }

        private void OnDestroy()
        {
            if (pointSubscribe != null)
            {
                pointSubscribe.Dispose();
            }

            if (maxPointSubscribe != null)
            {
                maxPointSubscribe.Dispose();
            }
        }

        public void UpdateStarBoxPointCount()
        {
            // Reads both values again instead of using the emitted value, so the label and fill
            // always show a matching pair.
            curPoint = GameService.Inventory[ItemId.StarPoint].Count;
            maxPoint = GameService.Inventory.MaxStarPoint;

            SetStarBox(curPoint, maxPoint);
            Logger.Log($"Update StarBoxPoint Count : {curPoint}/{maxPoint}");
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public virtual void SetStarBox(int _curPoint, int _maxPoint, bool animationEnable = true)
        {
            curPoint = _curPoint;
            maxPoint = _maxPoint;
            // The box counts as full at or above the maximum, so a zero or negative maximum makes
            // it full.
            isMaxPoint = curPoint >= maxPoint;

            SetLabelStarCount(curPoint, maxPoint);

            if (StarProgress != null)
            {
                StarProgress.alpha = 1.0f;
                StarProgress.fillAmount = GetStarProgressValue(curPoint, maxPoint);
            }

            EnableAnimator(animationEnable);
        }

        public void EnableAnimator(bool enabled)
        {
            if (StarBoxAnimator != null)
            {
                if (StarBoxAnimator.enabled != enabled)
                {
                    StarBoxAnimator.enabled = enabled;
                }
            }

            // IsMax is only written while the animator is being enabled; a disabled animator keeps
            // its last value.
            if (enabled)
            {
                StarBoxAnimator?.SetBool($"{AnimatorParam.IsMax.ToString()}", isMaxPoint);
            }
        }

        /// <summary>
        /// Returns a fill fraction from 0 to 1. For example, 3 of 10 gives 0.3, and 12 of 10 gives
        /// 1.2, clamped to 1. Zero or negative points give 0. Any positive points with a maximum of
        /// 0 or less give 1.
        /// </summary>
        private float GetStarProgressValue(int _curPoint, int _maxPoint)
        {
            float value = 0;

            if (_curPoint > 0)
            {
                if (_maxPoint <= 0)
                {
                    value = 1.0f;
                }
                else
                {
                    float ratio = 1.0f / _maxPoint;
                    
                    value = _curPoint * ratio;
                }
            }

            value = UnityEngine.Mathf.Min(value, 1.0f);

            return value;
        }

        protected void SetLabelStarCount(int _curPoint, int _maxPoint)
        {
            if (Label_StarCount != null)
            {
                // NGUI color tag; only the current count is colored, and [-] ends the color before
                // the slash.
                Label_StarCount.text = $"[fffc1d]{_curPoint}[-]/{_maxPoint}";
            }
        }

        /// <summary>
        /// Tweens the fill from its current value to the fill for curPoint plus addPoint, without
        /// changing curPoint. Without a sprite, onComplete runs at once, so callers always get
        /// their callback.
        /// </summary>
        protected void StarProgressAnimation(int addPoint, float duration, Action onComplete)
        {
            if (StarProgress != null)
            {
                StarProgress.alpha = 1;
                float from = StarProgress.fillAmount;
                float to = GetStarProgressValue(curPoint + addPoint, maxPoint);

                LeanTween.value(gameObject, from, to, duration).setEaseLinear().setOnUpdate(value =>
                {
                    StarProgress.fillAmount = value;
                }).setOnComplete(() =>
                {
                    onComplete?.Invoke();
                });
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        protected IEnumerator WaitDelay(float delay, Action onNext)
        {
            yield return new UnityEngine.WaitForSeconds(delay);

            onNext?.Invoke();
        }

        public void OnClick_StarBoxButton(Action onClosed)
        {
            Logger.Log($"OnClick_StarBoxButton {isMaxPoint}");
            // Clears any pending open callback before the new close callback is set. The close
            // callback shows the box again, reads the counts again, and then calls the caller's
            // onClosed.
            onOpenRewardPopup = null;
            onRewardPopupClosed = () =>
            {
                ShowStarBox(true);
                UpdateStarBoxPointCount();

                onClosed?.Invoke();
            };

            // Uses the flag from the last SetStarBox call, not a new inventory read.
            if (isMaxPoint)
            {
                ReqAcceptStarBoxReward();
            }
            else
            {
                if (StarBoxAnimator != null)
                {
                    StarBoxAnimator.SetTrigger($"{AnimatorParam.Pressed.ToString()}");
                }

                tooltip.OnToggle();
            }
        }

        public async void ReqAcceptStarBoxReward()
        {
            // On a failed response nothing happens, and onRewardPopupClosed stays set but is never
            // called.
            var response = await GameService.Instance.Request<OpenStarChest>("OpenStarChest", new OpenStarChest() { OpenInLobby = IsLobby });
            
            if (response.IsSuccess)
            {
                var content = response.GetContents<OpenStarChest>();
                OnAcceptStarResponse(content);
            }
        }

        /// <summary>
        /// Passes onRewardPopupClosed as the popup's close callback, so OnClick_StarBoxButton must
        /// run first for the refresh to happen after closing.
        /// </summary>
        protected virtual void OnOpenBox(List<Item> items)
        {
            PopupManager.Instance.OpenPopup<UIRewardPopupController>(
                $"{nameof(UIStarBoxRewardPopupController)}",
                popup =>
            {
                popup.Bind(items);
            },
                null,
                onRewardPopupClosed
            );
        }

        protected virtual void OnAcceptStarResponse(OpenStarChest content)
        {
            // Updates the display from the inventory first, so the box shows the new count before
            // the reward popup opens.
            SetStarBox(GameService.Inventory[ItemId.StarPoint].Count, GameService.Inventory.MaxStarPoint);
            OnOpenBox(content.ResultData.RewardItems);
        }

        public void ShowStarBox(bool show)
        {
            AnimatorParam param = AnimatorParam.Disappear;

            if (show)
            {
                param = AnimatorParam.Appear;
            }
            else
            {
                // Hiding blocks clicks at once; showing waits for the Appear state to exit before
                // the button is turned back on.
                EnableButton(false);
            }

            Logger.Log($"ShowStarBox:{param}");

            if (StarBoxAnimator != null)
            {
                StarBoxAnimator.SetTrigger($"{param.ToString()}");
            }
        }

        protected virtual void OnEventAddStarEnter()
        {

        }

        protected virtual void OnEventAddStarExit()
        {

        }

        /// <summary>
        /// Runs onOpenRewardPopup when the Disappear animation finishes; OnClick_StarBoxButton sets
        /// it to null, so nothing runs unless a subclass assigns it.
        /// </summary>
        protected virtual void OnEventDisAppearExit()
        {
            onOpenRewardPopup?.Invoke();
        }

        /// <summary>
        /// Called when an animator state is entered. Disappear turns off the collider again in case
        /// the trigger was fired from elsewhere.
        /// </summary>
        public void OnAnimationStateEnter(AnimatorParam param)
        {
            switch(param)
            {
                case AnimatorParam.Add:
                    OnEventAddStarEnter();
                    break;
                case AnimatorParam.Disappear:
                    EnableButton(false);
                    break;
            }
        }

        public void OnAnimationStateExit(AnimatorParam param)
        {
            switch (param)
            {
                case AnimatorParam.Add:
                    OnEventAddStarExit();
                    break;
                case AnimatorParam.Appear:
                    EnableButton(true);
                    break;
                case AnimatorParam.Disappear:
                    OnEventDisAppearExit();
                    break;
            }
        }
    }
}
