/*
 * Runs the game's service layer as a singleton. Awake creates the GameServiceHandler and
 * subscribes to named request successes to resync inventory and mailbox and to move
 * LastStagePlayResult through InProgress, Success, Quit or Fail. Request sends a call through the
 * handler and then commits logs; ObserveRequest and the success and fail observables filter the
 * handler's stream by service name. Stage sessions live in a ReactiveProperty so observers see
 * each start and end. A half-second timer recomputes heart countdowns, and each change of the
 * charge countdown feeds UpdateHeartCharge, which requests free hearts when it reaches zero.
 * Nothing that uses the handler works before Awake.
 */
using Opencoding.Console;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using static Momo.ConstantValues;
using static Momo.Achievement;
using System.Threading.Tasks;
using DorroRa.Service.Contents;

namespace DorroRa.Service
{
    public partial class GameService : Singleton<GameService>, IMPService
    {
        /// <summary>
        /// 스테이지 플레이 결과
        /// </summary>
        public class StagePlayResult {
            public StagePlayResult() { }
            /// <summary>
            /// Copies the stage identity, both grades and Status; ResultConfirmed is not copied, so
            /// the copy starts unconfirmed.
            /// </summary>
            public StagePlayResult(StagePlayResult rhs)
            {
                this.ZoneNo = rhs.ZoneNo;
                this.StageNo = rhs.StageNo;
                this.PrevClearGrade = rhs.PrevClearGrade;
                this.CurrClearGrade = rhs.CurrClearGrade;
                this.Status = rhs.Status;
            }

            public int ZoneNo;
            public int StageNo;
            public StageClearGrade PrevClearGrade;
            public StageClearGrade CurrClearGrade;
            public StagePlayStatus Status;
            public bool ResultConfirmed { get; set; }

            public bool IsSameStage(int zoneNo, int stageNo)
            {
                return (ZoneNo == zoneNo) && (StageNo == stageNo);
            }


            /// <summary>
            /// 플레이 하고 있던 stage 의 game mode 는?
            /// </summary>
            public GameMode StageMode { 
                get {
                    // Stage numbers of 10001 and above report Dash and all lower ones Arcade, so
                    // stage 10001 is Dash and stage 250 is Arcade.
                    return (StageNo >= 10001) ?
                        GameMode.Dash : GameMode.Arcade;
                        } 
            }

            /// <summary>
            /// clear grade 가 갱신되었는지
            /// </summary>
            public bool IsClearGradeUpdated { 
                get {
                    // Compares the enums' underlying integers, so it is true only when the current
                    // grade's value is strictly greater than the previous one; an equal or lower
                    // grade on replay leaves it false.
                    return (int)PrevClearGrade < (int)CurrClearGrade;
                } 
            }

            public bool IsNewlyCleared(int stageNo)
            {
                // All four must hold: the same stage number (the zone is not checked), a Success
                // status, no earlier clear, and a raised grade.
                return (StageNo == stageNo) && (Status == StagePlayStatus.Success) && 
                    (PrevClearGrade == StageClearGrade.NotCleared) && (IsClearGradeUpdated);
            }
        }
        /// <summary>
        /// 스테이지 플레이 세션
        /// </summary>
        public class StagePlaySession
        {
            /// <summary>
            /// Numbers sessions in creation order from a static counter shared by all sessions in
            /// the running process.
            /// </summary>
            public int GameSeq { get; private set; }

            private StagePlaySession(int zoneNo, int stageNo)
            {
                this.ZoneNo = zoneNo;
                // Post-increment hands out the current counter, so the first session gets 1 and
                // the next 2.
                this.GameSeq = NextGameSeq++;
                this.StageNo = stageNo;
                this.ContinueCount = 0;

                var playerContext = Repository.Data.player.active_context();
                // Read once when the session is built; later changes to free_continue in the
                // player context do not update this flag.
                this.FreeContinueAvailable = (playerContext.free_continue > 0);               
            }


            public int StageNo { get; private set; }
            public int ZoneNo { get; private set; }
            public bool FreeContinueAvailable { get; private set; }
            public int ContinueCount { get; set; }
            public DateTime StartDate { get; private set; }

