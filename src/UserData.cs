using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using Facebook.Unity;
using System.IO;
using System.Threading.Tasks;
using Momo;
using UniRx;
using DorroRa;
using DorroRa.Network;
using static DorroRa.Repository;
using DorroRa.Scene;
using DorroRa.Service;
using UnityEngine;
using GlobalSetting = DorroRa.Data.GlobalSetting;


public class UserData
{

    private SecReactiveProperty<int> heartChargeRemainingMsec;
    private SecReactiveProperty<long> heartEventChargeRemainingMsec;
    
    private SecValue<bool> onFreeEvent = false;
    private SecValue<bool> isTimeLimitedHeart = false;

    public UserData()
    {
        CurrentZoneNo = -1;
        CurrentStageNo = 0;
        mountTransportId = 140000;
        gameSequence = 0L;
        heartChargeRemainingMsec = new SecReactiveProperty<int>(0);
        heartEventChargeRemainingMsec = new SecReactiveProperty<long>(0L);
    }

    public bool AcceptedFacebookConnectReward { get; set; }

    public bool HspNumberChanged { get; set; }
    public string UserID
    {
        get => HSPController.Platform.UserID;
    }

    public void CheckedHspNumberChanged()
    {
        HspNumberChanged = false;
    }

    #region Heart Event Data

    public bool OnFreeEvent
    {
        get => onFreeEvent;
        set => onFreeEvent = value;
    }

    public bool IsTimeLimitedHeart
    {
        get => isTimeLimitedHeart;
        set => isTimeLimitedHeart = value;
    }

    public bool IsHeartEventState => OnFreeEvent || IsTimeLimitedHeart;
    #endregion
    public SecReactiveProperty<int> uniRxHeartChargeRemainingMsec => heartChargeRemainingMsec;
    public int HeartChargeRemainingMsec
    {
        get => heartChargeRemainingMsec.Value;
        set => heartChargeRemainingMsec.Value = value;
    }
    
    public SecReactiveProperty<long> uniRxHeartEventChargeRemainingMsec => heartEventChargeRemainingMsec;
    public long HeartEventChargeRemainingMsec
    {
        get => heartEventChargeRemainingMsec.Value;
        set => heartEventChargeRemainingMsec.Value = value;
    }

    #region Stage Each Data
    private SecValue<int> _currZoneNo = -1;
    public int CurrentZoneNo
    {
        get => _currZoneNo;
        set => _currZoneNo = value;
    }

    SecReactiveProperty<int> _currStageNo = new SecReactiveProperty<int>(-1);
    public IObservable<int> CurrentStageNoObservable => _currStageNo.Select(v => (int)v);
    public IObservable<int> NextStageNoObservable => _currStageNo.Select(v => (int)v + 1);
    
    public int CurrentStageNo
    {
        get
        {
            if (LobbyMapInfoTool.Instance != null)
            {
                return LobbyMapInfoTool.Instance.CurrStageNo;
            }
            else
            {
                return _currStageNo.Value;
            }
        }
        set
        {
            if (LobbyMapInfoTool.Instance != null)
            {
                LobbyMapInfoTool.Instance.CurrStageNo = value;
            }
            _currStageNo.Value = value;
        }
    }
    public int NextStageNo => CurrentStageNo + 1;
    public bool DontSyncCurrentZoneStage { get; set;}
    public void SyncCurrentZoneStage()
    {
        if (DontSyncCurrentZoneStage)
        {
            return;
        }
        var latestStageNo = 0;
        var latestZoneNo = 0;

        var playerContext = Data.player.active_context();

        foreach (var zone in playerContext.zones.OrderBy(z => ZoneDataHelper.ZoneIdToZoneNo(z.type)))
        {
            var zoneNo = ZoneDataHelper.ZoneIdToZoneNo(zone.type);
            if (zone.is_opened || zoneNo == 1)
            {
                latestZoneNo = zoneNo;
                var maxStageNo = zone.stages.Where(s => !StageDataHelper.IsBonusStage(s)).Max(s => (int?)StageDataHelper.StageIdToStageNo(s.type)) ?? 0;
                
                foreach (var stage in zone.stages.Where(s => !StageDataHelper.IsBonusStage(s)).OrderBy(s => StageDataHelper.StageIdToStageNo(s.type)).Where(s => s.clear_medal != 0))
                {
                    latestStageNo = StageDataHelper.StageIdToStageNo(stage.type);
                }
                
                if (latestStageNo < maxStageNo)
                {
                    break;
                }
            }
        }
        CurrentZoneNo = latestZoneNo;
        CurrentStageNo = latestStageNo;
    }
    private SecValue<bool> stageClear = false;
    public bool IsClearStageLevel
    {
        get => stageClear;
        set => stageClear = value;
    }

    private SecValue<bool> stageContinued = false;
    public bool IsStageContinued
    {
        get=> stageContinued;
        set => stageContinued = value;
    }

    List<int> reservedNewEventSeqList = new List<int>();

