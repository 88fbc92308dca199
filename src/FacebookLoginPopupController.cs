/*
 * Opens a Facebook login popup and connects the player to Facebook, either through a fresh login
 * or by linking Facebook to an account that is already logged in. OpenFBLoginPopup turns the
 * popup's onLoggedIn callback into an awaitable result, and OpenDailyFBLogin decides whether the
 * popup appears at all.
 */
using DorroRa;
using DorroRa.Button;
using DorroRa.Network;
using DorroRa.Service;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UnityEngine;

public class FacebookLoginPopupController : PopupController
{
    public Action<bool> onLoggedIn;
    bool isConnecting = false;

    bool showLoginSuccessPopup = true;
    bool showLoginFailPopup = true;

    /// <summary>
    /// 로그인 팝업 오픈
    /// </summary>
    /// <returns>
    /// <see cref="bool"/>
    /// </returns>
    public static async Task<bool> OpenFBLoginPopup(bool showLoginSuccessPopup, bool showLoginFailPopup)
    {
        var taskCompletion = new TaskCompletionSource<bool>();
        PopupManager.Instance.OpenPopup<FacebookLoginPopupController>("FacebookLoginPopup", popup =>
        {
            // The awaited task finishes when onLoggedIn is invoked, which OnConnect does from its
            // login callback.
            popup.onLoggedIn = (isSuccess) => taskCompletion.SetResult(isSuccess);
            popup.showLoginSuccessPopup = showLoginSuccessPopup;
            popup.showLoginFailPopup = showLoginFailPopup;
        }, path: "Prefabs/UI/Popup/");

        return await taskCompletion.Task;
    }

    public static bool OpenDailyFBLogin(bool isOpenAlways = false, Action onCloseAction = null)
    {
        // Returns false without opening anything when the connection check fails, when the player
        // is already logged in with Facebook, or, unless isOpenAlways is set, when the Facebook
        // connect reward was already accepted; otherwise it returns the result of
        // SaveFBPopupPrefKey.
        if (CheckConnection() == false)
            return false;

        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
            return false;

        if (isOpenAlways)
        {
            PopupManager.Instance.OpenPopup<FacebookLoginPopupController>("FacebookLoginPopup", path: "Prefabs/UI/Popup/");
            return true;
        }

        if (UserManager.IsAvailableUserData && Singleton<UserManager>.Instance.userData.AcceptedFacebookConnectReward)
            return false;

        return SaveFBPopupPrefKey(FBPopupType.Login, onCloseAction);
    }

    public async void OnConnect()
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
            return;

        if (MPServiceFacade.Platform.HasLoginType(LoginType.Facebook))
            return;

        // isConnecting blocks repeated taps and is cleared only inside the login callback.
        if (isConnecting)
            return;

        // This popup closes before the login starts, so the outcome reaches callers only through
        // onLoggedIn.
        OnClosePopup();

        isConnecting = true;
        var isSuccess = false;
        var result = new MPServiceResult();
        // A player who is not yet logged in gets a full Facebook login, while a player who is
        // already logged in has Facebook linked through ConnectFacebook.
        if (!MPServiceFacade.Platform.IsLoggedIn())
        {
            result = await Singleton<HSPController>.Instance.Login(LoginType.Facebook, showLoginSuccessPopup, showLoginFailPopup, true, isSuccess2 =>
            {
                isSuccess = result.IsSuccess;
                isConnecting = false;
                if (onLoggedIn == null) return;
                onLoggedIn(isSuccess);
            });
            return;
        }

        result = await Singleton<HSPController>.Instance.ConnectFacebook(showLoginSuccessPopup, showLoginFailPopup, true, isSuccess2 =>
        {
            isSuccess = result.IsSuccess;
            isConnecting = false;
            if (onLoggedIn == null) return;
            onLoggedIn(isSuccess);
        });
    }
}
