/*
 * Signs in to Facebook and exposes the session to Gamebase through the adapter interface. IDPLogin
 * first makes sure the Facebook SDK is initialized and, if no session exists, logs in with read
 * permissions taken from the launching information. It then saves the access token into UserData
 * and requests the Graph "me" profile. The parsed profile is cached in the profile field, which
 * GetIDPUserID and GetIDPProfile read and IDPLogout clears. Those getters return empty or null
 * until a login has fetched the profile.
 */
using System;
using System.Collections.Generic;
using DorroRa;
using DorroRa.Service;
using Toast.Gamebase;
using UnityEngine;
using Facebook.Unity;
using Toast.Gamebase.LitJson;

namespace Toast.Gamebase.Adapter
{
    public class FacebookAdapter : AdapterBase, IAuthAdapter
    {

        /// <summary>
        /// Target of JsonMapper for the launching "additional" JSON, so the field name must match
        /// the JSON key "facebook_permission".
        /// </summary>
        public class FBPermissionsVO
        {
            public List<string> facebook_permission;
        }

        #region member fields

        /// <summary>
        /// Set only when a Graph profile request succeeds and cleared on logout, so it is null
        /// before the first successful fetch.
        /// </summary>
        private GamebaseResponse.Auth.AuthProviderProfile profile;

        #endregion

        #region properties of interfaces

        /// <summary>
        /// The full type name, "Toast.Gamebase.Adapter.FacebookAdapter", used as the domain of
        /// errors this adapter raises.
        /// </summary>
        public override string domain { get { return typeof(FacebookAdapter).ToString(); } }

        public override string version { get { return "1.5.0"; } }

        #endregion

        public void IDPLogin(Action<GamebaseError> callback)
        {
            // All login work runs from Init's callback so that no FB call is made before the SDK
            // reports initialization.
            Init(() =>
            {
                global::Logger.Log.Invoke("[FacebookAdapter] Try login to facebook");

                if (FB.IsLoggedIn == false)
                {
                    global::Logger.Log.Invoke("[FacebookAdapter] Facebook was not logged-in");
                    // The list may be null when launching has no facebook entry, and it is passed
                    // to the SDK unchanged.
                    FB.LogInWithReadPermissions(GetFBPermissions(), fbResult =>
                    {
                        // Cancellation is tested before the error text, so a cancelled result
                        // reports 3001 even if Error is also set.
                        if (fbResult.Cancelled)
                        {
                            callback(new GamebaseError(3001));
                            return;
                        }

                        if (string.IsNullOrEmpty(fbResult.Error) == false)
                        {
                            callback(new GamebaseError(3202, domain, fbResult.Error));
                            return;
                        }

                        // The token is stored before the profile request, so a later profile
                        // failure leaves it in place.
                        UserData.FacebookAccessToken = fbResult.AccessToken.TokenString;

                        GetFacebookProfile(callback);
                    });
                }
                else
                {
                    global::Logger.Log.Invoke("[FacebookAdapter] Facebook already logged-in");
                    // An existing session skips the login dialog and the token save and only
                    // refreshes the profile.
                    GetFacebookProfile(callback);
                }
            });
        }

        public void IDPLogin(Dictionary<string, object> additionalInfo, Action<GamebaseError> callback)
        {    
            callback (new GamebaseError (10, domain));
        }

        public void IDPLogout()
        {
            if (FB.IsLoggedIn == true)
            {
                // With this flag set, both the Facebook session and the cached profile are kept.
                if (MPServiceFacade.DoNotAllowFBLogout == false)
                {
                    FB.LogOut();
                    this.profile = null;
                }
            }
        }

        public string GetIDPName()
        {
            return GamebaseAuthProvider.FACEBOOK;
        }

        public string GetIDPUserID()
        {
            if (this.profile == null)
                return string.Empty;

            // The dictionary indexer throws KeyNotFoundException if the Graph response had no "id"
            // field.
            return this.profile.information["id"].ToString();
        }

        public string GetIDPAccessToken()
        {
            if (FB.IsLoggedIn == false)
            {
                return string.Empty;
            }

            // Read from the SDK's current token, not from the copy saved in UserData.
            return AccessToken.CurrentAccessToken.TokenString;
        }



        public void GetIDPAuthorizationCode(Action<string> callback)
        {
            FireNotSupportedAPI(domain, "GetIDPAuthorizationCode");

            // The callback still fires, with an empty string, so callers waiting on it are
            // released.
            callback(string.Empty);
        }

        public GamebaseResponse.Auth.AuthProviderProfile GetIDPProfile()
        {
            return this.profile;
        }

        #region private methods

        private void Init(Action onInitCompleted)
        {
            // When the SDK is already initialized, the continuation runs synchronously; otherwise
            // it runs from FB.Init's completion callback.
            if (FB.IsInitialized == true)
            {
                onInitCompleted();
                return;
            }

            FB.Init(() =>
            {
                onInitCompleted();
                return;
            }, null);
        }

        private List<string> GetFBPermissions()
        {
            GamebaseResponse.Launching.LaunchingInfo loadLaunchingInformationResult = Gamebase.Launching.GetLaunchingInformations ();
            var idpInfo = loadLaunchingInformationResult.launching.app.idP;

            bool hasFacebookInfo = idpInfo.ContainsKey(GetIDPName());

            GamebaseLog.Debug(string.Format("hasFacebookInfo:{0}", hasFacebookInfo), this);
            if (hasFacebookInfo)
            {
                List<string> fbPermissions;
                // For example, {"facebook_permission":["public_profile","user_friends"]} yields
                // those two permissions.
                string jsonString = idpInfo[GetIDPName()].additional;
                if (string.IsNullOrEmpty(jsonString) == false)
                {
                    FBPermissionsVO fbPermissionObj = JsonMapper.ToObject<FBPermissionsVO>(jsonString);
                    fbPermissions = fbPermissionObj.facebook_permission;
                }
                else
                {
                    // An empty "additional" value falls back to public_profile and email.
                    fbPermissions = new List<string>();
                    fbPermissions.Add("public_profile");
                    fbPermissions.Add("email");
                }
                return fbPermissions;
            }
            // Returned when launching information has no entry under "facebook".
            return null;
        }

        private void GetFacebookProfile(System.Action<GamebaseError> callback)
        {
            FB.API("me?fields=id,name,email", HttpMethod.GET, graphResult =>
            {
                if (string.IsNullOrEmpty(graphResult.Error) == true)
                {
                    profile = new GamebaseResponse.Auth.AuthProviderProfile();
                    // The raw Graph JSON, with id, name and email, becomes the information
                    // dictionary that GetIDPUserID reads.
                    profile.information = JsonMapper.ToObject<Dictionary<string, object>>(graphResult.RawResult);
                    GamebaseLog.Debug(string.Format("RawResult:{0}", graphResult.RawResult), this);
                }
                else
                {
                    // The failure is only logged, and profile keeps whatever value it held before.
                    GamebaseLog.Warn(string.Format("Failed to load Facebook profile. error:{0}", graphResult.Error), this);
                    callback(null);
                    return;
                }

                callback(null);
            }); ;
        }
        #endregion

    }
}
