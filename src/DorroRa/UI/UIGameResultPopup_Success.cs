/*
 * Runs the success popup shown after a stage is cleared. Bind fills the level and score labels,
 * the star box and the buttons, and queues the medal stars earned in this run beyond the grade
 * already held. When the open animation ends, OnOpenAnimationFinished runs a fixed chain of steps,
 * each passing control to the next through a callback: star animations, the star box event, the
 * coin reward for Normal and Story popups, and the bonus reward popup. After that chain, EndState
 * wires the buttons and the tutorial and transport checks run. Fields set in Bind, such as
 * resultStarQueue, isInBoxEvent and popupType, are read later in that chain, so Bind must run
 * before the open animation finishes. UIGameResultStar plays one medal animation and reports back
 * after a short delay.
 */
using System;
using UnityEngine;
using Momo;
using System.Collections;
using static Momo.Achievement;
using System.Collections.Generic;
using Momo.UidData;
using DorroRa.Service;
using DorroRa.Scene;

namespace DorroRa.UI
{
    public class UIGameResultPopup_Success : GameResultPopupController
    {
        [SerializeField]
        private SuccessPopupObjects successPopupObjects;
        private GameObject stageRewardItemObject;
        /// <summary>
        /// Gates the coin-flight step in StageRewardAnimation; while false, that step is skipped
        /// and the chain moves straight on.
        /// </summary>
        private bool hasCoinRewardReceived;
        /// <summary>
        /// Holds the callback returned by StartMoveCoin. It is called once and then nulled, either
        /// when the coins land or in OnDestroy, so it never runs twice.
        /// </summary>
        private System.Action onStageRewardFinished = null;
        private int shootCount = 3;
        /// <summary>
        /// Set in OnStarBoxEvent and read later by CheckTutorialStarBox, so the star box tutorial
        /// is only considered when the box was active.
        /// </summary>
        private bool isEnableStarBox;
        /// <summary>
        /// Replaced in Bind by StarBox.IsEventEnable(). It decides whether stars show getStar and
        /// whether OnStarBoxEvent hands control to the star box.
        /// </summary>
        private bool isInBoxEvent = true;
        /// <summary>
        /// True when the star box tutorial is pending; the transport reward popup then waits for
        /// the star box to be clicked instead of opening in CheckTutorialStarBox.
        /// </summary>
        private bool haveStarBoxTutorial;
        /// <summary>
        /// Filled in Bind with the stars to animate and drained one per call by
        /// PlayResultStarEvent.
        /// </summary>
        private Queue<UIGameResultStar> resultStarQueue = new Queue<UIGameResultStar>();
        private System.Action<System.Action> _rewardReceiveAction;
        private StageClearGrade alreadyRewardMedalType;
        private StageClearGrade rewardMedalType;
        private List<DorroRa.Data.Item> stageRewardItems;
        /// <summary>
        /// Chosen in Bind as either OnClosePopup ("OK") or OnNextBtn ("NEXT"), and bound to both
        /// next buttons in EndState.
        /// </summary>
        private EventDelegate.Callback onCallBackNextButton;
        private string nextButtonName;

        private bool isBonusRewardItem
        {
            get
            {
                // With a null list the null-conditional gives null, and null > 0 is false, so a
                // null list and an empty list both count as no bonus items.
                return stageRewardItems?.Count > 0;
            }
        }

        #region unity methods
        /// <summary>
        /// If the popup is destroyed while coins are still flying, the stored coin callback is run
        /// here so it is not lost, and then every button press handler is removed.
        /// </summary>
        private void OnDestroy()
        {
            if (null != onStageRewardFinished)
            {
                onStageRewardFinished();
                onStageRewardFinished = null;
            }

            successPopupObjects.Clear();
        }
        #endregion

        #region Override
        public override void OnOpen()
        {
            AudioController.Play("SFX_UI_Clear");
        }

