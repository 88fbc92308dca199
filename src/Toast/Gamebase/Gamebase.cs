using LitJson;

using UnityEngine;

using Toast.Gamebase.Adapter;
using Toast.Gamebase.Network;
using Toast.Gamebase.Internal;
using Toast.Gamebase.Internal.DeepLink;
using Toast.Gamebase.Internal.Option;
using Toast.Gamebase.Internal.PluginHandler;
using Toast.Gamebase.Internal.Promotion;
using Toast.Gamebase.Push;
using Toast.Gamebase.Tracking;
using Toast.Gamebase.Agent;
using Toast.Gamebase.Internal.Migration;
using Toast.Gamebase.Internal.Monitoring;
using Toast.Gamebase.Internal.Instrumentation;
using Toast.Gamebase.Internal.Tracking.Gamelog;
using Toast.Gamebase.GSLB;
using Toast.Gamebase.Analytics;
using Toast.Gamebase.ServerPush;
using Toast.Gamebase.RetryQueue;

namespace Toast.Gamebase
{
    /// <summary>
    /// Provides the proprietary value that indicates the device screen orientation.
    /// </summary>
    public class GamebaseScreenOrientation
    {
        /// <summary>
        /// The orientation is unspecified.
        /// </summary>
        public const int UNSPECIFIED = 0;

        /// <summary>
        /// Screen is in portrait (the home button in bottom position) which should be used on a phone.
        ///
        /// A regular tablet may not support this orientation.
        /// This orientation replaces the deprecated direction "portarit" without the 180 degrees flip.
        /// </summary>
        public const int PORTRAIT = 1;

        /// <summary>
        /// Screen is in landscape which should be used on a tablet.
        /// 
        /// A phone may not support this orientation.
        /// This corresponds to the deprecated direction "landscape".
        /// </summary>
        public const int LANDSCAPE = 4;

        /// <summary>
        /// Screen is in landscape with the home button on the right.
        /// 
        /// A regular phone may support this orientation.
        /// This corresponds to the deprecated direction "landscape".
        /// </summary>
        public const int LANDSCAPE_RIGHT = 4;

        /// <summary>
        /// Screen is in landscape with the 180 degrees flip.
        /// </summary>
        public const int LANDSCAPE_REVERSE = 8;

        /// <summary>
        /// Screen is in landscape with the home button on the left.
        /// 
        /// A regular phone may support this orientation.
        /// This corresponds to the deprecated direction "landscape" with the 180 degrees flip.
        /// </summary>
        public const int LANDSCAPE_LEFT = 8;
    }

    /// <summary>
    /// A class representing the Gamebase observer type.
    /// </summary>
    public class GamebaseObserverType
    {
        /// <summary>
        /// Observer for launching
        /// </summary>
        public const string LAUNCHING = "launching";

        /// <summary>
        /// Observer for network
        /// </summary>
        public const string NETWORK = "network";

        /// <summary>
        /// Observer for heartbeat
        /// </summary>
        public const string HEARTBEAT = "heartbeat";
    }

    /// <summary>
    /// Provider names are string keys. FacebookAdapter uses FACEBOOK to find its entry in the
    /// launching idP map, so each value must match the server's key exactly. The key can differ
    /// from the constant's name: GAMECENTER is "iosgamecenter".
    /// </summary>
    public class GamebaseAuthProvider
    {
        /// <summary>
        /// guest
        /// </summary>
        public const string GUEST = "guest";

        /// <summary>
        /// google
        /// </summary>
        public const string GOOGLE = "google";

        /// <summary>
        /// gamecenter
        /// </summary>
        public const string GAMECENTER = "iosgamecenter";

        /// <summary>
        /// facebook
        /// </summary>
        public const string FACEBOOK = "facebook";

        /// <summary>
        /// payco
        /// </summary>
        public const string PAYCO = "payco";

        /// <summary>
        /// naver
        /// </summary>
        public const string NAVER = "naver";

        /// <summary>
        /// twitter
        /// </summary>
        public const string TWITTER = "twitter";

        /// <summary>
        /// line
        /// </summary>
        public const string LINE = "line";
    }

    /// <summary>
    /// Only string constants live here. APP_KICKOUT holds the exact text "appKickout", so any
    /// comparison against it depends on that spelling and case.
    /// </summary>
    public class GamebaseServerPushType
    {
        /// <summary>
        /// Kick out
        /// </summary>
        public const string APP_KICKOUT = "appKickout";
    }
}