    public List<int> ReservedNewEventSeqList => reservedNewEventSeqList;
    
    #endregion

    #region All Stars Reward
    ReactiveProperty<bool> hasConstellationCollectionReward = new ReactiveProperty<bool>();

    public void SetHasConstellationCollectionReward(bool value)
    {
        this.hasConstellationCollectionReward.SetValueAndForceNotify(value);
    }

    public IObservable<bool> HasConstellationCollectionReward => this.hasConstellationCollectionReward;

    SecInt goldMedalCountForGoldReward = 15;
    SecInt goldMedalCountForSilverReward = 10;
    SecInt goldMedalCountForBronzeReward = 5;

    public int GoldMedalCountForGoldReward { get => goldMedalCountForGoldReward; set => goldMedalCountForGoldReward = value; }
    public int GoldMedalCountForSilverReward { get => goldMedalCountForSilverReward; set => goldMedalCountForSilverReward = value; }
    public int GoldMedalCountForBronzeReward { get => goldMedalCountForBronzeReward; set => goldMedalCountForBronzeReward = value; }

    #endregion

    SecInt mountTransportId = 140000;
    
    ReactiveProperty<bool> hasTransportCollectionReward = new ReactiveProperty<bool>();

    public int MountTransportId
    {
        get => mountTransportId;
        set => mountTransportId = value;
    }

    public void SetHasTransportCollectionReward(bool value)
    {
        this.hasTransportCollectionReward.Value = value;
    }

    public IObservable<bool> HasTransportCollectionReward => hasTransportCollectionReward;

    public bool HasTransportCollectionRewardValue => hasTransportCollectionReward.Value;

    SecLong gameSequence = 0L;

    public long GameSequence { get => gameSequence; set => gameSequence = value; }

    public void ResetUserData()
    {
        HspNumberChanged = false;

        CurrentZoneNo = -1;
        CurrentStageNo = 0;

        mountTransportId = 140000;
        gameSequence = 0L;
 
        facebookInfoes.Clear();

        heartChargeRemainingMsec.Value = 0;
        heartEventChargeRemainingMsec.Value = 0;
    }


    public int GetItemUnLockLevel(ItemId id) {
        switch (id) {
        case ItemId.InGameRayGun:
            return ConstantValues.CommonDefine.ItemUnLockLevel_RayGun;
        case ItemId.InGameMagicBomb:
            return ConstantValues.CommonDefine.ItemUnLockLevel_MagicBomb;
        case ItemId.InGameTransporter:
            return ConstantValues.CommonDefine.ItemUnLockLevel_Transporter;
        case ItemId.BoosterLineStar:
            return ConstantValues.CommonDefine.ItemUnLockLevel_BoosterLineStar;
        case ItemId.BoosterBombStar:
            return ConstantValues.CommonDefine.ItemUnLockLevel_BoosterBombStar;
        case ItemId.BoosterRainbow:
            return ConstantValues.CommonDefine.ItemUnLockLevel_BoosterRainbow;
        default:
            return 0;
        }
    }

    public bool IsItemLock(ItemId id, int stageLevel) {
        var requiredLevel = GetItemUnLockLevel(id);

        return requiredLevel > NextStageNo;
    }

    public static string MyFacebookId { get; set; }
    
    public static string FacebookAccessToken
    {
        get => LocalPrefs.Instance.GetString(nameof(FacebookAccessToken), string.Empty); 
        set => LocalPrefs.Instance.SetString(nameof(FacebookAccessToken), value);
    }

    #region Facebook Friends
    public class FacebookInfo {
        public bool SendCheck;
        public bool HeartRequest;
        public bool HeartSend; 

        public string FacebookID = string.Empty;
        public string UserID = string.Empty;
        public string Name = string.Empty;
        public string ImageUrl = string.Empty;
        public int StageNo;        
        public ItemId TransportId = ItemId.TransportEmpty;
    }

    public FacebookInfo UserFacebookInfo
    {
        get
        {
            if(HSPController.Platform.IsLoggedIn(LoginType.Facebook))
            {
                return facebookInfoes.FirstOrDefault(p => string.Equals(p.UserID, HSPController.Platform.UserID));
            }
            else
            {
                return null;
            }
        }
    }

    public FacebookInfo SetFacebookFriendsGameUserID(string facebookId, string gameUserId, int stageNo, ItemId transportId)
    {
        var info = facebookInfoes.FirstOrDefault(i => string.Equals(i.FacebookID, facebookId));
        if(info != null)
        {
            info.UserID = gameUserId;
            info.StageNo = stageNo;
            info.TransportId = transportId;
        }

        return info;
    }

    List<FacebookInfo> facebookInfoes = new List<FacebookInfo>();

    public int FacebookFriendCount { get => facebookInfoes.Count; }


    public IEnumerable<string> FriendsFacebookIDs {
        get {
            if (HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
                return facebookInfoes.Where(i => !String.Equals(i.UserID, HSPController.Platform.UserID)).Select(i => i.FacebookID);
            } else {
                return Enumerable.Empty<string>();
            }
        }
    }