            public List<ItemId> UsedStageItemIds { get { return usedStageItemIds; } }
            List<ItemId> usedStageItemIds = new List<ItemId>();

            private static int NextGameSeq = 1;
            /// <summary>
            /// The only way to build a session, since the constructor is private; it also stamps
            /// StartDate with local time.
            /// </summary>
            public static StagePlaySession NewPlayStage(int zoneNo, int stageNo)
            {
                var playSession = new StagePlaySession(zoneNo, stageNo);
                playSession.StartDate = DateTime.Now;
                return playSession;
            }
        }

        #region Service 관련 변수 및 메소드
        #region Service 관리 객체 
        /// <summary>
        /// 인벤토리
        /// </summary>
        /// <value>The inventory.</value>
        public static ItemInventory Inventory
        {
            get
            {
                // Created on first access, so this getter never returns null and every caller
                // shares the singleton's one inventory.
                if (Singleton<GameService>.Instance._inventory == null)
                {
                    Singleton<GameService>.Instance._inventory = new ItemInventory();
                }
                return Singleton<GameService>.Instance._inventory;
            }
        }
        private ItemInventory _inventory;
        /// <summary>
        /// 우편함
        /// </summary>
        /// <value>The mail box.</value>
        public static MailBox MailBox
        {
            get
            {
                // Created lazily in the same way as the inventory.
                if (Singleton<GameService>.Instance.mailBox == null)
                {
                    Singleton<GameService>.Instance.mailBox = new MailBox();
                }
                return Singleton<GameService>.Instance.mailBox;
            }
        }
        private MailBox mailBox;
        #endregion

        #region Service 호출 관련 데이터
        /// <summary>
        /// serviceName, serviceResult
        /// </summary>
        private GameServiceHandler _handler;

        /// <summary>
        /// 성취도 업데이트
        /// </summary>
        public void UpdateAchievement(int achievementId, int value)
        {
            // Publishes to AchievementObservable only when the helper returns a non-null reward
            // for the new value.
            var newAchievement = AchievementDataHelper.SetCurrentValue(achievementId, value);
            if (newAchievement != null)
            {
                _achievementSubject.OnNext(newAchievement);
            }
        }

        /// <summary>
        /// 전체 성취도 업데이트
        /// </summary>
        public void UpdateAllAchievement()
        {
            var context = GameDataHelper.GetActiveContext();
            if (context != null)
            {
                // Re-sends every achievement marked achieved in the active context, one OnNext
                // each; with no active context nothing is sent.
                var achievements = context.achievements.Where(a => a.is_achieved);
                foreach (var ach in achievements)
                {
                    _achievementSubject.OnNext(ach);
                }
            }
        }

        private void _achievement()
        {
        }
        #endregion
        #endregion


        #region Game 관련 변수 및 속성
        public StagePlaySession StageSession
        {
            get { return _stageSession.Value; }
            private set { _stageSession.Value = value; }
        }
        /// <summary>
        /// Subscribers through StageSessionObservable get the current session when they subscribe
        /// and each later assignment, including null when a session ends.
        /// </summary>
        private ReactiveProperty<StagePlaySession> _stageSession = new ReactiveProperty<StagePlaySession>();
        public IObservable<StagePlaySession> StageSessionObservable
        {
            get { return _stageSession; }
        }
        public StagePlayResult LastStagePlayResult
        {
            get { return lastStagePlayResult; }
            set { lastStagePlayResult = value; }
        }
        private StagePlayResult lastStagePlayResult = null;
        #endregion

