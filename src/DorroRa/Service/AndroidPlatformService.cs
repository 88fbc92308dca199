/*
 * Adds Google Play Games sign-in to the shared mobile platform service for Android.
 * InitializePlatform configures and activates the Play Games client, after which Google
 * authentication is read through Unity's Social API and the server auth code is returned through
 * OnPostAuthenticate. Withdraw, Logout and RemoveMapping run the base operation and add a Play
 * Games sign-out to it. Local notifications are tracked by caller-supplied ids stored in
 * LocalPrefs, so a later call with the same id can cancel the earlier one.
 */
using System;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using Toast.Billing;
using Toast.Gamebase;
using Toast.Gamebase.GamebaseResponse.Purchase;
using GPGS = GooglePlayGames.PlayGamesPlatform;
using Logo;
using Newtonsoft.Json;


namespace DorroRa.Service
{
    public class AndroidPlatformService : MobilePlatformService
    {
        private string gpgsAuthCode;

        public AndroidPlatformService() : base()
        {
        }

        protected override void InitializePlatform()
        {
            // Configurate the google play games platform
            var config = new PlayGamesClientConfiguration.Builder()
                .RequestServerAuthCode(false)
                .RequestIdToken()
                .Build();

            // Initilize platform
            GPGS.InitializeInstance(config);
            GPGS.DebugLogEnabled = true;
            // Activate runs after InitializeInstance so that the configured instance becomes
            // Unity's active social platform, which is what Social.localUser in IsAuthenticated
            // reads.
            GPGS.Activate();
            
            Logger.LogFormat("[HSPServiceAndroid] GPGS initialized successfully...\n\tEnableSavedGames : {0}", config.EnableSavedGames);
        }

        protected override bool IsAuthenticated(LoginType loginType)
        {
            // Only Google is checked against a live session. Facebook and Guest count as
            // authenticated here, and any other login type, such as GameCenter, returns false.
            switch (loginType)
            {
                case LoginType.Google:
                    return Social.localUser.authenticated;

                case LoginType.Facebook:
                case LoginType.Guest:
                    return true;
            }

            return false;
        }

        protected override void OnPostAuthenticate(LoginType loginType, Action<string> onSuccess, Action<int> onFail)
        {
            if (loginType == LoginType.Google)
            {
                var gpgsClient = GPGS.Instance;
                // The code is only read from a signed-in client. A missing session and an empty
                // code both report the same error code 3201 through onFail, and either callback
                // may be null.
                if (gpgsClient.IsAuthenticated())
                {
                    var serverAuthCode = gpgsClient.GetServerAuthCode();
                    if (!string.IsNullOrEmpty(serverAuthCode))
                    {
                        Logger.Log.Invoke("[HSPServiceAndroid] Server auth-code retreived successfully");
                        onSuccess?.Invoke(serverAuthCode);
                    }
                    else
                    {
                        Logger.LogError.Invoke("[HSPServiceAndroid] Server auth-code failed...");
                        onFail?.Invoke(3201);
                    }
                }
                else
                {
                    onFail?.Invoke(3201);
                }
            }
            else
            {
                base.OnPostAuthenticate(loginType, onSuccess, onFail);
            }
        }

        public override async Task<PlatformRequestResult> Withdraw(bool gotoIntro)
        {
            // The Google state is captured before the base call is awaited, and the Play Games
            // sign-out comes only after it. The base result is returned unchanged.
            bool isLoggedIn = IsLoggedIn(LoginType.Google);
            PlatformRequestResult result = await base.Withdraw(gotoIntro);
            
            if (isLoggedIn)
            {
                GPGS.Instance.SignOut();
            }

            return result;
        }

        public override async Task<PlatformRequestResult> RemoveMapping(
            LoginType loginType, bool loginToAlternativeIDP = true)
        {
            // Only Google unmapping signs out of Play Games and adds a five-second delay before
            // the base call. Other login types go straight to the base.
            if (loginType == LoginType.Google)
            {
                // https://stackoverflow.com/questions/53092604/how-to-sign-out-when-we-are-using-google-play-games-for-unity
                Logger.Log("[AndroidPlatformService] Signing out GPGS");
                GPGS.Instance.SignOut();
                
                // SHORT WAIT WAITING FOR SIGN TO BE OUT
                await Task.Delay(5000);
            }
            
            return await base.RemoveMapping(loginType, loginToAlternativeIDP);
        }

        public override async Task<PlatformRequestResult> Logout(bool moveToIntroScene)
        {
            // As in Withdraw, the Google state is read first and the sign-out happens after the
            // base logout finishes.
            bool isLoggedIn = IsLoggedIn(LoginType.Google);
            PlatformRequestResult result = await base.Logout(moveToIntroScene);
            
            if (isLoggedIn)
            {
                GPGS.Instance.SignOut();
            }

            return result;
        }

        public override void RegisterNotification(long remainsMSec, string msg, string id = null)
        {
            // An id maps in LocalPrefs to the number returned by the last send. Registering twice
            // with the id "energy" cancels the first alarm, so only one stays pending. With a null
            // or empty id nothing is cancelled or stored, so alarms can accumulate.
            if (!string.IsNullOrEmpty(id) && LocalPrefs.Instance.HasKey(id))
            {
                var previousNotificationID = LocalPrefs.Instance.GetInt(id, 0);
                LocalNotification.CancelNotification(previousNotificationID);
                LocalPrefs.Instance.DeleteKey(id);
            }
            
            Logger.Log.Invoke($"[AndroidPlatformService.RegisterNotification] \"{msg}\" notification will be alarmed after {remainsMSec}ms");
            var sendID = LocalNotification.SendNotification(TimeSpan.FromMilliseconds(remainsMSec), 
                Application.productName, msg, Color.white, true, true, true, string.Empty, null, "default");

            if (!string.IsNullOrEmpty(id))
            {
                // The stored number is what later calls use to cancel this alarm.
                LocalPrefs.Instance.SetInt(id, sendID);
            }
        }
        
        public override void CancelRegisteredNotification(string id = null)
        {
            // All notifications are cleared whatever the id. The id branch then also cancels the
            // stored one and removes its key.
            LocalNotification.ClearNotifications();

            if (!string.IsNullOrEmpty(id) && LocalPrefs.Instance.HasKey(id))
            {
                var previousNotificationID = LocalPrefs.Instance.GetInt(id, 0);
                LocalNotification.CancelNotification(previousNotificationID);
                LocalPrefs.Instance.DeleteKey(id);
            }
        }
    }
}