    public IEnumerable<string> FriendsPlatformIDs {
        get {
            if (HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
                return facebookInfoes.Where(i => !String.Equals(i.UserID, HSPController.Platform.UserID)).Select(i => i.UserID);
            } else {
                return Enumerable.Empty<string>();
            }
        }
    }

    public FacebookInfo FacebookFriendByFacebookID(string facebook_id) {
        var found = this.facebookInfoes.FirstOrDefault(i => String.Equals(i.FacebookID, facebook_id));
        if (found == null) {
            Logger.LogError("[UserData/FacebookFrined]unidentified facebook ID - " + facebook_id);
        }
        return found;
    }

    public FacebookInfo FacebookFriend(string hspMemberNo) {
        var found = this.facebookInfoes.FirstOrDefault(i => String.Equals(i.UserID, hspMemberNo));
        if (found == null) {
            Logger.LogError("[UserData/FacebookFrined]unidentified HSP Member No - " + hspMemberNo);
        }
        return found;
    }


    public List<FacebookInfo> FacebookFriend(FBRequestPopupController.FBPopupState state, List<string> hspMemberNo) {
        if (hspMemberNo != null) {
            foreach (var info in this.facebookInfoes) {
                if (hspMemberNo.Any( s=> String.Equals(s, info.UserID) ) ) {
                    if (state == FBRequestPopupController.FBPopupState.REQUEST_HEART) {
                        info.HeartRequest = true;
                    } else if (state == FBRequestPopupController.FBPopupState.SEND_HEART) {
                        info.HeartSend = true;
                    }
                }
            }            
        }

        var supported = this.facebookInfoes.Where(i => !String.Equals(i.UserID, HSPController.Platform.UserID)).Where(i => !String.IsNullOrEmpty(i.UserID)).ToList();
        supported.Sort((A,B) => {
            if (state == FBRequestPopupController.FBPopupState.REQUEST_HEART) {
                if(A.HeartRequest && !B.HeartRequest) {
                    return 1;
                }
                else
                {
                    if(!A.HeartRequest && B.HeartRequest) {
                        return -1;
                    } else {
                        return 0;
                    }
                }
            } else if (state == FBRequestPopupController.FBPopupState.SEND_HEART) {
                if(A.HeartSend && !B.HeartSend) {
                    return 1;
                }
                else
                {
                    if(!A.HeartSend && B.HeartSend) {
                        return -1;
                    } else {
                        return 0;
                    }
                }
            } else {
                return 0;
            }
        });
        return supported;
    }
    #endregion

    public void RefreshFacebookConnection(Action<string> onFinish) {
        if (Facebook.Unity.FB.IsLoggedIn) {
            RefreshFacebook(onFinish);
        } else {
            onFinish?.Invoke(null);
        }        
    }

    #region Share
    public void UploadScreenShotToFacebook(string screenshotName, string message, Action<bool> onFinish = null) {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        // Get the current scene before load new scene.
        var currentScene = SceneController.Instance.ActiveSceneHandler;
        currentScene.OnStartNetworkLoading();

        Action connectAndShowDialog = () =>
        {
            this.CheckPermissionAndUploadScreen(screenshotName, message, (uploadingSuccess) =>
            {
                currentScene.OnFinishNetworkLoading();

                onFinish?.Invoke(uploadingSuccess);
            });
        };

        if (Facebook.Unity.FB.IsLoggedIn) {
            connectAndShowDialog();
        } else {
            onFinish?.Invoke(false);
        }
    }
    #endregion

