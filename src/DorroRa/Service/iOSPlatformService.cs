/*
 * Provides the iOS variant of the mobile platform service. It inherits the Gamebase item catalogue
 * request and defines which login types count as authenticated.
 */
using System;
using Toast.Gamebase;

namespace DorroRa.Service
{
    public class iOSPlatformService : MobilePlatformService
    {
        public iOSPlatformService() : base()
        {
        }

        protected override void InitializePlatform()
        {
            throw new NotImplementedException();
        }

        protected override bool IsAuthenticated(LoginType loginType)
        {
            // Facebook, Game Center and guest logins report authenticated without checking any
            // session. Google and any other type return false.
            switch (loginType)
            {
                case LoginType.Facebook:
                case LoginType.GameCenter:
                case LoginType.Guest:
                    return true;
            }

            return false;
        }

        public override void RegisterNotification(long remainsMSec, string msg, string id = null)
        {
            throw new NotImplementedException();
        }
        
        public override void CancelRegisteredNotification(string id = null)
        {
            throw new NotImplementedException();
        }
    }
}