        protected override void OnOpenAnimationFinished(string stateName)
        {
            base.OnOpenAnimationFinished(stateName);

            if (successPopupObjects.normalPopupObjects.StarBox != null)
            {
                successPopupObjects.normalPopupObjects.StarBox.EnableAnimator(true);
            }       

            // The nesting fixes the order: stars, star box, reward, star-point refresh, bonus
            // popup, then EndState. Each step runs only after the previous one calls its
            // continuation.
            PlayResultStarEvent(() =>
            {
                if (popupType != ePopupType.ePopupType_Bonus
                    && HSPController.Platform.IsLoggedIn(LoginType.Facebook)
                    && isBonusRewardItem)
                {
                    successPopupObjects.FacebookButton.gameObject.SetActive(false);
                }

                OnStarBoxEvent(() =>
                {
                    OnRewardReceiveEvent(popupType, () =>
                    {
                        OnPlusStarEvent(() =>
                        {
                            if (successPopupObjects.normalPopupObjects.StarBox != null)
                                successPopupObjects.normalPopupObjects.StarBox.UpdataStarBoxPoint();

                            OpenBonusRewardPopup(() =>
                            {
                                // The buttons are wired only here, after every animation step has
                                // finished, so the player cannot act mid-sequence.
                                EndState();
                                CheckTutorialStarBox();
                            });
                        });
                    });
                });
            });
        }
        #endregion

        #region private methods
        /// <summary>
        /// Each call dequeues one star and passes itself as that star's continuation, so stars play
        /// strictly one after another. Example: with two stars queued, the first gets
        /// checkAnimLength false because one star is still queued, the second gets true, and the
        /// third call finds the queue empty and runs onNext.
        /// </summary>
        private void PlayResultStarEvent(System.Action onNext)
        {
            if (resultStarQueue.IsNullOrEmpty())
            {
                if (onNext != null)
                    onNext();

                return;
            }

            UIGameResultStar star = resultStarQueue.Dequeue();
            if (star != null)
            {
                AudioController.Play(AudioNames.Popup.GameResult_ChangeMedal);
                star.PlayAddMedalEvent(() =>
                {
                    PlayResultStarEvent(onNext);
                }, resultStarQueue.IsNullOrEmpty());
            }
        }

        /// <summary>
        /// The tutorial is checked only when the star box was active, the star points have reached
        /// the maximum, and the current stage is below the tutorial level limit. Without a pending
        /// tutorial, the transport reward popup opens now, followed by CheckTutorial. With one,
        /// OnClick_StarBoxButton opens it later.
        /// </summary>
        private void CheckTutorialStarBox()
        {
            haveStarBoxTutorial = false;

            if (isEnableStarBox)
            {
                int starPointCount = GameService.Inventory[DorroRa.ItemId.StarPoint].Count;
                int maxStarPoint = GameService.Inventory.MaxStarPoint;

                if (null != SceneController.Common
                    && starPointCount >= maxStarPoint
                    && Singleton<UserManager>.Instance.userData.CurrentStageNo < ConstantValues.CommonDefine.Limited_ShowOpenStarTutorialLevel)
                {
                    haveStarBoxTutorial = SceneController.Common.TutorialController.IsTutorial(TutorialID.OpenStarChest, TutorialType.ClearStage_InGame);
                }
            }

            if (!haveStarBoxTutorial)
            {
                SceneController.Common.ShowTransportRewardPopupIfNeeded(CheckTutorial);
            }
        }

        /// <summary>
        /// Turns the popup from animating to interactive. Setting needsToGoLobby makes a later
        /// OnClosePopup load the lobby, and AutoStart is turned off so nothing starts on its own.
        /// </summary>
        private void EndState()
        {
            if (null != successPopupObjects.normalPopupObjects.StarBox)
            {
                successPopupObjects.normalPopupObjects.StarBox.EnableButton(true);
            }

            IsLookingResultAnimation = false;
            needsToGoLobby = true;
            if (null != SceneController.Common)
            {
                SceneController.Common.AutoStart = false;
            }
            successPopupObjects.FacebookButton.Initialized(OnFacebookButton);
            successPopupObjects.InitializedButton(onCallBackNextButton, OnRetryBtn, OnClosePopup, OnClick_StarBoxButton);
        }

        private void OnRewardReceiveEvent(ePopupType popupType, System.Action onNext = null)
        {
            // 보상을 받는 시점에 받아야 하는 팝업인 스토리, 노말에서만 보상처리 해준다.
            _rewardReceiveAction = null;

            // Bonus popups, and any other type, get no reward step; the chain then continues at
            // once.
            switch (popupType)
            {
                case ePopupType.ePopupType_Normal:
                case ePopupType.ePopupType_Story:
                    _rewardReceiveAction = StageRewardAnimation;
                    break;
            }

            if (null != _rewardReceiveAction)
                _rewardReceiveAction(onNext);
            else if (null != onNext)
                onNext();
        }

