/*
 * Fills a scroll-view grid with ranking rows. The rows come either from friend scores supplied by
 * the caller or from a generated table that mixes the user's score with ten locally named
 * characters. Both paths run in the same order: refresh the connect/invite button, destroy the old
 * rows, reset the scroll offset, clone the row template once per entry, hook a rank-label
 * comparator onto the grid, fill each row, then call Reposition so the grid orders rows by rank.
 * SetFakeRanking also shows or hides the Facebook button, which resizes the scroll clip region and
 * touch area. OnFaceBook either invites friends or opens the login popup, depending on login state
 * and the invite lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Facebook.Unity;
using DorroRa;
using DorroRa.Network;
using UnityEngine;

public class FacebookRankingUI : MonoBehaviour
{
    /// <summary>
    /// Row data for one real friend entry; the defaults (empty strings, zero score and rank, no
    /// heart sending) stay in place for any field the network constructor does not reach.
    /// </summary>
    public class FriendScoreInfo
    {
        public string HspNo = string.Empty;
        public string Name = string.Empty;
        public string ImageUrl = string.Empty;
        public int Score = 0;
        public int RankFromServer = 0;
        public int TransportID = Convert.ToInt32(ItemId.TransportEmpty);
        public bool EnableSendingHeart = false;

        public FriendScoreInfo() { }

        /// <summary>
        /// Only HspNo is always copied; name, image, score, rank, transport and heart flag are
        /// filled only when user data is available and the local friend lookup by HspNo succeeds,
        /// otherwise the early return leaves the defaults.
        /// </summary>
        public FriendScoreInfo(DorroRa.Data.StageScoreRanking networkInfo)
        {
            HspNo = networkInfo.userID;

            if (UserManager.IsAvailableUserData)
            {
                var daoFriendInfo = Singleton<UserManager>.Instance.userData.FacebookFriend(HspNo);
                if (null == daoFriendInfo)
                    return;

                Name = daoFriendInfo.Name;
                ImageUrl = daoFriendInfo.ImageUrl;
                Score = networkInfo.score;
                RankFromServer = networkInfo.ranking;
                TransportID = networkInfo.transportID;
                // The server reports whether a heart was already gifted, so the flag is inverted:
                // an already-gifted friend gets EnableSendingHeart false.
                EnableSendingHeart = !networkInfo.alreadyGiftHeart;
            }
        }
    }

    public Color UserFontColor;
    public Color RankFontColor = new Color(0.26666668f, 0.8156863f, 1f);
    public Color NameFontColor = new Color(0.45777777f, 0.4745098f, 1f);
    public GameObject FacebookButtonGroup;
    public UISprite FacebookRewardIcon;
    public UILabel FacebookButtonLabel;
    public FacebookFriendSlot RankerUI;
    public UIGrid ScrollViewAnchor;
    public UIPanel ScrollViewPanel;
    public BoxCollider TouchCollider;
    public UIWidget TouchRegionWidget;
    private int userTransportID = Convert.ToInt32(ItemId.TransportEmpty);

    public int UserTransportID
    {
        get { return userTransportID; }
        set { userTransportID = value; }
    }

    /// <summary>
    /// Size of the generated score table besides the user, and the number of friendNN names and
    /// icons that SetFakeRanking draws from.
    /// </summary>
    static readonly int maxCountOfMomoFriends = 10;
    static readonly string friendIconResourcePath = "Textures/MomoFriendIcon";
    /// <summary>
    /// Set by LockToInviteButton; while true and the player is not Facebook-logged-in, OnFaceBook
    /// shows the not-available popup instead of the login popup.
    /// </summary>
    private bool lockedInviteButton;

    /// <summary>
    /// Requires a non-null array, a Facebook login and available user data; failing any of them
    /// hides the whole component. Rows are filled in array order and get their rank text from
    /// RankFromServer, so the comparator registered before Reposition orders them by server rank.
    /// </summary>
    public void SetFacebookFriendsRanking(FriendScoreInfo[] friendInfoArray)
    {
        if (null == friendInfoArray ||
            false == HSPController.Platform.IsLoggedIn(LoginType.Facebook) ||
            false == UserManager.IsAvailableUserData)
        {
            Logger.LogError.Invoke("[FacebookRankingUI]Not Available on offline or no facebook connection");
            gameObject.SetActive(false);
            return;
        }

        SetFacebookButtonIcon();
        RemovePreviousRankers();
        ResetScrollViewOffset();

        AttachNewRanker(friendInfoArray.Length);
        SetSortingMethod();

        var copiedInfoList = new List<FriendScoreInfo>();
        if (friendInfoArray.Length > 0)
            copiedInfoList.AddRange(friendInfoArray);

        int rankerCount = copiedInfoList.Count;
        // The grid children are exactly the rows just attached, one per array entry, because
        // RemovePreviousRankers destroyed the old ones immediately; index i therefore pairs array
        // entry i with the i-th clone.
        var slotTransformList = ScrollViewAnchor.GetChildList();
        for (int i = 0; i < rankerCount; ++i)
        {
            var rankerData = copiedInfoList[i];
            var rankerObject = slotTransformList[i].GetComponent<FacebookFriendSlot>();

            // 랭킹 등록 이후, binding init
            rankerObject.FacebookRankingObject.RankLabel.text = rankerData.RankFromServer.ToString();
            rankerObject.FacebookRankingObject.NameLabel.text = rankerData.Name;
            rankerObject.FacebookRankingObject.ScoreLabel.text = rankerData.Score.ToString();

            // The row whose HspNo equals the logged-in platform user ID is the player's own row:
            // it takes UserFontColor and has its heart button hidden.
            if (string.Equals(HSPController.Platform.UserID, rankerData.HspNo))
            {
                rankerObject.FacebookRankingObject.RankLabel.color = UserFontColor;
                rankerObject.FacebookRankingObject.NameLabel.color = UserFontColor;
                rankerObject.FacebookRankingObject.ScoreLabel.color = UserFontColor;
                rankerObject.FacebookRankingObject.HeartSendingButton.gameObject.SetActive(false);
            }

            // 페이스북으로부터 친구 얼굴 이미지 가져와서 붙이기
            rankerObject.LoadFaceImageFromWeb(rankerData.ImageUrl);

            // 하트 보내기 버튼 이벤트 등록 - HspNo
            rankerObject.SetHeartSendingButton(rankerData.EnableSendingHeart, rankerData.HspNo);
            
            //랭킹에 TransportID 적용
            if (rankerData.TransportID > 0 && rankerData.TransportID != 140000) 
                rankerObject.SetTransportIcon(rankerData.TransportID);
        }

        // Triggers the grid sort, which uses the comparator from SetSortingMethod to order rows by
        // the numeric rank label.
        ScrollViewAnchor.Reposition();
    }

    /// <summary>
    /// Builds a ranking from ten random scores around baseScore plus userScore. The button
    /// visibility is chosen first: hidden when Facebook-logged-in, shown when only HSP-logged-in,
    /// hidden when not logged in at all.
    /// </summary>
    public void SetFakeRanking(int userScore, int baseScore)
    {
        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            // facebook button 숨기기
            HideFacebookButton();
        }
        else if (HSPController.IsLoggedIn)
        {
            ShowFacebookButton();
        }
        else
        {
            HideFacebookButton();
        }

        SetFacebookButtonIcon();
        RemovePreviousRankers();
        ResetScrollViewOffset();

        var momoFriendScoreTable = ScoresWithMomoFriends(userScore, baseScore);

        // The table holds eleven scores sorted high to low, but only ten rows are shown unless the
        // user's score is the lowest and positive. Example: scores 1150…820 with user 700 gives
        // eleven rows, so the user appears last; with user 1000 only ten rows appear and the
        // lowest generated score is dropped.
        int rankerCount = maxCountOfMomoFriends;
        if (userScore == momoFriendScoreTable[momoFriendScoreTable.Length - 1] &&
            userScore > 0)
            ++rankerCount;

        AttachNewRanker(rankerCount);

        var friendNameList = new List<string>();
        for (int i = 0; i < maxCountOfMomoFriends; ++i)
            friendNameList.Add(string.Format("friend{0:00}", (i + 1)));

        // Shuffling randomizes which character name and icon lands on which score each time the
        // ranking is built.
        friendNameList.Shuffle();

        SetSortingMethod();

        // Guards against ties: if a generated score equals userScore, only the first matching row,
        // which is the highest placed, becomes the user's row.
        bool matched = false;
        var friendListQueue = new Queue<string>(friendNameList);

        var slotTransformList = ScrollViewAnchor.GetChildList();
        int scoreTableLength = slotTransformList.Count;
        for (int i = 0; i < scoreTableLength; ++i)
        {
            var rankerObject = slotTransformList[i].GetComponent<FacebookFriendSlot>();
            rankerObject.FacebookRankingObject.RankLabel.text = (i + 1).ToString();
            rankerObject.FacebookRankingObject.ScoreLabel.text = momoFriendScoreTable[i].ToString();
            rankerObject.FacebookRankingObject.HeartSendingButton.gameObject.SetActive(false);

            if (userScore == momoFriendScoreTable[i] &&
                false == matched)
            {
                matched = true;
                // A zero user score still consumes the match, but the row keeps no name or face,
                // and no character is dequeued for it.
                if (0 == userScore)
                    continue;

                rankerObject.FacebookRankingObject.NameLabel.text = Momo.Localization.Get("common_words_me");
                rankerObject.SetFaceImageToDefault();

                if (UserTransportID > 0 && UserTransportID != 140000)
                    rankerObject.SetTransportIcon(UserTransportID);

                rankerObject.FacebookRankingObject.RankLabel.color = UserFontColor;
                rankerObject.FacebookRankingObject.NameLabel.color = UserFontColor;
                rankerObject.FacebookRankingObject.ScoreLabel.color = UserFontColor;
                continue;
            }

            // At most ten rows need a character and the queue holds ten names, since the user's
            // row and the eleventh row never both take a name from it.
            string friendName = friendListQueue.Dequeue();
            string mappedName = MatchedFriendNameWithSprite(friendName);
            rankerObject.FacebookRankingObject.NameLabel.text = mappedName;
            // The icon texture is loaded from Resources under Textures/MomoFriendIcon using the
            // unmapped friendNN name, while the label shows the localized name.
            rankerObject.MomoFriendFace.mainTexture = Resources.Load<Texture>(friendIconResourcePath + "/" + friendName);
            rankerObject.FacebookRankingObject.RankLabel.color = RankFontColor;
            rankerObject.FacebookRankingObject.NameLabel.color = NameFontColor;
            rankerObject.FacebookRankingObject.ScoreLabel.color = NameFontColor;

            rankerObject.SetRandomTransportIcon();
        }

        ScrollViewAnchor.Reposition();
    }

    /// <summary>
    /// Checks run in order: the offline popup, then the HSP login; only after both pass does the
    /// Facebook state decide between sending an invite, which ignores its result, and opening the
    /// login popup.
    /// </summary>
    public async void OnFaceBook()
    {
        if (DorroRa.Network.ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
            return;

        if (false == HSPController.IsLoggedIn)
        {
            Logger.LogError.Invoke("[FacebookRankingUI/OnFaceBook]HSP not logged in");
            return;
        }

        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            Singleton<UserManager>.Instance.userData.InviteFriend((isSuccess) => { });
        }
        else
        {
            if (lockedInviteButton)
            {
                ImagePopupController.ShowNotAvailableFacebookPopup();
                return;
            }

            // The current popup is closed before the Facebook login popup opens.
            PopupManager.Instance.CloseCurrentPopup();
            FacebookLoginPopupController.OpenFBLoginPopup(true, true);
        }
    }

    /// <summary>
    /// Forces the invite label and sets the lock; a later SetFacebookButtonIcon call can rewrite
    /// the label, but the lock flag stays set.
    /// </summary>
    public void LockToInviteButton()
    {
        this.lockedInviteButton = true;
        FacebookButtonLabel.text = Momo.Localization.Get("common_words_invite");
    }
    #region ScrollViewSorting
    /// <summary>
    /// Adds a comparator to the grid's onCustomSort that orders rows ascending by the integer in
    /// each RankLabel. It relies on every row's rank label already holding digits when the grid
    /// sorts.
    /// </summary>
    void SetSortingMethod()
    {
        ScrollViewAnchor.onCustomSort += (rankerA, rankerB) =>
        {
            var rankerObjectA = rankerA.GetComponent<FacebookFriendSlot>();
            var rankerObjectB = rankerB.GetComponent<FacebookFriendSlot>();
            int rankA = int.Parse(rankerObjectA.FacebookRankingObject.RankLabel.text);
            int rankB = int.Parse(rankerObjectB.FacebookRankingObject.RankLabel.text);

            if (rankA < rankB)
                return -1;

            if (rankA > rankB)
                return 1;

            return 0;
        };
    }
    #endregion ScrollViewSorting

    #region Used by Method 'SetFakeRanking'
    /// <summary>
    /// Maps a friendNN sprite name to its localized display name; any other name is logged and
    /// shown as "Unknown".
    /// </summary>
    string MatchedFriendNameWithSprite(string spriteName)
    {
        switch (spriteName)
        {
            case "friend01": return Momo.Localization.Get("momo_friend_name_pico");
            case "friend02": return Momo.Localization.Get("momo_friend_name_danma");
            case "friend03": return Momo.Localization.Get("momo_friend_name_ago");
            case "friend04": return Momo.Localization.Get("momo_friend_name_jellien");
            case "friend05": return Momo.Localization.Get("momo_friend_name_sam");
            case "friend06": return Momo.Localization.Get("momo_friend_name_moono");
            case "friend07": return Momo.Localization.Get("momo_friend_name_sam");
            case "friend08": return Momo.Localization.Get("momo_friend_name_toaster");
            case "friend09": return Momo.Localization.Get("momo_friend_name_fly");
            case "friend10": return Momo.Localization.Get("momo_friend_name_poari");
        }

        Logger.LogError.Invoke("[FacebookRankingUI]not found name - " + spriteName);
        return "Unknown";
    }

    /// <summary>
    /// Returns eleven scores sorted descending. Example: baseScore 1000 gives from 800 and to 1200,
    /// and Random.Range with ints excludes the upper bound, so each generated score is in
    /// 800..1199. userScore is then inserted and sorted with the rest.
    /// </summary>
    int[] ScoresWithMomoFriends(int userScore, int baseScore)
    {
        var scores = new List<int>();
        for (int i = 0; i < maxCountOfMomoFriends; ++i)
        {
            int from = Mathf.RoundToInt(baseScore * 0.8f);
            int to = Mathf.RoundToInt(baseScore * 1.2f);
            scores.Add(UnityEngine.Random.Range(from, to));
        }

        scores.Add(userScore);
        scores.Sort((scoreA, scoreB) =>
        {
            if (scoreA > scoreB)
                return -1;

            if (scoreA < scoreB)
                return 1;

            return 0;
        });

        return scores.ToArray();
    }
    #endregion Used by Method 'SetFakeRanking'

    #region Used by Method 'SetFacebookRanking'
    /// <summary>
    /// Destroys every child of the grid. Because DestroyImmediate removes the child at once, index
    /// 0 always refers to the next remaining child.
    /// </summary>
    void RemovePreviousRankers()
    {
        int rankerCount = ScrollViewAnchor.gameObject.transform.childCount;
        for (int i = 0; i < rankerCount; ++i)
            DestroyImmediate(ScrollViewAnchor.gameObject.transform.GetChild(0).gameObject);
    }

    /// <summary>
    /// Takes the grid's parent UIPanel, sets its local x to -50 and clears the clip offset x, so a
    /// rebuilt list starts scrolled to its beginning.
    /// </summary>
    void ResetScrollViewOffset()
    {
        var scrollView = ScrollViewAnchor.transform.parent.gameObject.GetComponent<UIPanel>();
        var localPosition = scrollView.transform.localPosition;
        localPosition.x = -50f;
        scrollView.transform.localPosition = localPosition;
        var clipOffset = scrollView.clipOffset;
        clipOffset.x = 0;
        scrollView.clipOffset = clipOffset;
    }

    /// <summary>
    /// Clones the RankerUI template rankerCount times under the grid, each suffixed with its index
    /// and placed on the GamePopup layer.
    /// </summary>
    void AttachNewRanker(int rankerCount)
    {
        for (int i = 0; i < rankerCount; ++i)
        {
            var obj = GameObject.Instantiate(RankerUI.gameObject);
            obj.name = string.Format("{0}_{1}", RankerUI.gameObject.name, i);
            obj.layer = LayerMask.NameToLayer("GamePopup");
            obj.transform.parent = ScrollViewAnchor.transform;
            // Assigning transform.parent keeps the world transform, so the local scale is reset to
            // one to undo the scaling inherited from the new parent.
            obj.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Without user data the button is hidden and nothing else changes.
    /// </summary>
    void SetFacebookButtonIcon()
    {
        if (false == UserManager.IsAvailableUserData)
        {
            HideFacebookButton();
            return;
        }

        // reward icon
        if (null != FacebookRewardIcon)
        {
            // In review state the reward icon is always hidden; otherwise it is visible only until
            // the Facebook connect reward has been accepted.
            if (DorroRa.Network.ObservableNetworkClient.IsReviewState)
                FacebookRewardIcon.gameObject.SetActive(false);
            else
            {
                bool enableProcessRewardProgress = Singleton<UserManager>.Instance.userData.AcceptedFacebookConnectReward;
                if (enableProcessRewardProgress)
                    FacebookRewardIcon.gameObject.SetActive(false);
                else
                    FacebookRewardIcon.gameObject.SetActive(true);
            }
        }

        // invite button
        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            FacebookButtonLabel.text = Momo.Localization.Get("common_words_invite");
        }
        else
        {
            FacebookButtonLabel.text = Momo.Localization.Get("title_connect_account_button");
        }
    }
    #endregion Used by Method 'SetFacebookRanking'

    #region show/hide facebook
    /// <summary>
    /// When adjustScrollView is true, the panel, clip region, touch widget and collider are
    /// narrowed to width 500 with the panel at x -50.
    /// </summary>
    void ShowFacebookButton(bool adjustScrollView = true)
    {
        if (adjustScrollView)
        {
            ScrollViewPanel.transform.localPosition = new Vector3(-50f, 0f, 0f);
            var region = ScrollViewPanel.baseClipRegion;
            region.x = 0;
            region.z = 500;
            ScrollViewPanel.baseClipRegion = region;
            TouchRegionWidget.width = 500;
            TouchCollider.size = new Vector3(500f, 150f, 1f);
        }

        FacebookButtonGroup.SetActive(true);
    }

    /// <summary>
    /// Restores the full width of 640, with the clip region centred at x 50 and the panel at the
    /// origin, before hiding the button group.
    /// </summary>
    void HideFacebookButton(bool adjustScrollView = true)
    {
        if (adjustScrollView)
        {
            var region = ScrollViewPanel.baseClipRegion;
            region.x = 50;
            region.z = 640;
            ScrollViewPanel.baseClipRegion = region;
            ScrollViewPanel.transform.localPosition = Vector3.zero;
            TouchRegionWidget.width = 640;
            TouchCollider.size = new Vector3(640f, 150f, 1f);
        }

        FacebookButtonGroup.SetActive(false);
    }
    #endregion show/hide facebook
}
