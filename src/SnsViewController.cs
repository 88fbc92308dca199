/*
 * Backs the community buttons: Start fills the two labels with localized text prefixed by "[i]"
 * markup, and two handlers open the social pages. OnInviteFriends returns early when the offline
 * popup is shown or the HSP login is missing. If Facebook is already linked it invites at once;
 * otherwise it awaits the login popup and invites only when that succeeds. Both invite callbacks
 * ignore their result.
 */
using UnityEngine;
using Momo;

public class SnsViewController : MonoBehaviour
{
    [SerializeField] private UILabel lbJoinFacebook = null;
    [SerializeField] private UILabel lbfollowInstagram = null;
    
    // Use this for initialization
    void Start()
    {
        lbJoinFacebook.text = string.Format("[i]{0}", Localization.Get("popup_setting_community_facebook"));
        lbfollowInstagram.text = string.Format("[i]{0}", Localization.Get("popup_setting_community_instagram"));
    }

    public void OnFacebookGo()
    {
        SnsUrlOpener.OpenFacebookPage();
    }

    public void OnInstagramGo()
    {
        SnsUrlOpener.OpenInstagramPage();
    }

    /// <summary>
    /// async void, so the button event does not wait: control returns at the await while the login
    /// popup is open.
    /// </summary>
    public async void OnInviteFriends()
    {
        if (DorroRa.Network.ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
        {
            return;
        }
        
        if (!HSPController.IsLoggedIn)
        {
            Logger.LogError.Invoke("[SnsViewController/OnInviteFriends]HSP not logged in");
            return;
        }

        // 이미 로그인 되어있다면 팝업 없이 바로 초대
        if (HSPController.Platform.IsLoggedIn(DorroRa.LoginType.Facebook))
        {
            Singleton<UserManager>.Instance.userData.InviteFriend(isSuccess =>
            {

            });
        }
        else
        {
            // 로그인 안되어있으면 Facebook 로그인 하고 초대 
            bool result = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);
            if (result)
            {
                Singleton<UserManager>.Instance.userData.InviteFriend(isInvited =>
                {

                });
            }
        }
    }
}
