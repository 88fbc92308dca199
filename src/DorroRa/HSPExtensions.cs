/*
 * Maps LoginType values to and from the provider-name strings used with Gamebase, and starts a
 * Gamebase login for a LoginType.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Toast.Gamebase;
using Toast.Gamebase.GamebaseResponse.Auth;

namespace DorroRa
{
    using Logger = Opencoding.Console.Logger;
    public static class HSPExtensions
    {
        public static LoginType GetLoginTypeFromAuthProviderName(this string providerName)
        {
            switch (providerName)
            {
                // These four strings are the exact inverse of GetAuthProviderName below.
                case "google":
                    return LoginType.Google;
                case "iosgamecenter":
                    return LoginType.GameCenter;
                case "facebook":
                    return LoginType.Facebook;
                case "guest":
                    return LoginType.Guest;
            }

            // An unknown name is only logged, not thrown, and the caller receives
            // LoginType.Unknown.
            Logger.Log($"Unknown provider name: {providerName}");

            return LoginType.Unknown;
        }

        public static string GetAuthProviderName(this LoginType loginType)
        {
            switch (loginType)
            {
                case LoginType.Google:
                    return "google";
                case LoginType.GameCenter:
                    return "iosgamecenter";
                case LoginType.Facebook:
                    return "facebook";
                case LoginType.Guest:
                    return "guest";
            }

            // Any other value, including Unknown, throws. Login below can therefore throw before
            // Gamebase is ever called.
            throw new ArgumentException($"Unsupported login type: {loginType}");
        }

        public static void Login(LoginType loginType, Action<GamebaseError> onResult = null, string authCode = null)
        {
            // A non-empty authCode switches to the parameter-map form, which sends the provider
            // name together with the authorization code.
            if (!string.IsNullOrEmpty(authCode))
            {
                var loginParameters = new Dictionary<string, object>
                {
                    { "provider_name", GetAuthProviderName(loginType) },
                    { "authorization_code", authCode }
                };

                // The token is dropped: only the error reaches onResult. With a null onResult, the
                // result is discarded.
                Gamebase.Login(loginParameters, (AuthToken token, GamebaseError result) => { onResult?.Invoke(result); });
            }
            else
            {
                Gamebase.Login(GetAuthProviderName(loginType), (AuthToken token, GamebaseError result) => { onResult?.Invoke(result); });
            }
        }

        public static void AddMapping(LoginType loginType, Action<GamebaseError, long> onResult = null, bool overwrite = false, string authCode = null)
        {
            onResult?.Invoke(new GamebaseError(10, null, null, null, null), default(long));
        }
    }
}
