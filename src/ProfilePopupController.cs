/*
 * Fills a friend profile popup with name, face image, level, vehicle and heart-button state, and
 * sends a heart to that friend. BindDefaultInfoes stores the user number that OnSendingHeart later
 * uses and spawns a vehicle model under TransportAnchor. OnClosePopup removes that model by
 * destroying the anchor's children. OnSendingHeart hides the heart icon and starts the lobby
 * loading indicator until OnHeartSendingComplete restores both.
 */
using UnityEngine;
using System;
using System.Linq;
using Momo;
using DorroRa;
using DorroRa.Scene;
using DorroRa.UI;

public class ProfilePopupController : PopupController
{
    #region Structure. 뷰 오브젝트 구조체

    [Serializable]
    public class UIObjects
    {
        public FacebookFriendSlot FriendSlot;
        public UILabel UserNameLabel;
        public UILabel LevelLabel;
        public UILabel TransportNameLabel;
        public Transform TransportAnchor;
        public GameObject TransportRootSection;
        public UISprite SendingHeartButtonIcon;
        public UIEmojiLabel buffDesc;
    }

    #endregion

    public UIObjects UIObject;
    private readonly string sendingButtonSpriteName = "btn_heart_send";
    private readonly string sendedButtonSpriteName = "btn_heart_send_dis";

    /// <summary>
    /// Set by BindDefaultInfoes and empty until then.
    /// </summary>
    private string userHspNumber = string.Empty;

    public override void OnClosePopup()
    {
        UnityExtension.DestoryChilds(UIObject.TransportAnchor.gameObject);
        base.OnClosePopup();
    }

    public void BindDefaultInfoes(string userHspNumber, string userName, string faceImageUrl, int levelCount, bool enabledHeartSending, int transportID = (int)ItemId.VehicleDefault, Texture faceTexture = null)
    {
        this.userHspNumber = userHspNumber;

        UIObject.UserNameLabel.text = userName;
        if (faceTexture != null)
            UIObject.FriendSlot.SetFaceImage(faceTexture);
        else
            UIObject.FriendSlot.LoadFaceImageFromWeb(faceImageUrl);

        // Ids of zero or below, and the default vehicle, take the no-vehicle branch and show the
        // default model.
        int id = transportID;
        // 미확보된 탈것의 경우 기본 탈것 정보가 표시됩니다(S이상 단계 포함, 180406)
        if (transportID > 0 && transportID != (int)ItemId.VehicleDefault)
        {
            UIObject.FriendSlot.SetTransportIcon(transportID);

            var transInfo = GameDataHelper.ToTransportInfo(Singleton<UserManager>.Instance.GetTransportDataByIndex(transportID));
            // An unknown id returns here, so this call sets no vehicle name, buff text, model,
            // level or heart icon.
            if (transInfo == null)
            {
                Logger.LogError("[ProfilePopupController/BindDefaultInfoes]Unknown transport - " + transportID);
                return;
            }

            UIObject.TransportNameLabel.text = $"[i]{Name.TransportName(transInfo.itemId)}";
            var list = DorroRa.Config.Game.CarTable.find(transportID);
            var info = GameDataHelper.ToTransportInfo(list);
            if (info != null)
            {
                var buff = info.buffInfos.FirstOrDefault();
                UIObject.buffDesc.Text = "[i]" + string.Format(Name.TransportSkillDesc((BuffId)buff.id), GameDataHelper.GetBuffAbilityToInt(buff));
            }
            id = transportID;
        }
        else
        {
            id = (int)ItemId.VehicleDefault;
            UIObject.FriendSlot.SetNoneTransportIcon();
            UIObject.TransportNameLabel.text = $"[i]{"popup_friend_novehicle".Get()}";
            UIObject.buffDesc.Text = string.Empty;
        }

        MomoExtension.CreateTransport(id, (tr) =>
        {
            if (tr != null)
                tr.StartPopupAnimation();
        }, UIObject.TransportAnchor);

        UIObject.LevelLabel.text = string.Format("[i]LV. {0}", levelCount);

        // 하트 전송이 가능하다면 하트 보낼 수 있는 이미지로 갱신
        if (enabledHeartSending)
        {
            // The sprite name also serves as the sent-state flag that OnSendingHeart checks.
            UIObject.SendingHeartButtonIcon.spriteName = sendingButtonSpriteName;
            UIObject.SendingHeartButtonIcon.MakePixelPerfect();
        }
        else // 이미 보냈다면 하트를 보냈다는 마크 이미지로 갱신
        {
            UIObject.SendingHeartButtonIcon.spriteName = sendedButtonSpriteName;
            UIObject.SendingHeartButtonIcon.MakePixelPerfect();
        }
    }

    public async void OnSendingHeart()
    {
        // When offline, a notice is shown and nothing is sent; a sprite already in the sent state
        // also stops here, so no second request follows a success.
        if (DorroRa.Network.ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
            return;

        //이미 보냈으면 return
        if (UIObject.SendingHeartButtonIcon.spriteName == sendedButtonSpriteName)
            return;

        SceneController.Lobby.OnStartNetworkLoading();
        UIObject.SendingHeartButtonIcon.gameObject.SetActive(false);

        // Completion arrives through OnHeartSendingComplete, which shows the icon again and ends
        // the loading indicator whether or not the send succeeded.
        await Singleton<UserManager>.Instance.userData.SendHeartToFriend(userHspNumber, OnHeartSendingComplete);
    }

    private void OnHeartSendingComplete(bool isSuccess)
    {
        UIObject.SendingHeartButtonIcon.gameObject.SetActive(true);

        // Only a success switches to the sent sprite and recentres the icon; after a failure the
        // sending sprite stays, so another attempt is possible.
        if (isSuccess)
        {
            UIObject.SendingHeartButtonIcon.spriteName = sendedButtonSpriteName;
            UIObject.SendingHeartButtonIcon.MakePixelPerfect();
            UIObject.SendingHeartButtonIcon.transform.localPosition = Vector3.zero;
        }

        SceneController.Lobby.OnFinishNetworkLoading(false);
    }
}