        /// <summary>
        /// Returns early for bonus stages and for stages cleared before, so the clear-stage
        /// tutorial is checked only on a first clear. The result of IsTutorial is not used here.
        /// </summary>
        private void CheckTutorial()
        {
            if ((MapManager.GetGameModeByLevel(stageLevel) == GameMode.Bonus)
                || (alreadyRewardMedalType != StageClearGrade.NotCleared))
            {
                return;
            }
            
            var commonSceneHandler = SceneController.Common;

            commonSceneHandler.TutorialController.IsTutorial(commonSceneHandler.SelectedStageNo, TutorialType.ClearStage_InGame);
        }

        /// <summary>
        /// With bonus items, onNext is handed to OpenPopup instead of being called here, and the
        /// opened popup is bound to stageRewardItems. Without them, the chain continues at once.
        /// </summary>
        private void OpenBonusRewardPopup(System.Action onNext = null)
        {
            if (isBonusRewardItem)
            {
                PopupManager.Instance.OpenPopup<UIRewardPopupController>("BonusStageRewardPopupController", (notiPopup) =>
                {
                    if (null != notiPopup)
                    {
                        notiPopup.Bind(stageRewardItems);
                    }
                },
                null, onNext);
            }
            else
            {
                onNext();
            }
        }

        /// <summary>
        /// A pass-through step in the chain: it calls onNext straight away.
        /// </summary>
        private void OnPlusStarEvent(System.Action onNext = null)
        {
            if (null != onNext)
                onNext();
        }

        /// <summary>
        /// When the box event is on, the star box owns the continuation and the chain resumes only
        /// when it calls onNext.
        /// </summary>
        private void OnStarBoxEvent(System.Action onNext = null)
        {
            // 별상자 관련 이벤트 시작.
            isEnableStarBox = successPopupObjects.normalPopupObjects.StarBox.isActiveAndEnabled;
            if (isInBoxEvent)
            {
                successPopupObjects.normalPopupObjects.StarBox.OnStarBoxEventStart(onNext);
            }
            else
            {
                if (null != onNext)
                    onNext();
            }
        }

        /// <summary>
        /// Starts the coins flying from stageRewardItemObject, shootCount times. The completion
        /// lambda first runs the callback returned by StartMoveCoin, then continues the chain.
        /// </summary>
        private void StageRewardAnimation(System.Action onNext = null)
        {
            //지급 시점을 팝업이 생성될때로 되어있기때문에 연출이 될 때는 false이다
            if (hasCoinRewardReceived && null != SceneController.Common)
            {
                onStageRewardFinished = SceneController.Common.StartMoveCoin(Depth, stageRewardItemObject.gameObject, shootCount, () =>
                {
                    if (null != onStageRewardFinished)
                    {
                        onStageRewardFinished();
                        onStageRewardFinished = null;
                    }

                    if (null != onNext)
                        onNext();
                });
            }
            else
            {
                if (null != onNext)
                    onNext();
            }
        }

        /// <summary>
        /// A bonus level shows the localized word alone, with no number. A normal level appends the
        /// number; for example, level 12 with no localization found gives "LEVEL 12". A null label
        /// is skipped, but the text is still built.
        /// </summary>
        private void SetLevel(UILabel label, int level, bool bonusLevel = false)
        {
            string keyString = null;

            if (bonusLevel)
            {
                keyString = Momo.Localization.Get("word_bonuslevel");
                if (keyString.IsNullOrEmpty())
                {
                    keyString = "word_bonuslevel";
                }
            }
            else
            {
                keyString = Momo.Localization.Get("word_level");
                if (keyString.IsNullOrEmpty())
                {
                    keyString = "LEVEL";
                }

                keyString = string.Format("{0} {1}", keyString, level);
            }

            if (label != null)
            {
                label.text = keyString;
            }
        }
        #endregion

