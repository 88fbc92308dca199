/*
 * Provides WebGL platform behaviour. Facebook and guest logins count as authenticated, and
 * notification requests are refused with a logged warning.
 */
using UnityEngine;

#pragma warning disable CS1998
namespace DorroRa.Service
{
    public class WebGLPlatformService : AbstractPlatformService
    {
        public WebGLPlatformService() : base()
        {
        }

        protected override bool IsAuthenticated(LoginType loginType)
        {
            // Google, GameCenter and any other login type fall through to false.
            switch (loginType)
            {
                case LoginType.Facebook:
                case LoginType.Guest:
                    return true;
            }

            return false;
        }
        
        protected override void InitializePlatform()
        {
            Logger.Log("[HSPWebGLPlatformService] Initialized...");
        }

        public override void RegisterNotification(long remainsMSec, string msg, string id = null)
        {
            // Nothing is scheduled. Both notification methods ignore their arguments and only log
            // a warning.
            Logger.LogWarning("[WebGLPlatformService] Notification wasn't allowed on this platform...");
        }
        
        public override void CancelRegisteredNotification(string id = null)
        {
            Logger.LogWarning("[WebGLPlatformService] Notification wasn't allowed on this platform...");
        }
    }
}
