/*
 * Drives one friend slot. The slot shows a profile face, a transport icon, and either a
 * heart-sending button (ranking view) or a friend-info button (stage view). Face images go through
 * a WebImageLoader that is looked up on the MomoFriendFace object on first use and then cached. An
 * empty URL falls back to the user's default image. Transport icons are named from an ID through a
 * format string and loaded from Resources. The heart button sends a request; on success a tween
 * plays and then hides the button, and on failure the button is restored for a retry.
 */
using Momo;
using DorroRa;
using UnityEngine;

public class FacebookFriendSlot : MonoBehaviour
{
    /// <summary>
    /// Inspector references for the ranking view. HeartBoxCollider is switched on and off apart
    /// from the button's active state, so clicks can be blocked while a heart request is pending.
    /// </summary>
    [System.Serializable]
    public class FacebookRankingObjects
    {
        public UILabel RankLabel;
        public UILabel NameLabel;
        public UILabel ScoreLabel;

        public MPUIButton HeartSendingButton;
        public BoxCollider HeartBoxCollider;
    }

    /// <summary>
    /// Inspector references for the stage view, which only needs the button that opens a friend's
    /// profile popup.
    /// </summary>
    [System.Serializable]
    public class FacebookStageObjects
    {
        public MPUIButton FriendInfoButton;
    }

    public FacebookRankingObjects FacebookRankingObject { get { return facebookRankingObject;} }
    public FacebookStageObjects FacebookStageObject { get { return facebookStageObject; } }

    /// <summary>
    /// 페이스북 프로필 사진 UITexture
    /// </summary>
    public UITexture MomoFriendFace;

    /// <summary>
    /// 페이스북 프로필 사진 임시 URL 로더
    /// </summary>
    WebImageLoader momoFriendFaceLoader;

    /// <summary>
    /// 전체 랭킹 보기
    /// </summary>
    [SerializeField]
    FacebookRankingObjects facebookRankingObject;

    /// <summary>
    /// 스테이지 보기
    /// </summary>
    [SerializeField]
    FacebookStageObjects facebookStageObject;

    public UITexture TransportIcon;

    /// <summary>
    /// Fallback chapter count for SetRandomTransportIcon when neither StageControl nor
    /// ChapterManager is available.
    /// </summary>
    static readonly int maxChapterCountOnTest = 10;

    /// <summary>
    /// Caches the loader on first call. If the WebImageLoader component or the default texture is
    /// missing, the face is left unchanged and nothing is logged.
    /// </summary>
    public void SetFaceImageToDefault()
    {
        if (null == momoFriendFaceLoader)
        {
            momoFriendFaceLoader = MomoFriendFace.gameObject.GetComponent<WebImageLoader>();
        }

        if (null != momoFriendFaceLoader)
        {
            var texture = UserManager.Instance.GetUserDefaultImage();
            if (null != texture)
            {
                Logger.LogWarning("[FacebookFriendSlot]SetFaceImageToDefault");

                momoFriendFaceLoader.SetImage(texture);
            }
        }
    }

    public void LoadFaceImageFromWeb(string imageURL)
    {
        Logger.LogWarning("[FacebookFriendSlot]LoadFaceImageFromWeb - " + imageURL);
        // A null or empty URL shows the default image instead of starting a web load.
        if (imageURL.IsNullOrEmpty())
        {
            SetFaceImageToDefault();
            return;
        }

        if (null == momoFriendFaceLoader)
        {
            momoFriendFaceLoader = MomoFriendFace.gameObject.GetComponent<WebImageLoader>();
        }

        if (null != momoFriendFaceLoader)
        {
            momoFriendFaceLoader.LoadImage(imageURL);
        }
    }

    /// <summary>
    /// Assigns the texture straight to the face, without going through the WebImageLoader.
    /// </summary>
    public void SetFaceImage(Texture textrue)
    {
        MomoFriendFace.mainTexture = textrue;
    }

    /// <summary>
    /// Uses NoneLogonTransportID as the icon ID, through the same private loader as
    /// SetTransportIcon(int).
    /// </summary>
    public void SetNoneTransportIcon()
    {
        var iconName = string.Format(SpriteNames.Transport.TransportIconFormat, StaticGameData.NoneLogonTransportID);

        SetTransportIcon(iconName);
    }

    public void SetTransportIcon(int userTransportID)
    {
        // The icon is left unchanged until user data is available.
        if (UserManager.IsAvailableUserData == false)
        {
            return;
        }

        var iconName = string.Format(SpriteNames.Transport.TransportIconFormat, userTransportID);
        if (iconName.IsNullOrEmpty())
        {
            return;
        }

        SetTransportIcon(iconName);
    }

    /// <summary>
    /// Loads the texture at TransportIconResourcePath plus the icon name. A missing resource is
    /// logged and the current icon is kept; a null TransportIcon is skipped.
    /// </summary>
    private void SetTransportIcon(string iconName)
    {
        string iconPath = ConstantValues.Path.TransportIconResourcePath + iconName;
        Texture iconTexture = Resources.Load<Texture>(iconPath);

        if (null == iconTexture)
        {
            Logger.LogError("[FacebookFriendSlot/TransportIcon]not found icon - " + iconPath);
            return;
        }

        if (null != TransportIcon)
        {
            TransportIcon.mainTexture = iconTexture;
        }
    }