        #region Subject
        public IObservable<Repository.AchievementReward> AchievementObservable { get { return _achievementSubject; } }
        private Subject<Repository.AchievementReward> _achievementSubject = new Subject<Repository.AchievementReward>();
        /// <summary>
        /// service 가 요청 성공한 observable
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public IObservable<string> ToRequestSuccessObservable(string serviceName)
        {
            // Each handler event is a tuple of service name and result; only matching successes
            // pass, reduced to their Contents string.
            return _handler.HandlerObservable.Where(t => ((t.Item1 == serviceName) && (t.Item2.IsSuccess))).Select(t => t.Item2.Contents);
        }
        /// <summary>
        /// service 가 요청 실패한 observable
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public IObservable<string> ToRequestFailObservable(string serviceName)
        {
            return _handler.HandlerObservable.Where(t => ((t.Item1 == serviceName)  && (!t.Item2.IsSuccess))).Select(t => t.Item2.Contents);
        }
        /// <summary>
        /// 하트 충전 남은 시간
        /// </summary>
        /// <returns></returns>
        public IObservable<long> RemainsHeartChargeObservable
        {
            get { return _remainsHeartChargeMSec; }
        }
        public long RemainsHeartChargeMSec
        {
            get { return _remainsHeartChargeMSec.Value; }
            set { _remainsHeartChargeMSec.Value = value; }
        }
        private ReactiveProperty<long> _remainsHeartChargeMSec = new ReactiveProperty<long>();
        /// <summary>
        /// 무한 하트 남은 시간
        /// </summary>
        /// <returns></returns>
        public IObservable<long> RemainsHeartLimitedTimeObservable
        {
            get { return _remainsHeartLimitedMSec; }
        }
        public bool IsRemainHeartLimitedTime { get { return _remainsHeartLimitedMSec.Value > 0; } }
        private ReactiveProperty<long> _remainsHeartLimitedMSec = new ReactiveProperty<long>();
        #endregion

        #region Method
        public async Task<MPServiceResult> Request(string serviceName, string contentsJson)
        {
            // Awaits the handler's result, then always awaits a commitLogs request on the log
            // service before returning, whether the first call succeeded or not. A caller's await
            // therefore also covers the log commit.
            MPServiceResult result = await _handler.InvokeHandler(serviceName, contentsJson);
            await MPServiceFacade.Log.Request("commitLogs", string.Empty);
            return result;
        }
        public IObservable<MPServiceResult> ObserveRequest(string serviceName)
        {
            // Unlike the success and fail observables, this passes every result for the name,
            // successful or not, as the full MPServiceResult.
            return _handler.HandlerObservable
                .Where(t => string.Equals(t.Item1, serviceName))
                .Select(t => t.Item2);
        }
        /// <summary>
        /// 스테이지 세션 시작
        /// </summary>
        /// <param name="zoneNo"></param>
        public StagePlaySession StartStageSession(int zoneNo, int stageNo)
        {
            // Clearing first means observers of StageSessionObservable see null before the new
            // session whenever one was active.
            EndStageSession();
            var playSession = StagePlaySession.NewPlayStage(zoneNo, stageNo);
            StageSession = playSession;
            return playSession;
        }
        /// <summary>
        /// 스테이지 세션 종료
        /// </summary>
        public void EndStageSession()
        {
            // Skips the assignment when no session exists.
            if (StageSession != null)
            {
                StageSession = null;
            }
        }
        public void UpdateRemainsHeartLimitedTime()
        {
            if (GameService.Inventory == null) return;

            var context = GameDataHelper.GetActiveContext();
            if (context != null)
            {
                if (GameService.Inventory.IsHeartFree)
                {
                    // Milliseconds until the free-heart period ends. For example, an end 90
                    // seconds away gives 90000, and a past end date gives a negative value.
                    var remains = (long)(GameService.Inventory.HeartFreeEndDate.Value - DateTime.Now).TotalMilliseconds;
                    // The value is written on the next frame rather than immediately.
                    Observable.NextFrame().Subscribe(_ => _remainsHeartLimitedMSec.Value = remains);
                }
                else
                {
                    // Writes zero only while the stored value is still positive, so an
                    // already-zero value is not reassigned on each tick.
                    if (this.IsRemainHeartLimitedTime)
                    {
                        _remainsHeartLimitedMSec.Value = 0;
                    }
                }
            }
        }
         /// <summary>
         /// 하트 충전 시간 갱신
         /// </summary>
        public void UpdateRemainsHeartChargeTime()
        {
            if (GameService.Inventory == null) return;

            var context = GameDataHelper.GetActiveContext();
            if (context != null)
            {
                // Below the maximum the countdown runs from last_heart_updated; at or above it,
                // the countdown is pinned to one full charge period.
                if (GameService.Inventory[ItemId.Heart].Count < CommonDefine.MAX_HEART_COUNT)
                {
                    // Charge period minus the time elapsed since the last heart update. With a
                    // 60000 ms period and 150000 ms elapsed this is -90000, which
                    // UpdateHeartCharge turns into hearts.
                    var remains = Times.HeartChargeMilliSeconds - (long)((DateTime.Now - context.last_heart_updated).TotalMilliseconds);
                    Observable.NextFrame().Subscribe(_ => this._remainsHeartChargeMSec.Value = remains);
                }
                else
                {
                    this._remainsHeartChargeMSec.Value = Times.HeartChargeMilliSeconds;
                }
            }
        }
        /// <summary>
        /// Receives every new value of the charge countdown through the subscription made in Awake,
        /// so it runs often but acts only when the value is zero or below.
        /// </summary>
        public async void UpdateHeartCharge(long remainsHeartChargeTime)
        {
            var context = GameDataHelper.GetActiveContext();
            if (context != null)
            {
                int addHeartCount = 0;

                // 하트의 최대치 조정
                while (remainsHeartChargeTime <= 0)
                {
                    // Each pass adds one period and one heart until the value is positive. With a
                    // 60000 ms period, -90000 passes twice (to -30000, then 30000) for two hearts,
                    // and exactly 0 still earns one.
                    remainsHeartChargeTime += Times.HeartChargeMilliSeconds;
                    addHeartCount++;
                }
                // Caps the grant at the missing hearts. If the maximum were 5 with 4 owned, at
                // most 1 is added; at or above the maximum nothing is requested.
                addHeartCount = Mathf.Min(addHeartCount, CommonDefine.MAX_HEART_COUNT - GameService.Inventory[ItemId.Heart].Count);

                if (addHeartCount > 0)
                {
                    // A successful AddItem also reaches the AddItem subscription in Awake, which
                    // syncs the heart entry in the inventory.
                    var result = await GameService.Instance.Request("AddItem", new ItemChange
                    {
                        Item = new DorroRa.Data.Item(ItemId.Heart, addHeartCount),
                        LogType = STAR_LogType.LOG_ITEM_INC_ADD_FREE_HEART,
                        StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
                    });
                    if (result.IsSuccess)
                    {
                        // Restarting the clock at now makes the next countdown start from a full
                        // period; a failed request leaves last_heart_updated untouched and saves
                        // nothing.
                        context.last_heart_updated = DateTime.Now;
                        Singleton<GameService>.Instance.UpdateRemainsHeartChargeTime();
                        Repository.Data.save();
                    }
                }
            }
        }
        #endregion


