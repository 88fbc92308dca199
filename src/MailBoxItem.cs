/*
 * Renders one mailbox entry and sends the request that receives it. UpdateData picks the gift or
 * friend layout from the category of the mail type, then fills the icon, count and description,
 * and sets expireTime. The expireTime setter restarts a half-second timer that refreshes the
 * countdown label until a new time is set or the item is destroyed. OnButton checks the shared
 * MailboxController.IsMailAccepted flag and the heart cap, sends receiveMail with the stored mail
 * id and, on success, asks the lobby to refresh the mail list.
 */
using System;
using Facebook.Unity;
using Momo;
using DorroRa;
using DorroRa.DebugExtensions;
using DorroRa.Network.Contents;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using static DorroRa.Repository;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using MiniJSON;
using Name = DorroRa.Name;


public class MailboxItem : MonoBehaviour
{
    [SerializeField] private UITexture itemIcon;
    [SerializeField] private UILabel itemCount;
    [SerializeField] private FacebookFriendSlot facebookFriendSlot;
    [SerializeField] private GameObject heartSendingIcon;
    [SerializeField] private UILabel lbDesc;
    [SerializeField] private UILabel lbRewardBtn;

    [SerializeField] private UILabel lbOpenTimer;
    [SerializeField] private GameObject timerObject;

    /// <summary>
    /// Set by UpdateData. It identifies the mail in the receiveMail request.
    /// </summary>
    private Guid mailId;

    private IDisposable expireTimeCounter;
    private ReactiveProperty<DateTime?> expireTimeRx = new ReactiveProperty<DateTime?>();

    private bool isGifts = true;
    private ItemId attachedItemId = ItemId.TransportEmpty;

    /// <summary>
    /// Setting a value disposes any running interval before starting a new one, so a recycled row
    /// never keeps two timers. Null stops the timer.
    /// </summary>
    public DateTime? expireTime
    {
        get
        {
            return expireTimeRx.Value;
        }
        set
        {
            expireTimeRx.Value = value;

            if (expireTimeCounter != null)
            {
                expireTimeCounter.Dispose();
                expireTimeCounter = null;
            }

            if (value != null)
            {
                expireTimeCounter = Observable.Interval(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_ =>
                {
                    updateRemainingTime();
                });
            }
        }
    }

    private void updateRemainingTime()
    {
        if (expireTime != null)
        {
            // For example, an expiry 90 seconds ahead gives 90000 ms, which is passed to
            // ChangeTimeString for display.
            long remainingTimeMills = (long)(expireTime.Value - DateTime.Now).TotalMilliseconds;
            lbOpenTimer.text = StringHelper.ChangeTimeString(remainingTimeMills);
        }
        else
        {
            lbOpenTimer.text = string.Empty;
        }
    }

    private void OnDestroy()
    {
        if (expireTimeCounter != null)
        {
            expireTimeCounter.Dispose();
            expireTimeCounter = null;
        }
    }

    private void Start()
    {
        // The ReactiveProperty emits its current value on subscribe and on every change, so the
        // label updates at once instead of waiting for the next tick.
        expireTimeRx.Subscribe(expireTime =>
        {
            updateRemainingTime();
        });
    }

    public void UpdateData(Repository.Mail mail)
    {
        mailId = mail.id;

        // Only the Gifts category uses the gift layout. Every other category is drawn as a friend
        // mail.
        MailBoxCategory category = ((MailType)(mail.mail_type)).GetMailBoxCategory();
        if (category == MailBoxCategory.Gifts)
        {
            UpdateDataGiftType(mail);
        }
        else
        {
            UpdateDataFriendType(mail);
        }
    }

    public void UpdateDataGiftType(Repository.Mail mail)
    {
        isGifts = true;
        facebookFriendSlot.gameObject.SetActive(false);
        heartSendingIcon.gameObject.SetActive(false);

        ItemId itemType = (ItemId)(mail.item_type);
        if (itemType != ItemId.TransportEmpty)
        {
            itemIcon.gameObject.SetActive(true);
            itemCount.gameObject.SetActive(true);
            // Gift icons are drawn at size 100, while the friend layout uses 95.
            itemIcon.SetTextureByCategory(itemType, 100);
            itemCount.text = mail.item_count.ToString();
        }

        attachedItemId = itemType;
        // keep_infinite of 0 means the mail expires at expire_date. Any other value clears the
        // expiry and stops the timer.
        expireTime = mail.keep_infinite == 0 ? (DateTime?)mail.expire_date : null;

        string mailDesc = null;
        if (!String.IsNullOrEmpty(mail.msg))
        {
            // Reads an optional "mailDesc" string from the JSON in msg. If it is missing, or msg
            // is not a JSON object, the localized text for the mail type is used.
            var dic = Json.Deserialize(mail.msg) as Dictionary<string, object>;

            if ((dic?.ContainsKey("mailDesc")) == true)
            {
                mailDesc = dic["mailDesc"].ToString();
            }
        }

        if (string.IsNullOrEmpty(mailDesc))
        {
            string detailMessage = Name.MailMessageByType((MailType)mail.mail_type);
            detailMessage = SetDefaultTextColor(detailMessage);
            lbDesc.text = detailMessage;
        }
        else
        {
            string detailMessage = SetDefaultTextColor(mailDesc);
            lbDesc.text = detailMessage;
        }

        SetButtonType();
    }