    /// <summary>
    /// [Only Test] 뭉미 프렌즈 랭킹보기 UI
    /// </summary>
    public void SetRandomTransportIcon()
    {
        // The chapter count comes from StageControl's TotalChapterCount when a StageControl
        // exists. Otherwise it comes from UserManager's ZoneCount when ChapterManager exists, and
        // otherwise it is 10.
        int totalChapterCount = maxChapterCountOnTest;
        if (StageControl.instance)
        {
            totalChapterCount = StageControl.instance.TotalChapterCount;
        }
        else if (ChapterManager.Instance != null)
        {
            totalChapterCount = UserManager.Instance.ZoneCount;
        }

        // Random.Range with ints excludes the upper bound, so the grade runs from
        // NoneLogonTransportID to NoneLogonTransportID + count inclusive. The default count of 10
        // gives 11 possible IDs.
        var grade = UnityEngine.Random.Range(StaticGameData.NoneLogonTransportID,
            StaticGameData.NoneLogonTransportID
            + totalChapterCount + 1);

        var iconName = string.Format(SpriteNames.Transport.TransportIconFormat, grade);
        var iconPath = ConstantValues.Path.TransportIconResourcePath + iconName;
        var iconTexture = Resources.Load<Texture>(iconPath);

        if (null == iconTexture)
        {
            Logger.LogError("[FacebookFriendSlot/SetRandomTransportIcon]not found icon - " + iconPath);
            return;
        }

        TransportIcon.mainTexture = iconTexture;
    }

    /// <summary>
    /// 하트 발송 기능 활성화/비활성화 (버튼에 이벤트 등록해야 함)
    /// </summary>
    public void SetHeartSendingButton(bool enableSendingHeart, string userID)
    {
        // Shows the button, enables its collider and registers a click handler that captures
        // userID. The handler looks up the friend again on every click.
        if (enableSendingHeart)
        {
            facebookRankingObject.HeartBoxCollider.enabled = true;
            facebookRankingObject.HeartSendingButton.gameObject.SetActive(true);
            facebookRankingObject.HeartSendingButton.Initialized(() =>
            {
                var friend = UserManager.Instance.userData.FacebookFriend(userID);
                if (friend == null)
                {
                    Logger.LogError("[FacebookFriendSlot]unidentified friend - " + userID);
                    return;
                }

                // Ignores clicks once the button has been hidden, for example after a successful
                // send.
                if(facebookRankingObject.HeartSendingButton.gameObject.activeSelf == false)
                {
                    return;
                }

                // Shows network loading and disables the collider before the request, so the heart
                // cannot be sent twice while waiting for the result.
                DorroRa.Scene.SceneController.Instance.ActiveSceneHandler.OnStartNetworkLoading(null);
                facebookRankingObject.HeartBoxCollider.enabled = false;

                UserManager.Instance.userData.SendHeartToFriend(userID, (bool isSuccess) =>
                {
                    if (isSuccess)
                    {
                        DorroRa.Scene.SceneController.Instance.ActiveSceneHandler.OnFinishNetworkLoading(false);

                        // Reuses the slot's UIPlayTween or adds one, then plays it forward over
                        // its children. When it finishes, the button is hidden, the tween plays
                        // back and onFinished is cleared, so handlers do not pile up on later
                        // sends.
                        UIPlayTween playtween = gameObject.GetComponent<UIPlayTween>();
                        if(null == playtween)
                        {
                            playtween = gameObject.AddComponent<UIPlayTween>();
                        }
                        if (null != playtween)
                        {
                            playtween.includeChildren = true;
                            playtween.resetOnPlay = true;
                            playtween.Play(true);
                            playtween.onFinished.Add(new EventDelegate(() =>
                            {
                                facebookRankingObject.HeartSendingButton.gameObject.SetActive(false);
                                playtween.Play(false);
                                playtween.onFinished.Clear();
                            }));
                        }
                    }
                    else
                    {
                        // On failure the button and collider are restored so the player can retry.
                        facebookRankingObject.HeartSendingButton.gameObject.SetActive(true);
                        facebookRankingObject.HeartBoxCollider.enabled = true;

                        DorroRa.Scene.SceneController.Instance.ActiveSceneHandler.OnFinishNetworkLoading(false);
                    }
                });
            });
        }
        else
        {
            // Disabling only hides the button; the collider's state is left as it was.
            facebookRankingObject.HeartSendingButton.gameObject.SetActive(false);
        }
    }

    public void SetFriendInfoButton(FacebookStageUI.FriendStageInfo friendInfo)
    {
        // A null friend clears the button's onPress handlers, so a previously bound friend's popup
        // no longer opens.
        if (friendInfo == null)
        {
            facebookStageObject.FriendInfoButton.onPress.Clear();
            return;
        }

        facebookStageObject.FriendInfoButton.Initialized(delegate
        {
            // 하트 보냈던 유저인지 확인하기 위해 현재 유저가 다른 누구에게 하트를 보냈는지 최신 정보를 가져온다.
            NetworkHandler.Instance.RequestAlreadySendHeart(
                _ =>
                {
                    // Runs after the latest sent-heart data has been fetched. The friend is looked
                    // up by HspNo, and if no match is found no popup opens.
                    var facebookInfo = UserManager.Instance.userData.FacebookFriend(friendInfo.HspNo);

                    if (facebookInfo != null)
                    {
                        PopupManager.Instance.OpenPopup<ProfilePopupController>("ProfilePopupController", popup =>
                         {
                             // The heart option is offered only when HeartSend is false. The
                             // slot's current face texture is passed along so the popup can show
                             // the same image.
                             popup.BindDefaultInfoes(facebookInfo.UserID,
                                 facebookInfo.Name,
                                 facebookInfo.ImageUrl,
                                 facebookInfo.StageNo,
                                 !facebookInfo.HeartSend,
                                 (int)facebookInfo.TransportId,
                                 MomoFriendFace.mainTexture);
                         },
                         path: "Prefabs/UI/Popup/"
                         );
                    }
                });
        });
    }
}