        #region unity
        public void UpdateMountTransportInfo()
        {
            var context = Repository.Data.player.active_context();
            // riding_type values up to 140000 are replaced by 140000; larger ones are used as they
            // are.
            int transportId = (context.riding_type <= 140000) ? 140000 : context.riding_type;
            Singleton<UserManager>.Instance.userData.MountTransportId = transportId;
        }

        public void UpdateTransportInven()
        {
            int transportationCount = 0;
            Repository.PlayerContext context = Repository.Data.player.active_context();
            foreach (Repository.Item item in context.items)
            {
                // Counts item entries in the Transport category that have a positive count, one
                // per entry regardless of its count.
                if (((ItemId)item.type).CategoryOf() == ItemCategory.Transport && item.count > 0)
                    transportationCount++;
            }
            if (transportationCount > 0)
            {
                // Progress is the owned count divided by each target; for example, 2 transports
                // against a target of 3 gives about 0.67.
                Singleton<HSPController>.Instance.ProgressAchievement(ID.ThreeTransports, (float)transportationCount / (float)TargetCount.ThreeTransports, isIncremental: false, incrementalCount: 1);
                Singleton<HSPController>.Instance.ProgressAchievement(ID.SevenTransports, (float)transportationCount / (float)TargetCount.SevenTransports, isIncremental: false, incrementalCount: 1);
            }
        }