        #region public 
        /// <summary>
        /// Prepares the whole popup before its open animation. The score label is taken from
        /// Scoreboard.instance, not from the score parameter.
        /// </summary>
        public void Bind(int stageNo, int score, int goldGradeScore, StageClearGrade prevClearGrade, StageClearGrade currClearGrade, List<DorroRa.Data.Item> rewardItems, int rewardedStarPoint, System.Action onRetry)
        {
            stageLevel = stageNo;
            OnRetryButton = onRetry;
            IsLookingResultAnimation = true;

            stageRewardItems = rewardItems;
            successPopupObjects.RootObject.SetActive(true);
            resultStarQueue.Clear();

            if (successPopupObjects != null)
            {
                successPopupObjects.Init();
            }

            successPopupObjects.Hide();

            // Stage numbers at or above BONUS_MIN_LEVEL are shown with the bonus-level wording.
            SetLevel(successPopupObjects.LevelLabel, stageLevel, stageLevel >= MapManager.BONUS_MIN_LEVEL);
            successPopupObjects.Score.text = Scoreboard.instance.Score.CommaString();

            int StarBoxdepth = 1;
            if (Panel != null && Panel.useSortingOrder)
            {
                StarBoxdepth = Panel.sortingOrder + 1;
            }

            alreadyRewardMedalType = prevClearGrade;
            // Takes the higher of the two grades by their int values. For example, a previous
            // Silver and a current Bronze give Silver. It is used only to decide whether the retry
            // button shows.
            rewardMedalType = (StageClearGrade)Mathf.Max((int)prevClearGrade, (int)currClearGrade);
            popupType = ePopupType.ePopupType_Normal;

            successPopupObjects.Hide();

            if (successPopupObjects.normalPopupObjects.StarBox != null)
            {
                successPopupObjects.normalPopupObjects.StarBox.SetActive(true);
                successPopupObjects.normalPopupObjects.StarBox.SetData((int)prevClearGrade, (int)currClearGrade, rewardedStarPoint);

                SceneController.Common.TutorialResister(OutGameTutorial.StarBox, successPopupObjects.normalPopupObjects.StarBoxButton.GetComponent<TutorialArrow>());
            }

            // Having reward items switches the popup to Story, which still gets the coin reward
            // step in OnRewardReceiveEvent.
            if (isBonusRewardItem)
            {
                popupType = ePopupType.ePopupType_Story;
                successPopupObjects.FacebookButton.gameObject.SetActive(false);
            }
            else if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
            {
                successPopupObjects.FacebookButton.gameObject.SetActive(false);
            }

            onCallBackNextButton = null;
            nextButtonName = string.Empty;

            // The next button becomes an OK that closes the popup for bonus stages, for the last
            // stage, or when this stage and the following one were both already cleared. Otherwise
            // it becomes NEXT, which auto-starts the following stage.
            if (MapManager.GetGameModeByLevel(stageLevel) == GameMode.Bonus
                || GameDataHelper.IsLastStage(stageLevel)
                || (alreadyRewardMedalType != StageClearGrade.NotCleared && StageDataHelper.GetStageClearGrade(stageLevel + 1) != StageClearGrade.NotCleared))
            {
                onCallBackNextButton = OnClosePopup;
                nextButtonName = "OK";
            }
            else
            {
                onCallBackNextButton = OnNextBtn;
                nextButtonName = "NEXT";
            }

            if (!HSPController.Platform.IsLoggedIn(LoginType.Facebook))
            {
                successPopupObjects.FacebookButton.gameObject.SetActive(false);
            }

            isInBoxEvent = successPopupObjects.normalPopupObjects.StarBox.IsEventEnable();

            // 보상 추가에서 받아야하는 별이 있는지 체크한다.
            int rewardStarCount = (int)alreadyRewardMedalType;

            for (int i = 0; i < successPopupObjects.stars.Length; ++i)
            {
                successPopupObjects.stars[i].Init(isInBoxEvent);

                if (i < rewardStarCount)
                {
                    successPopupObjects.stars[i].SetStar();
                }
                else if (i < (int)Scoreboard.instance.Grade)
                {
                    resultStarQueue.Enqueue(successPopupObjects.stars[i]);
                }
            }

            Logger.LogWarning("SetNormalLevel" + rewardMedalType);

            // Retry shows unless the best grade is Gold. The same label goes to whichever next
            // button is visible.
            successPopupObjects.SetButtons(rewardMedalType != StageClearGrade.Gold, nextButtonName);
        }


        /// <summary>
        /// Chooses the result music by this run's grade. Any other grade leaves the current music
        /// playing.
        /// </summary>
        private void PlayBgm()
        {
            if (Scoreboard.instance == null)
            {
                Logger.LogError("Scoreboard is null.");
                return;
            }

            switch (Scoreboard.instance.Grade)
            {
                case StageClearGrade.Bronze:
                case StageClearGrade.Silver:
                    {
                        AudioController.StopMusic();
                        AudioController.PlayMusic(AudioNames.BGM.GameResult_BronzeSilver);
                    }
                    break;

                case StageClearGrade.Gold:
                    {
                        AudioController.StopMusic();
                        AudioController.PlayMusic(AudioNames.BGM.GameResult_Gold);
                    }
                    break;
            }
        }
        #endregion