    #region Request
    public void OpenFBRequestPopup(FBRequestPopupController.FBPopupState state, System.Action<bool> onFinish) {
        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
            PopupManager.Instance.OpenPopup<FBRequestPopupController>("FBRequestPopupController", (FBRequestPopup) => {
                FBRequestPopup.Bind(state);
            }, null, () => {
                onFinish(true);
            });
        }
    }

    public void InviteFriend(Action<bool> onFinish) {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        if (MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
            AppRequestToInviteFriends(onFinish);
        } else {
            ConnectToFacebookAndInviteFriends(onFinish);
        }
    }

    public void RequestFriends(List<string> requestList, System.Action<bool> onFinish) {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        if (MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
            AppRequestFriends(requestList, onFinish);
        } else {
            ConnectToFacebookAndRequestFriends(requestList, onFinish);
        }
    }

    public void RequestHeart(List<string> requestList, System.Action<bool> onFinish)
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        if (MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
            AppRequestHeart(requestList, onFinish);
        } else {
            ConnectToFacebookAndRequestHeart(requestList, onFinish);
        }
    }

    public async Task SendHeartToFriend(string hspNumber, Action<bool> onFinish)
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        if (!MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook))
        {
            Logger.LogError($"[{nameof(UserData)}/{nameof(SendHeartToFriend)}]It needs to Facebook login");

            onFinish?.Invoke(false);
            return;
        }

        var facebookInfo = this.FacebookFriend(hspNumber);
        if (facebookInfo == null)
        {
            Logger.LogError($"[{nameof(UserData)}/{nameof(SendHeartToFriend)}]Not found friend");
            
            onFinish(false);
            return;
        }

        List<string> requestList = new List<string>();
        requestList.Add(hspNumber);
        var result = await NetworkHandler.Instance.GiveHeartItem(requestList);

        onFinish?.Invoke(result.IsSuccess);
    }

    public void SendHeart(List<string> requestList, System.Action<bool> onFinish)
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            onFinish?.Invoke(false);
            return;
        }

        if (MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
            AppSendHeart(requestList, onFinish);
        } else {
            ConnectToFacebookAndSendHeart(requestList, onFinish);
        }
    }
    
    private void AppRequestFriends(List<string> requestList, System.Action<bool> onFinish) {
        Facebook.Unity.FB.AppRequest(Localization.Get("heart_shop_invite_friends_button"), requestList, null, null, null, null
            , null, (IAppRequestResult result) => {

            if (!String.IsNullOrEmpty(result.Error)) {
                Logger.LogError("[FacebookRankingUI/AppRequest]Error - " + result.Error);
                onFinish(false);
            } else if (result.Cancelled) {
                Logger.Log("[UserData/AppRequest]CANCELED");
                onFinish(false);
            } else {
                Logger.Log(result.RawResult);
                onFinish(true);
            }
        });
    }

    private void AppRequestToInviteFriends(System.Action<bool> onFinish) {
        var message = Localization.Get("facebook_request_invite_friend");
        var filters = new List<object>();
        filters.Add("app_non_users");

        Facebook.Unity.FB.AppRequest(message, null, filters, null, null, null
            , null, (IAppRequestResult result) => {

            if (!String.IsNullOrEmpty(result.Error)) {
                Logger.LogError("[FacebookRankingUI/InviteFrineds]Error - " + result.Error);
                onFinish(false);
            } else if (result.Cancelled) {
                Logger.Log("[UserData/AppRequestToInviteFriends]CANCELED");
                onFinish(false);
            } else {
                onFinish(true);
            }
        });
    }

    private void AppRequestHeart(List<string> requestList, System.Action<bool> onFinish) {
        Facebook.Unity.FB.AppRequest(Localization.Get("heart_shop_ask_friends_button"), requestList, null, null, null, null
            , null
            , (IAppRequestResult result) => {

            if (!String.IsNullOrEmpty(result.Error)) {
                Logger.LogError("[FacebookRankingUI/AppRequestHeart]Error - " + result.Error);
                onFinish(false);
            } else if (result.Cancelled) {
                Logger.Log("[UserData/AppRequestHeart]CANCELED");
                onFinish(false);
            } else {
                Logger.Log(result.RawResult);
                Dictionary<string, object> dic = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                List<object> filteredRequestList = null;

                if (!dic.ContainsKey("to")) {
                    Logger.LogError("[UserData/AppRequestHeart]maybe json 'to' parsing error");
                    onFinish(false);
                    return;
                }

                var selectedList = dic["to"] as string;
                var arrSelectedList = selectedList.Split(',');

                if (arrSelectedList.IsNullOrEmpty()) {
                    Logger.LogError("[UserData/AppRequestHeart]maybe json parsing error");
                    onFinish(false);
                    return;
                }

                filteredRequestList = new List<object>(arrSelectedList);

                if (filteredRequestList.IsNullOrEmpty()) {
                    Logger.LogError("[UserData/AppRequestHeart]request list is empty");
                    onFinish(false);
                    return;
                }

                List<string> hspNumbers = new List<string>();

                foreach (var facebookId in filteredRequestList) {
                    var friendInfo = this.FacebookFriendByFacebookID(facebookId as string);

                    if (!String.IsNullOrEmpty(friendInfo?.UserID)) {
                        hspNumbers.Add(friendInfo.UserID);
                    } else {
                        Logger.LogError("[UserData/AppRequestHeart]Unidentified friend : " + facebookId);
                    }
                }

                if (hspNumbers.Count > 0) {
                    NetworkHandler.Instance.RequestHeartItem(hspNumbers);
                }

                onFinish(true);
            }
        });
    }

    private void AppSendHeart(List<string> requestList, System.Action<bool> onFinish) {
        Facebook.Unity.FB.AppRequest(Localization.Get("heart_shop_send_friends_button"), requestList, null, null, null, null
            , null, (IAppRequestResult result) => {

            if (!String.IsNullOrEmpty(result.Error)) {
                Logger.LogError("[FacebookRankingUI/AppSendHeart]Error - " + result.Error);
                onFinish(false);
            } else if (result.Cancelled) {
                Logger.Log("[UserData/AppSendHeart]CANCELED");
                onFinish(false);
            } else {
                Logger.Log(result.RawResult);
                Dictionary<string, object> dic = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                List<object> filteredRequestList = null;

                if (!dic.ContainsKey("to")) {
                    Logger.LogError("[UserData/AppSendHeart]maybe json 'to' parsing error");
                    onFinish(false);
                    return;
                }

                var selectedList = dic["to"] as string;
                var arrSelectedList = selectedList.Split(',');

                if (arrSelectedList.IsNullOrEmpty()) {
                    Logger.LogError("[UserData/AppSendHeart]maybe json parsing error");

                    onFinish(false);
                    return;
                }

                filteredRequestList = new List<object>(arrSelectedList);

                if (filteredRequestList.IsNullOrEmpty()) {
                    Logger.LogError("[UserData/AppSendHeart]request list is empty");
                    onFinish(false);
                    return;
                }

                List<string> hspNumbers = new List<string>();

                foreach (var facebookId in filteredRequestList) {
                    var friendInfo = this.FacebookFriendByFacebookID(facebookId as string);

                    if (!String.IsNullOrEmpty(friendInfo?.UserID)) {
                        hspNumbers.Add(friendInfo.UserID);
                    } else {
                        Logger.LogError("[UserData/AppSendHeart]Unidentified friend : " + facebookId);
                    }
                }

                if (hspNumbers.Count > 0) {
                    NetworkHandler.Instance.GiveHeartItem(hspNumbers);
                }

                onFinish(true);
            }
        });
    }

    private async void ConnectToFacebookAndRequestFriends(List<string> requestList, System.Action<bool> onFinish)
    {
        var result = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);
        
        if (result && HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            System.Action canceller = null;
            canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnLobbyRefreshed, delegate ()
            {
                this.AppRequestFriends(requestList, onFinish);
                canceller();
            });
        }
        else
        {
            SystemPopupController.ShowSimpleMessage(Momo.Localization.Get("lobby_failed_facebook_connect"));
            onFinish(false);
        }
    }

    private async void ConnectToFacebookAndInviteFriends(System.Action<bool> onFinish)
    {
        var result = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);

        if (result && HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
            System.Action canceller = null;
            canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnLobbyRefreshed, delegate ()
            {   
                this.AppRequestToInviteFriends(onFinish);
                canceller();
            });
        } else {
            SystemPopupController.ShowSimpleMessage(Momo.Localization.Get("lobby_failed_facebook_connect"));
            onFinish(false);
        }
    }

    private async void ConnectToFacebookAndRequestHeart(List<string> requestList, System.Action<bool> onFinish)
    {
        var result = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);

        if (result && HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
            System.Action canceller = null;
            canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnLobbyRefreshed, delegate ()
            {
                this.AppRequestHeart(requestList, onFinish);
                canceller();
            });
        } else {
            SystemPopupController.ShowSimpleMessage(Momo.Localization.Get("lobby_failed_facebook_connect"));
            onFinish(false);
        }
    }

    private async void ConnectToFacebookAndSendHeart(List<string> requestList, System.Action<bool> onFinish)
    {
        var result = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);

        if (result && HSPController.Platform.IsLoggedIn(LoginType.Facebook)) {
            System.Action canceller = null;
            canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnLobbyRefreshed, delegate ()
            {
                this.AppSendHeart(requestList, onFinish);
                canceller();
            });

        } else {
            SystemPopupController.ShowSimpleMessage(Momo.Localization.Get("lobby_failed_facebook_connect"));
            onFinish(false);
        }
    }

    #endregion
    
    private void CheckPermissionAndUploadScreen(string screenshotName, string message, Action<bool> onFinish) {
        this.CallFacebookApiesForUploadingScreenshot(screenshotName, message, onFinish);
    }

    private void CallFacebookApiesForUploadingScreenshot(string screenshotName, string message, Action<bool> onFinish) {
        TouchController.Instance.BlockedTouch("Facebook");

        var tex = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
        // read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        byte[] pngBytes = tex.EncodeToPNG();
        var filename = string.Format("Dorrora_Screenshot_{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));

        PathHelper.CreateDirectoryIfNotExist ( Application.persistentDataPath + ConstantValues.Path.ScreenShotPath);

        var path =  Application.persistentDataPath + ConstantValues.Path.ScreenShotPath + filename + ".png";
        File.WriteAllBytes (path, pngBytes);

        string appLinkUrl = string.Empty;
#if UNITY_ANDROID
        appLinkUrl = "https://applink.example/share";
#elif UNITY_IOS
        appLinkUrl = "https://applink.example/share";
#endif

        if (appLinkUrl.IsNullOrEmpty()) {
            Logger.LogError($"[UserData+Facebook]Not supported on this platform - {Application.platform}");
            onFinish(false);
            return;
        }

        var link = new Uri(appLinkUrl);
        var photo = new Uri("file://" + path);

        //shareLink -> Launches a native Share Dialog, available iOS and Android
        Facebook.Unity.FB.ShareLink(link, screenshotName, message, photo, (IShareResult shareResult) => {
            TouchController.Instance.ReleasedTouch("Facebook");
            if (!String.IsNullOrEmpty(shareResult.Error)) {
                Logger.LogError("[UserData/UploadingScreenToFacebook]FAILED - " + shareResult.Error);
                onFinish(false);
            } else if (shareResult.Cancelled) {
                Logger.Log("[UserData/UploadingScreenToFacebook]CANCELED");
                onFinish(false);
            } else {
                onFinish(true);
            }
        });
    }


    private void RefreshFacebook(Action<string> onFinish) {
        Logger.Log("[UserData] Query facebook informations");

        this.RefreshFacebookProfile((string myFacebookId) => {
            if (!String.IsNullOrEmpty(myFacebookId)) {
                this.RefreshFacebookFriends((bool isSucessFriendInfo) => {
                    if (isSucessFriendInfo) {
                        onFinish(myFacebookId);
                    } else {
                        onFinish(myFacebookId);
                    }
                });
            } else {
                onFinish(null);
            }
        });
    }

    public static void QueryFacebookMyProfile(Action<string> onFinished) {

        if (!Facebook.Unity.FB.IsLoggedIn) {
            Logger.LogError("[UserData/RefreshFacebookProfileAndFriends]HSP is not connected to Facebook");
            onFinished?.Invoke(null);
            return;
        }

        // query facebook my profile
        var query = "/me?fields=id,name,picture&access_token=" + FacebookAccessToken;

        Logger.Log($"[UserData] Query my facebook profile : {query.Substring(0, query.IndexOf("&access_token="))}");
        UserData.CallFacebookAPI(query, false, (FacebookInfo[] responseDataList, bool isSucess) => {

            if (responseDataList.IsNullOrEmpty()) {
                Logger.Log($"[UserData/RefreshFacebookProfile]response is empty");
                onFinished?.Invoke(null);
            } else {
                var info = responseDataList[0];            
                Logger.Log($"[UserData] Me: {info.Name} ({info.FacebookID}) - {info.ImageUrl}");
                onFinished?.Invoke(info.FacebookID);
            }
        });        
    }
    private void RefreshFacebookProfile(Action<string> onFinishRefresh) {

        if (!Facebook.Unity.FB.IsLoggedIn) {
            Logger.LogError("[UserData/RefreshFacebookProfileAndFriends]HSP is not connected to Facebook");
            onFinishRefresh(null);
            return;
        }

        // query facebook my profile
        var query = "/me?fields=id,name,picture&access_token=" + FacebookAccessToken;

        Logger.Log($"[UserData] Query my facebook profile : {query.Substring(0, query.IndexOf("&access_token="))}");
        UserData.CallFacebookAPI(query, false, (FacebookInfo[] responseDataList, bool isSucess) => {

            if (responseDataList.IsNullOrEmpty()) {
                Logger.Log($"[UserData/RefreshFacebookProfile]response is empty");
                onFinishRefresh?.Invoke(null);
            } else {
                var info = responseDataList[0];
                this.facebookInfoes.RemoveAll((i) => String.Equals(i.FacebookID, info.FacebookID));
                this.facebookInfoes.Add(info);

                Logger.Log($"[UserData] Me: {info.Name} ({info.FacebookID}) - {info.ImageUrl}");
                onFinishRefresh?.Invoke(info.FacebookID);
            }
        });
    }



    private void RefreshFacebookFriends(Action<bool> onFinishRefresh) {
        if (!Facebook.Unity.FB.IsLoggedIn) {
            Logger.LogError("[UserData/RefreshFacebookFriends]HSP is not connected to Facebook");
            onFinishRefresh(false);
            return;
        }

        var query = "/me/friends?fields=id,name,picture&limit=5000&access_token=" + FacebookAccessToken;

        Logger.Log($"[UserData] Query facebook friends : {query.Substring(0, query.IndexOf("&access_token="))}");

        CallFacebookAPI(query, true, (FacebookInfo[] responseDataList, bool isSuccess) => { 
            this.facebookInfoes.RemoveAll(i => !String.Equals(i.UserID, HSPController.Platform.UserID));
            
            var count = responseDataList.Count();
            ObservableNetworkClient.Instance.SendFBAppEvent("Facebook Friends Count", null, null, AppEventParam.New("Count", count));

            if (count==0)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with no friends", null);
            }
            else if (1<=count && count <= 3)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with 1`3 friends", null);
            }
            else if(4<=count && count <= 7)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with 4-7 friends", null);
            }
            else
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with more friends than 8", null);
            }
            
            if (responseDataList.IsNullOrEmpty()) {
                Logger.LogError("[UserData/RefreshFacebookFriends]response is empty");
                onFinishRefresh(isSuccess);
            } else {
                foreach (var responseData in responseDataList) {
                    this.facebookInfoes.RemoveAll((i) => String.Equals(i.FacebookID, responseData.FacebookID));
                    this.facebookInfoes.Add(responseData);
                    Logger.Log($"[UserData/Friend] {responseData.Name} ({responseData.FacebookID}) : {responseData.ImageUrl}");
                }
                onFinishRefresh?.Invoke(isSuccess);
            }
        });
    }

    public void InvitableFriends(System.Action<List<FacebookInfo>> onFinishRefresh) {
        var query = "/me/invitable_friends?fields=id,name,picture&limit=5000&access_token=" + FacebookAccessToken;

        CallFacebookAPI(query, true, (FacebookInfo[] responseDataList, bool isSuccess) => { 
            if (responseDataList.IsNullOrEmpty()) {
                onFinishRefresh(null);
            } else {
                onFinishRefresh(responseDataList.OfType<FacebookInfo>().ToList());
            }            
        });
    }
    
    public void RefreshFacebookFriendsTest(System.Action<bool> onFinishRefresh) {
        this.TestCallFacebookUserFriendsAPI((FacebookInfo[] responseDataList, bool isSuccess) => {
            this.facebookInfoes.RemoveAll(i => !String.Equals(i.UserID, HSPController.Platform.UserID));

            var count = responseDataList.Count(); 
            ObservableNetworkClient.Instance.SendFBAppEvent("Facebook Friends Count", null, null, AppEventParam.New("Count", count));

            if (count==0)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with no friends", null);
            }
            else if (1<=count && count <= 3)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with 1`3 friends", null);
            }
            else if(4<=count && count <= 7)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with 4-7 friends", null);
            }
            else
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_User with more friends than 8", null);
            }
            
            if (responseDataList.IsNullOrEmpty()) {
                Logger.LogError("[UserData/RefreshFacebookFriends]response is empty");
                onFinishRefresh(isSuccess);
            } else {
                foreach (var responseData in responseDataList) {
                    this.facebookInfoes.RemoveAll((i) => String.Equals(i.FacebookID, responseData.FacebookID));
                    this.facebookInfoes.Add(responseData);
                    Logger.Log($"[UserData/Friend] {responseData.Name} ({responseData.FacebookID}) : {responseData.ImageUrl}");
                }
                onFinishRefresh?.Invoke(isSuccess);
            }
        });
    }

    public void TestCallFacebookUserFriendsAPI(Action<FacebookInfo[], bool> onFinish) {
        string apiResult = Resources.Load<TextAsset>("TestFBFriendsList").text;
        var friendsList = new List<FacebookInfo>();
        try {
            Dictionary<string, object> dic = Json.Deserialize(apiResult) as Dictionary<string, object>;
            var rawData = Json.Deserialize(apiResult);
            Logger.LogError("Deserialize : " + rawData.ToString());
            Logger.LogError("apiResult : " + apiResult);
            Logger.LogError($"[UserData] : {dic.Count}");

            List<object> responseDataList = null;
            responseDataList = dic["data"] as List<object>;

            if (responseDataList.IsNullOrEmpty()) {
                onFinish(new FacebookInfo[0], true);
                return;
            }

            foreach (var item in responseDataList) {
                FacebookInfo FBFriendInfo = new FacebookInfo();
                var p = item as Dictionary<string, object>;                
                FBFriendInfo.FacebookID = p["id"] as string;
                FBFriendInfo.Name = p["name"] as string;

                var picture = p["picture"] as Dictionary<string, object>;
                var data = picture["data"] as Dictionary<string, object>;
                if (!(bool)data["is_silhouette"]) {
                    FBFriendInfo.ImageUrl = data["url"] as string;
                }

                friendsList.Add(FBFriendInfo);
            }

        } catch {
            Logger.LogError("[UserData/RefreshFacebookFriends]JSON PARSING ERROR - " + apiResult);
            onFinish(friendsList.ToArray(), false);
            return;
        }

        onFinish(friendsList.ToArray(), true);
    }

    private static void CallFacebookAPI(string query, bool isRootObjectArray, Action<FacebookInfo[], bool> onFinish) {

        Facebook.Unity.FB.API(query, Facebook.Unity.HttpMethod.GET, (IGraphResult apiResult) => {

            if (!string.IsNullOrEmpty(apiResult.Error)) {
                Logger.LogError("[UserData/RefreshFacebookFriends]FAILED - " + apiResult.Error);
                onFinish(new FacebookInfo[0], false);
                return;
            }

            var friendsList = new List<FacebookInfo>();

            try {
                Dictionary<string, object> dic = Json.Deserialize(apiResult.RawResult) as Dictionary<string, object>;
                var rawData = Json.Deserialize(apiResult.RawResult);

                Logger.Log($"[UserData] FacebookAPI ({dic.Count}): {apiResult.RawResult}");

                List<object> responseDataList = null;
                if (isRootObjectArray) {
                    responseDataList = dic["data"] as List<object>;
                    if (responseDataList.IsNullOrEmpty()) {
                        onFinish(new FacebookInfo[0], true);
                        return;
                    }
                }
                else {
                    responseDataList = new List<object>();
                    responseDataList.Add(dic);
                }

                foreach (var item in responseDataList) {
                    FacebookInfo FBFriendInfo = new FacebookInfo();
                    var p = item as Dictionary<string, object>;

                    FBFriendInfo.FacebookID = p["id"] as string;
                    FBFriendInfo.Name = p["name"] as string;

                    var picture = p["picture"] as Dictionary<string, object>;
                    var data = picture["data"] as Dictionary<string, object>;

                    if (!(bool)data["is_silhouette"]) {
                        FBFriendInfo.ImageUrl = data["url"] as string;
                    }

                    friendsList.Add(FBFriendInfo);
                }

            }
            catch {
                Logger.LogError("[UserData/RefreshFacebookFriends]JSON PARSING ERROR - " + apiResult.RawResult);
                onFinish(friendsList.ToArray(), false);
                return;
            }

            onFinish(friendsList.ToArray(), true);
        });
    }

    #region Busyboxes
    private bool ShowWarningPopupIfOffline(System.Action onOk) {

        if (ObservableNetworkClient.IsNetworkOffline) {
            TouchController.Instance.ReleasedTouch("Facebook");

            System.Action asyncCallback = () => {
                DelegationWorker.CreateReservedJob(0.25f, () => {
                    onOk();
                });
            };

            PopupManager.Instance.OpenSystemPopup(
                Localization.Get("offline_not_support_contents"),asyncCallback, asyncCallback);

            return true;
        }

        return false;
    }

    #endregion


    #region Reserve Equip Boosters
    private HashSet<ItemId> _equippedBoosterItems = new HashSet<ItemId>();

    public bool IsEquippedBooster(ItemId boosterItemId)
    {
        return _equippedBoosterItems.Contains(boosterItemId);
    }

    public void ClearEquippedBoosters()
    {
        _equippedBoosterItems.Clear();
    }
    public void EquipBoosters(IEnumerable<ItemId> boosterItemIds)
    {
        foreach (var boosterItemId in boosterItemIds)
        {
            _equippedBoosterItems.Add(boosterItemId);
        }
    }
    #endregion



    public enum ReviewState {
        None = 0,
        Next = 1,
        Completed
    }
    ReviewState _reviewState;
    public ReviewState reviewState => _reviewState;

    public void ReserveOpenUserReviewRequest() {
        this.prefsKey = $"GoodReview_{HSPController.Platform.UserID}";
        this._reviewState = (ReviewState)MomoPrefs.GetInt(prefsKey, 0);
    }

    public bool OpenUserReviewRequestPopupIfNeeds(bool isFirst, System.Action onClosed = null) {
        if (this.reviewState == ReviewState.Completed) return false;
        if (isFirst && this.reviewState!=ReviewState.None) return false;

        PopupManager.Instance.OpenPopup<GoodReviewPopupController>("GoodReviewPopup", reviewPopup => {
            reviewPopup.OnGoodAction = MoveToStoreForReview;
            reviewPopup.OnBadAction = MoveToServiceCenter;
            reviewPopup.OnNextAction = SelectedNextTime;
        }, onClosed: () => {
            onClosed?.Invoke();
        }
        , path: Momo.ConstantValues.Path.POPUP_ABSOLUTE_RESOURCE_PATH);

        return true;
    }

    private async void MoveToStoreForReview() {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) return;
        if (!HSPController.IsLoggedIn) {
            Logger.LogError($"[{nameof(UserData)}+UserReview]It needs to login to HSP");
            return;
        }

        ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_GoodReview - GOOD", null);
        SaveReviewState(ReviewState.Completed);

        Application.OpenURL(GlobalSetting.Instance.review_url);
        await Task.Delay(1000);

        ShowThankyouPopup();
    }

    void MoveToServiceCenter() {
        if (string.IsNullOrEmpty(GlobalSetting.Instance.support_url)) {
            PopupManager.Instance.OpenSystemPopup(Localization.Get("popup_offline_notice_2"), null, null);
            return;
        }

        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
            return;
        }

        if (!HSPController.IsLoggedIn) {
            Logger.LogError($"[{nameof(UserData)}+UserReview]It needs to login to HSP");
            return;
        }

        ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_GoodReview - BAD", null);
        SaveReviewState(ReviewState.Completed);

        Toast.Gamebase.GamebaseAsync.Webview.OpenWebview(GlobalSetting.Instance.support_url, ShowGiveUsQuestionPopup);
    }
    void SelectedNextTime() {
        ObservableNetworkClient.Instance.SendFBAppEvent("COHORT_GoodReview - NEXT", null);
        SaveReviewState(ReviewState.Next);
    }

    void ShowGiveUsQuestionPopup() {
        PopupManager.Instance.OpenSystemPopup(Localization.Get("popup_review_des_1"), null, null);
    }

    void ShowThankyouPopup() {        
        PopupManager.Instance.OpenSystemPopup(Localization.Get("popup_review_des_2"), null, null);
    }

    void SaveReviewState(ReviewState state) {
        _reviewState = state;
        MomoPrefs.SetInt(prefsKey, (int)state);
    }

    private string prefsKey;
}