        public override void Awake()
        {
            base.Awake();

            // Must come before the subscriptions and any Request call, since ObserveRequest and
            // Request read _handler.
            _handler = new GameServiceHandler(this);
            #region AddItem

            // On each successful AddItem, a transport item triggers the transport achievement
            // recount, then the added item's id is synced into the inventory.
            var addMailtHandler = ObserveRequest("AddItem").WhenSucceeded<DorroRa.Data.Item>().Subscribe(item=>
            {
                switch (item.Category)
                {
                    case ItemCategory.Transport:
                        UpdateTransportInven();
                        break;
                }
                Inventory.SyncItemInfos(new ItemId[] { item.Id });
            });

            // Syncs every item id in the returned list in one call.
            var addItemListhandler = MPServiceExtensions.AsObservable("AddItemList").WhenSucceeded<ItemChangeList>().Subscribe(list =>
            {
                Inventory.SyncItemInfos(list.List.Select(i => i.Item.Id).ToArray());
            });

            #endregion

            #region AddMail
            // Any successful AddMail or ReceiveMail triggers a full mailbox sync.
            var addMailHandler = MPServiceExtensions.AsObservable("AddMail").WhenSucceeded().Subscribe(_ =>
            {
                MailBox.SyncMailBox();
            });

            #endregion

            #region ReceiveMail
            var receiveMailHandler = MPServiceExtensions.AsObservable("ReceiveMail").WhenSucceeded().Subscribe(_ =>
            {
                MailBox.SyncMailBox();
            });

            #endregion

            #region PlayStage
            var playStageHandler = MPServiceExtensions.AsObservable("PlayStage").WhenSucceeded<PlayStage>().Subscribe(contents =>
            {
                // A fresh result is built when there is none, the stage differs, or the previous
                // result was confirmed. Otherwise the unconfirmed result for the same stage is
                // reused, keeping its original PrevClearGrade and CurrClearGrade across retries.
                if ((this.LastStagePlayResult == null) || (this.LastStagePlayResult.IsSameStage(contents.ResultData.ZoneNo, contents.StageNo) == false) ||
                    (this.LastStagePlayResult.ResultConfirmed == true))
                {
                    var stageResult = new StagePlayResult();

                    stageResult.ZoneNo = contents.ResultData.ZoneNo;
                    stageResult.StageNo = contents.StageNo;
                    stageResult.Status = StagePlayStatus.InProgress;
                    stageResult.PrevClearGrade = contents.ResultData.PrevClearGrade;
                    // Stays NotCleared until a ClearStage success sets the earned medal.
                    stageResult.CurrClearGrade = StageClearGrade.NotCleared;

                    this.LastStagePlayResult = stageResult;
                }
                else
                {
                    this.LastStagePlayResult.Status = StagePlayStatus.InProgress;
                }
            });
            #endregion

            #region ClearStage
            var clearStageHandler = MPServiceExtensions.AsObservable("ClearStage").WhenSucceeded<ClearStage>().Subscribe(contents =>
            {
                // Updates whatever result is current; a ClearStage success with no prior PlayStage
                // result is ignored.
                if (this.LastStagePlayResult != null)
                {
                    this.LastStagePlayResult.Status = StagePlayStatus.Success;
                    this.LastStagePlayResult.CurrClearGrade = contents.ResultData.CurrMedal;
                }
            });
            #endregion

            #region QuitStage
            // Quit and Fail only change Status, leaving the grades as PlayStage or ClearStage set
            // them.
            var quitStageHandler = MPServiceExtensions.AsObservable("QuitStage").WhenSucceeded().Subscribe(_ =>
            {
                if (this.LastStagePlayResult != null)
                {
                    this.LastStagePlayResult.Status = StagePlayStatus.Quit;
                }
            });
            #endregion

            #region FailStage
            var failStageHandler = MPServiceExtensions.AsObservable("FailStage").WhenSucceeded().Subscribe(_ =>
            {
                if (this.LastStagePlayResult != null)
                {
                    this.LastStagePlayResult.Status = StagePlayStatus.Fail;
                }
            });
            #endregion

            #region _remainsHeartChargeMSec
            // 하트 충전 사이클
            var heartChargeCycle = Observable.Interval(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // Both countdowns are recomputed from stored timestamps every half second rather
                // than decremented, so a missed tick loses nothing.
                UpdateRemainsHeartChargeTime();
                UpdateRemainsHeartLimitedTime();
            });
            // Subscribing to the ReactiveProperty delivers its current value at once and then each
            // change, so UpdateHeartCharge also runs right away with the initial 0.
            var heartChargeHandler = _remainsHeartChargeMSec.Subscribe(UpdateHeartCharge);
            #endregion

        }


        #endregion
    }
}
