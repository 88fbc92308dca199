/*
 * Holds the current player's UserData and status in a singleton and answers zone, stage and
 * vehicle queries from static tables and data helpers. Start subscribes to achievement updates.
 * Each achieved achievement whose reward is not yet received queues its car rewards, records new
 * transport ids in preferences and notifies listeners. The heart and coin setters compute the
 * difference from the current inventory count and send it in an AddItem request. userData stays
 * null until InitializeUserManager runs, and members that read it need that call first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorroRa;
using static DorroRa.Config.Game;
using DorroRa.Data;
using DorroRa.Network;
using static DorroRa.Repository;
using DorroRa.Service;
using DorroRa.Service.Contents;
using UniRx;
using UnityEngine;
using Item = DorroRa.Data.Item;

public class UserManager : Singleton<UserManager>
{
    public struct LastStageResultInfo
    {
        public int ZoneNo;
        public int StageNo;
        public StageClearGrade PrevMedalType;
        public StageClearGrade ClearMedalType;
        /// <summary>
        /// True only for a first clear. Going from NotCleared to any higher grade gives true.
        /// Improving an existing medal gives false.
        /// </summary>
        public bool IsNewlyCleared { get => this.PrevMedalType == StageClearGrade.NotCleared && this.ClearMedalType > StageClearGrade.NotCleared ? true : false; }
    }

    public int ZoneCount {
        get { return ZoneTable.list.Count; }
    }

    public int LastZoneNo {
        get {
            // The int? cast makes Max return null on an empty table, and ?? turns that into 0.
            return ZoneTable.list.Max(z => (int?)ZoneDataHelper.ZoneIdToZoneNo(z.type)) ?? 0;
        }
    }

    public static bool IsAvailableUserData {
        // False before InitializeUserManager and after Destory, so callers can check this before
        // reading userData.
        get { return (Instance.userData != null); }
    }

    public static string MyTransportTextureName {
        get {
            if (IsAvailableUserData == false) {
                return string.Empty;
            }

            return string.Format(Momo.SpriteNames.Transport.TransportIconFormat, Instance.userData.MountTransportId);
        }
    }

    // 유저 데이티
    private Texture defaultImage = null;
    private UserData _userData = null;
    private eUserStatus _userStatus = eUserStatus.eUserStatus_NONE;
    /// <summary>
    /// InitializeUserManager resets this to false.
    /// </summary>
    public bool IsRetryAfterGameClear = false;

    public UserData userData { get { return _userData; } }
    public eUserStatus UserStatus { get { return _userStatus; } }

    protected virtual void Start() {
        Singleton<GameService>.Instance.AchievementObservable.Subscribe(achievement => {
            if (achievement.is_achieved && AchievementDataHelper.IsRewardReceived(achievement.type) == false) {
                // The car_reward ints are cast to ItemId and queued, both in the pending set and
                // in the stored new-transport list.
                AddAchievementRewards(achievement.descriptor().car_reward.Select(i => (ItemId)i).ToArray());
            }
        });
    }

    public bool HasNextZone(int? zoneNo = null) {
        // With no argument the current zone is used. The next zone exists when its converted id is
        // found in ZoneTable.
        return ZoneTable.find(ZoneDataHelper.ZoneNoToZoneId((zoneNo.HasValue ? zoneNo.Value : userData.CurrentZoneNo) + 1)) != null;
    }

    public bool IsNextZoneUnlockable(int zoneNo) {
        // Only the zone right after the current one goes on to the helper. With current zone 3,
        // zone 4 is checked, and every other number returns false.
        if (userData.CurrentZoneNo != zoneNo - 1) {
            return false;
        }

        return ZoneDataHelper.IsZoneUnlockable(zoneNo);
    }

    void Destory() {
        // The old data is reset before it is dropped, and the status and cached image return to
        // their empty state.
        if (_userData != null) {
            _userData.ResetUserData();
            _userData = null;
        }

        _userStatus = eUserStatus.eUserStatus_NONE;
        defaultImage = null;
    }

    public bool InitializeUserManager() {
        // Any existing UserData is reset before replacement, so each call starts from a fresh
        // object.
        if (_userData != null) {
            _userData.ResetUserData();
            _userData = null;
        }

        _userData = new UserData();
        _userStatus = eUserStatus.eUserStatus_NONE;
        IsRetryAfterGameClear = false;

        defaultImage = null;

        return false;
    }

    public string GetUserNumberString() {
        return HSPController.Platform.UserID;
    }

    /*
    * Heart By Event Only 관련 함수
    */
    public void SetHeartEventState(bool onFreeEvent, bool isTimeLimitedHeart) {
        if (_userData != null) {
            _userData.OnFreeEvent = onFreeEvent;
            _userData.IsTimeLimitedHeart = isTimeLimitedHeart;
        }
        else {
            Logger.LogError("User data is null !!!!");
        }
    }

    public async void SetHeartCount(int heart) {
        // Sends the difference, not the target. Holding 3 hearts and passing 5 adds 2. A lower
        // target sends a negative amount.
        var result = await Singleton<GameService>.Instance.Request("AddItem", new ItemChange {
            Item = new Item(ItemId.Heart, heart - GameService.Inventory[ItemId.Heart].Count),
            LogType = STAR_LogType.LOG_NONE,
            StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
        });
    }

    /*
    * User Coin 관련 함수
    */
    public async void SetCoinCount(int coin, bool isFree = true) {
        // The difference is measured against the ItemId.Coin count in both branches. Holding 100
        // and passing 150 sends 50.
        var balance = coin - GameService.Inventory[ItemId.Coin].Count;

        if (isFree) {
            var result = await Singleton<GameService>.Instance.Request("AddItem", new ItemChange {
                Item = new Item(ItemId.FreeCoin, balance),
                LogType = STAR_LogType.LOG_NONE,
                StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
            });
        } else {
            var result = await Singleton<GameService>.Instance.Request("AddItem", new ItemChange {
                Item = new Item(ItemId.Coin, null, balance),
                LogType = STAR_LogType.LOG_NONE,
                StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
            });
        }
    }

    // 스테이지 레벨업
    public void StageLevelUp() {
        // Only stages 1 through 60 send an event, named "Lv." followed by the stage number, for
        // example Lv.12.
        if (1 <= userData.CurrentStageNo && userData.CurrentStageNo <= 60) {
            Singleton<ObservableNetworkClient>.Instance.SendEventToSingular(string.Format("Lv.{0}", userData.CurrentStageNo));
        }
    }

    // 존 정보를 Zone타입으로 반환
    public ZoneStatus GetZoneStatus(int zoneNo) {
        // While a LobbyMapInfoTool instance exists, every zone reports InProgress and user data is
        // not consulted.
        if (LobbyMapInfoTool.Instance != null) {
            return ZoneStatus.InProgress;
        }

        // The current zone is Completed once the player check passes with Bronze as its grade.
        // Lower zone numbers are Cleared and higher ones Locked.
        if (userData.CurrentZoneNo == zoneNo) {
            if (DorroRa.Repository.Data.player.IsAllStageCleared(zoneNo, StageClearGrade.Bronze)) {
                return ZoneStatus.Completed;
            }

            return ZoneStatus.InProgress;

        } else if (userData.CurrentZoneNo > zoneNo) {
            return ZoneStatus.Cleared;
        }
        return ZoneStatus.Locked;
    }

    // Transport Index로 Transport Data를 찾는다
    public CarTable.Car GetTransportDataByIndex(int transportId) {
        return CarTable.find(transportId);
    }

    public CarTable.Car GetMountTransportData() {
        // With no active context, or no riding type, -1 is looked up instead.
        return CarTable.find(GameDataHelper.GetActiveContext()?.riding_type ?? -1);
    }

    // 유저 평가 팝업 불러오기
    // 스테이지 클리어 후 일정 주기로 유저평가 팝업을 떠운다.
    public void ReserveOpenUserReviewRequest() {
        _userData.ReserveOpenUserReviewRequest();
    }

    //=============================//
    //  로비 인게임 관련 부분
    //=============================//

    // 로비에 들어왔다
    public void EnterLobby() {
        // These two setters are the only places that move the status to lobby or game.
        _userStatus = eUserStatus.eUSERSTATUS_LOBBY;
    }
    // 게임에 들어왔다
    public void EnterGame() {
        _userStatus = eUserStatus.eUSERSTATUS_GAME;
    }

    //============================//
    // NEW OST
    //============================//
    int NewSoundTrackId {
        get {
            // The stored mark defaults to 1 when unset. A track counts as new when its id is above
            // the mark, so with the default, track 2 is new and track 1 is not.
            return Momo.MomoPrefs.GetInt("NewSoundTrackMark", 1);
        }
    }

    public bool CheckNewSoundTrack(int soundTrackId) {
        return NewSoundTrackId < soundTrackId;
    }

    //User Default Image
    public Texture GetUserDefaultImage() {
        // The image is loaded once and cached. A failed load logs an error and returns null, and
        // the load is tried again on the next call because the cache stays null.
        if (null == defaultImage) {
            defaultImage = Resources.Load<Texture>(Momo.ConstantValues.Path.DefaultFriendImagePath);
            if (null == defaultImage) {
                Logger.LogError("[GetUserDefaultImage]not found default image - " + Momo.ConstantValues.Path.DefaultFriendImagePath);
            }
        }
        return defaultImage;
    }

    public bool IsStageCleared(int stageNo) {
        return StageDataHelper.GetStageClearGrade(stageNo) != StageClearGrade.NotCleared;
    }

    public bool IsAllStageCleared(int zoneNo) {
        ZoneTable.Zone config = ZoneTable.find(ZoneDataHelper.ZoneNoToZoneId(zoneNo));

        // Every stage type in the zone's config must have a grade other than NotCleared. A zone
        // with no stages gives true, since All on an empty sequence is true.
        return config.stages.Select(s => s.type).All(IsStageCleared);
    }

    public int GetStageCount(int zoneNo) {
        if (LobbyMapInfoTool.Instance != null) {
            return LobbyMapInfoTool.Instance.StageCount;
        }
        else {
            return GameDataHelper.GetNormalStageCount(zoneNo);
        }
    }

    public void UpdateAchievementReward(params ItemId[] rewardTransportIds) {
        if (rewardTransportIds != null && rewardTransportIds.Length > 0) {
            // The key includes the platform user id, so each account keeps its own list.
            var key = "NewTransportMark" + HSPController.Platform.UserID;

            var remaining = Momo.MomoPrefs.GetString(key, string.Empty);

            // Only ids in the Transport category are recorded. Other ids are queued by
            // AddAchievementRewards but skipped here.
            foreach (var id in rewardTransportIds.Where(i => i.CategoryOf() == ItemCategory.Transport)) {
                // Ids are kept in one comma-separated string and appended only when their digits
                // are not already found in it. Starting empty, adding 5 and then 7 gives "5,7".
                if (remaining.Contains(((int)id).ToString()) == false) {
                    if (string.IsNullOrEmpty(remaining)) {
                        remaining = $"{(int)id}";
                    }
                    else {
                        remaining = $"{remaining},{(int)id}";
                    }
                }
            }

            // The list is written and listeners are notified whenever it is non-empty, even if no
            // id was added in this call.
            if (string.IsNullOrEmpty(remaining) == false) {
                Momo.MomoPrefs.SetString(key, remaining);

                Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnUpdateNewTransportMark);
            }
        }
    }

    /// <summary>
    /// Rewards waiting to be handed out. The set drops duplicates, so an id queued twice pops only
    /// once.
    /// </summary>
    readonly HashSet<ItemId> _rewardedTransportIds = new HashSet<ItemId>();

    public void AddAchievementRewards(params ItemId[] rewardTransportIds) {
        if (rewardTransportIds != null && rewardTransportIds.Length > 0) {
            foreach (var id in rewardTransportIds) {
                _rewardedTransportIds.Add(id);
            }

            UpdateAchievementReward(rewardTransportIds);
        }
    }

    public void ClearAchievementRewards() {
        _rewardedTransportIds.Clear();
    }

    public ItemId PopAchievementReward() {
        if (_rewardedTransportIds.Count > 0) {
            // HashSet enumeration order is not defined, so pending rewards come out in no set
            // order. INVALID signals an empty set.
            var res = _rewardedTransportIds.First();
            _rewardedTransportIds.Remove(res);
            return res;
        }

        return ItemId.INVALID;
    }

    public bool HasReceivedAchievementReward() {
        return _rewardedTransportIds.Count > 0;
    }

    public void RequestHeartRefresh() {
        var client = Singleton<ObservableNetworkClient>.Instance;
        // During a network request, the active countdown is set to 1000 ms. The event countdown
        // below then reaches zero about a second later and calls back here. Otherwise only a log
        // line is written.
        if (ObservableNetworkClient.Processing) {
            if (_userData.IsHeartEventState) {
                _userData.HeartEventChargeRemainingMsec = 1000;                
            }
            else {

                _userData.HeartChargeRemainingMsec = 1000;
            }
        }
        else {
            Logger.Log("[UserManager/HeartChargeTime]API Called");
        }
    }

    void SubscribeRemainHeartEvent() {
        // Once per second, subtracts the real time since the previous tick, so late ticks lose no
        // time. On reaching zero it clamps to 0 and requests a refresh once. After that, ticks
        // return early until the value is raised again.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(s => {
            if (_userData.HeartEventChargeRemainingMsec <= 0) {
                _userData.HeartEventChargeRemainingMsec = 0;
                return;
            }
            TimeSpan timeSpan = DateTime.Now.Subtract(lBeforeHeartEventDateTime);
            _userData.HeartEventChargeRemainingMsec -= (long)timeSpan.TotalMilliseconds;
            lBeforeHeartEventDateTime = DateTime.Now;

            if (_userData.HeartEventChargeRemainingMsec <= 0) {
                _userData.HeartEventChargeRemainingMsec = 0;
                RequestHeartRefresh();
            }
        });
    }

    /// <summary>
    /// Time of the previous tick, used to measure the elapsed time the countdown subtracts.
    /// </summary>
    DateTime lBeforeHeartEventDateTime;
}