        #region sprite button methods
        public void OnX()
        {
            OnClosePopup();
        }

        /// <summary>
        /// Targets the stage after the selected one. Example: chapter 2, stage 40, and
        /// FirstStageNo(3) returns 41; the auto start is then set to chapter 3, stage 41. The local
        /// names read the other way round; the values are what count.
        /// </summary>
        public void OnNextBtn()
        {
            CommonSceneHandler commonSceneHandler = SceneController.Common;
            if (commonSceneHandler != null)
            {
                int nextChapter = commonSceneHandler.SelectChapter;
                int nextStageNo = commonSceneHandler.SelectedStageNo;

                int prevChapter = nextChapter;
                int prevStageNo = nextStageNo + 1;

                if (prevStageNo == GameDataHelper.FirstStageNo(prevChapter + 1))
                {
                    prevChapter += 1;
                }

                commonSceneHandler.SetAutoStart(prevChapter, prevStageNo, true);
            }

            OnClosePopup();
        }

        /// <summary>
        /// The upload runs only when ShowNotAvailableFacebookPopup returns false. Success or
        /// failure is reported in a system popup whose button and X callbacks do nothing.
        /// </summary>
        public async void OnFacebookButton()
        {
            bool useFacebookScreenShot = await ImagePopupController.ShowNotAvailableFacebookPopup();

            if (useFacebookScreenShot == false)
            {
                Singleton<UserManager>.Instance.userData.UploadScreenShotToFacebook("MyScore", Localization.Get("share_my_score"), isSuccess =>
                {
                    string popupMessage = string.Empty;

                    if (isSuccess)
                    {
                        popupMessage = Localization.Get("facebook_share_score_success");
                    }
                    else
                    {
                        popupMessage = Localization.Get("facebook_failed_sharing");
                    }

                    PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", systemPopup =>
                    {
                        systemPopup.SetSystemPopupController(popupMessage, () =>
                        {

                        },
                        false);

                        systemPopup.SetActionOnX(() =>
                        {

                        });
                    });
                });
            }
        }

        /// <summary>
        /// When the tutorial was deferred in CheckTutorialStarBox, the transport reward popup opens
        /// once the star box closes. The flag is then cleared so this happens only once.
        /// </summary>
        private void OnClick_StarBoxButton()
        {
            if (successPopupObjects.normalPopupObjects != null)
            {
                successPopupObjects.normalPopupObjects.OnClickBox(() =>
                {
                    if (haveStarBoxTutorial)
                    {
                        SceneController.Common.ShowTransportRewardPopupIfNeeded(CheckTutorial);
                        haveStarBoxTutorial = false;
                    }
                });
            }
        }
        #endregion

        #region property, interface
        /// <summary>
        /// Inspector-assigned references for the popup. GoLobbyButton, StarBoxButton, StarBox and
        /// ButtonSection are null-checked before use; the others are used directly and must be
        /// assigned.
        /// </summary>
        [Serializable]
        private class SuccessPopupObjects
        {
            [Serializable]
            public class NormalPopupObjects
            {
                public MPUIButton GoLobbyButton;
                public MPUIButton RetryButton;
                public MPUIButton StarBoxButton;
                public UIStarBoxButtonInResultPopup StarBox;

                public void OnClickBox(System.Action onClosed)
                {
                    if (StarBox != null)
                    {
                        StarBox.OnClick_StarBoxButton(onClosed);
                    }
                }
            }

            public NormalPopupObjects normalPopupObjects;

            public GameObject RootObject;
            public UILabel LevelLabel;
            public UIGameResultStar[] stars;

            public Transform ScoreSection;
            public UIWidget ScoreBg;
            public UILabel Score;

            public MPUIButton NextButtonWithRetryButton;
            public MPUIButton NextButton;
            public MPUIButton FacebookButton;

            public GameObject ButtonSection;


            #region public

