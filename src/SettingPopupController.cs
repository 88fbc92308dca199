/*
 * Settings popup that wires the sound, music, notification, help, Facebook, platform login and
 * user-id buttons to SettingUIFunctions. Initialize must run before use: it binds the UI objects,
 * starts watching the Facebook reward and stores the platform callback, and OnClosePopup undoes
 * both. Login results reach the caller through that stored callback.
 */
using UnityEngine;

using DorroRa.Data;
using DorroRa.Scene;
using Momo;
using Assets.Scripts.Momo.Network;
using Momo.MPUI;

/// <summary>
/// 설정 팝업
/// </summary>
public class SettingPopupController : PopupController
{
    public SettingUIFunctions.UIObjects UI;
    public GameObject FacebookButtonObject;
    public GameObject HelpButtonObject;
    public GameObject LanguageButtonObject;

    /// <summary>
    /// Cleared on close; login actions capture it when they start, so their callbacks still reach it after closing.
    /// </summary>
    private System.Action<DorroRa.LoginType> onSelectPlatform;

    public void Initialize(System.Action<DorroRa.LoginType> onSelect)
    {
        UI.Initialize(gameObject);
        UI.ObserveToFacebookReward();
        onSelectPlatform = onSelect;
    }

    /// <summary>
    /// Stops the observation started in Initialize before the base close.
    /// </summary>
    public override void OnClosePopup()
    {
        UI.CancelObservingToFacebookReward();
        onSelectPlatform = null;
        base.OnClosePopup();
    }

    public void OnSound()
    {
        SettingUIFunctions.ToggleSoundButton(UI.SoundButtonIcon);
    }

    public void OnBgm()
    {
        SettingUIFunctions.ToggleBgmButton(UI.BgmButtonIcon);
    }

    /// <summary>
    /// Takes the active scene once, so the loading indicator started here is finished on that same
    /// scene when the toggle's callback runs.
    /// </summary>
    public void OnNotification()
    {
        var currentScene = SceneController.Instance.ActiveSceneHandler;

        currentScene.OnStartNetworkLoading();

        SettingUIFunctions.ToggleNotiButton(UI.NotiButtonIcon, () => { currentScene.OnFinishNetworkLoading(false); });
    }

    public void OnHowToPlay()
    {
        SettingUIFunctions.OnHowToPlay();
    }

    public void OnFacebook()
    {
        // If Facebook is already logged in, a successful action reports Guest; otherwise it
        // reports Facebook. A failure reports nothing.
        var loginTypeOnSuccess = DorroRa.LoginType.Facebook;

        if (Facebook.Unity.FB.IsLoggedIn)
        {
            loginTypeOnSuccess = DorroRa.LoginType.Guest;
        }

        var onSelect = onSelectPlatform;

        SettingUIFunctions.OnFacebook(UI, isSuccess =>
        {
            if (isSuccess)
            {
                onSelect(loginTypeOnSuccess);
            }
        });
    }

    public void OnPlatformDevice()
    {
        var onSelect = onSelectPlatform;
        // Forwards whatever platform the device login picks to the callback captured when the
        // button was pressed.
        SettingUIFunctions.OnPlatformDevice(UI, selectedPlatform => { onSelect(selectedPlatform); });
    }

    public void OnHelp()
    {
        PopupManager.Instance.OpenPopup<CSPopupController>("CSPopupController", (popup) =>
        {
        });

    }

    public void OnLanguageButton()
    {
        throw new System.NotSupportedException("Language cannot be changed...");
    }

    public void OnCopyUserID()
    {
        SettingUIFunctions.OnCopyUserID();
    }
}