    public void UpdateDataFriendType(Repository.Mail mail)
    {
        isGifts = false;
        attachedItemId = (ItemId)(mail.item_type);
        ItemId itemType = (ItemId)(mail.item_type);
        expireTime = mail.keep_infinite == 0 ? (DateTime?)mail.expire_date : null;

        // The sender id is looked up as a string in the Facebook friend data. A null result hides
        // the friend slot.
        var friendInfo = Singleton<UserManager>.Instance.userData.FacebookFriend($"{mail.from}");

        if (itemType != ItemId.TransportEmpty)
        {
            itemIcon.gameObject.SetActive(true);
            itemCount.gameObject.SetActive(true);
            itemIcon.SetTextureByCategory(itemType, 95);
            itemCount.text = mail.item_count.ToString();
        }
        else
        {
            // An invite with no item still shows a heart icon, but without a count.
            if ((MailType)mail.mail_type == MailType.INVITE_TO_GAME)
            {
                itemIcon.gameObject.SetActive(true);
                itemCount.gameObject.SetActive(false);
                itemIcon.SetTextureByCategory(ItemId.Heart, 95);
            }
            else
            {
                itemIcon.gameObject.SetActive(false);
                itemCount.gameObject.SetActive(false);
            }
        }

        if (friendInfo != null)
        {
            facebookFriendSlot.gameObject.SetActive(true);
            heartSendingIcon.gameObject.SetActive(true);
            facebookFriendSlot.LoadFaceImageFromWeb(friendInfo?.ImageUrl);
        }
        else
        {
            facebookFriendSlot.gameObject.SetActive(false);
            heartSendingIcon.gameObject.SetActive(false);
        }

        string detailMessage = Name.MailMessageByType((MailType)mail.mail_type);
        detailMessage = SetDefaultTextColor(detailMessage);
        // The localized message has {0} filled with the friend's name, or with "FRIEND" when the
        // sender is unknown.
        lbDesc.text = string.Format(detailMessage, friendInfo?.Name ?? "FRIEND");

        SetButtonType();
    }

    /// <summary>
    /// Mails with an item get the "button_ok" label and show the timer only when they expire. Mails
    /// without an item get "button_send" and always show the timer object.
    /// </summary>
    private void SetButtonType()
    {
        if (attachedItemId != ItemId.TransportEmpty)
        {
            lbRewardBtn.text = Momo.Localization.Get("button_ok");
            timerObject.SetActive(expireTime != null);
        }
        else
        {
            lbRewardBtn.text = Momo.Localization.Get("button_send");
            timerObject.gameObject.SetActive(true);
        }
    }

    public async void OnButton()
    {
        if (MailboxController.IsMailAccepted)
        {
            return;
        }

        // Refuses to receive a heart mail when the inventory already holds MAX_HEART_COUNT or more
        // hearts.
        if (attachedItemId == ItemId.Heart &&
            Momo.ConstantValues.CommonDefine.MAX_HEART_COUNT <= GameService.Inventory[ItemId.Heart].Count)
        {
            PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("popup_heartfull"));
            return;
        }

        // Set before the await and cleared after the request returns, whether or not it succeeded,
        // so taps on other rows are ignored meanwhile.
        MailboxController.IsMailAccepted = true;
        MPServiceResult result = await MPServiceFacade.Instance.Request("receiveMail", new ReceiveMail { Guid = this.mailId });
        if (result.IsSuccess)
        {
            AudioController.Play(AudioNames.Popup.Reward_Success);
            if (null != SceneController.Lobby)
            {
                SceneController.Lobby.RefreshMailList();
            }
        }
        MailboxController.IsMailAccepted = false;
    }

    /// <summary>
    /// Wraps the text in an NGUI colour tag, with a leading space inside the tag.
    /// </summary>
    private string SetDefaultTextColor(string stMsg)
    {
        return string.Format("[B34C2F] {0}[-]", stMsg);
    }
}