            /// <summary>
            /// Hides the buttons and the button section until InitializedButton shows the section
            /// again in EndState.
            /// </summary>
            public void Hide()
            {
                if (normalPopupObjects.RetryButton != null)
                {
                    normalPopupObjects.RetryButton.gameObject.SetActive(false);
                }

                NextButtonWithRetryButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(false);

                if (null != ButtonSection)
                {
                    ButtonSection.gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// Removes the press handlers so no button can call back into a destroyed popup.
            /// </summary>
            public void Clear()
            {
                if (null != normalPopupObjects.GoLobbyButton)
                {
                    normalPopupObjects.GoLobbyButton.onPress.Clear();
                }

                if (null != normalPopupObjects.StarBoxButton)
                {
                    normalPopupObjects.StarBoxButton.onPress.Clear();
                }

                normalPopupObjects.RetryButton.onPress.Clear();
                NextButtonWithRetryButton.onPress.Clear();
                NextButton.onPress.Clear();
                FacebookButton.onPress.Clear();
            }

            public void InitializedButton(EventDelegate.Callback onNext, EventDelegate.Callback onRetry, EventDelegate.Callback onGoLobby, EventDelegate.Callback onClickStarbox)
            {
                if (normalPopupObjects.GoLobbyButton != null)
                {
                    normalPopupObjects.GoLobbyButton.Initialized(onGoLobby);
                }

                NextButtonWithRetryButton.Initialized(onNext);
                NextButton.Initialized(onNext);
                normalPopupObjects.RetryButton.Initialized(onRetry);

                if (null != normalPopupObjects.StarBoxButton)
                {
                    normalPopupObjects.StarBoxButton.Initialized(onClickStarbox);
                }

                if (null != ButtonSection)
                {
                    ButtonSection.gameObject.SetActive(true);
                }
            }

            /// <summary>
            /// Exactly one of the two next buttons is visible. With retry, the paired next button
            /// and the retry button show. Without it, the standalone next button shows with an
            /// emphasis animation.
            /// </summary>
            public void SetButtons(bool retryButtonActive, string nextButtonName)
            {
                NextButtonWithRetryButton.gameObject.SetActive(retryButtonActive);
                NextButton.gameObject.SetActive(!retryButtonActive);
                normalPopupObjects.RetryButton.gameObject.SetActive(retryButtonActive);

                NextButtonWithRetryButton.SetText(nextButtonName);
                NextButton.SetText(nextButtonName);

                NextButtonWithRetryButton.NormalAnimation = string.Empty;
                NextButton.NormalAnimation = "btn_emphsize2";
            }

            public void Init()
            {
                if (null != normalPopupObjects.StarBox)
                    normalPopupObjects.StarBox.Init();
            }

            #endregion    
        }
        #endregion
    }

    /// <summary>
    /// One medal slot in the result popup. Init hides it, then it becomes visible either at once as
    /// an already-owned star or through the medal animation.
    /// </summary>
    public class UIGameResultStar : MonoBehaviour
    {
        public Animation bodyAnimation;
        private DorroRa.InGame.PlayAnimation playAnimation;

        public GameObject star;
        public GameObject getStar;
        public string clipName = "medal";
        public float delayToNext = 0.2f;


        /// <summary>
        /// StopAllCoroutines cancels any pending DelayToNext from an earlier run. The PlayAnimation
        /// wrapper is created only when an Animation component is found.
        /// </summary>
        public void Init(bool inBoxEvent)
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
            star.SetActive(true);
            getStar.SetActive(inBoxEvent);

            if (null == bodyAnimation)
                bodyAnimation = gameObject.GetComponent<Animation>();

            if (null != bodyAnimation)
                playAnimation = new DorroRa.InGame.PlayAnimation(bodyAnimation);
        }

        public void SetStar()
        {
            gameObject.SetActive(true);
            star.SetActive(true);
            getStar.SetActive(false);
        }

        /// <summary>
        /// With checkAnimLength true, the delay starts inside the StopAndPlay callback, after the
        /// clip. With it false, the delay starts at once and the next star overlaps this clip.
        /// Without an animation wrapper, only the delay runs.
        /// </summary>
        public void PlayAddMedalEvent(System.Action onNext, bool checkAnimLength = false)
        {
            gameObject.SetActive(true);

            if (null != playAnimation)
            {
                playAnimation.StopAndPlay(clipName, () =>
                {
                    if (checkAnimLength)
                    {
                        StartCoroutine(DelayToNext(onNext));
                    }
                });

                if (!checkAnimLength)
                {
                    StartCoroutine(DelayToNext(onNext));
                }
            }
            else
            {
                StartCoroutine(DelayToNext(onNext));
            }
        }

        /// <summary>
        /// Waits delayToNext seconds (0.2 by default) before continuing the chain.
        /// </summary>
        private IEnumerator DelayToNext(System.Action onNext)
        {
            yield return new WaitForSeconds(delayToNext);

            if (null != onNext)
            {
                onNext();
            }
        }
    }
}
