/*
 * Holds the Toast logger project key, service zone and debug flag in an inspector-edited asset,
 * read through a static accessor.
 */
using Toast.Logger;
using UnityEngine;


namespace DorroRa
{
    public class ToastLoggerConfig : ScriptableObject
    {
        [SerializeField] private string projectKey;
        [SerializeField] private ToastServiceZone serviceZone;
        [SerializeField] private bool debugMode;

        /// <summary>
        /// Each access calls Resources.Load for an asset named ToastLoggerConfig, with no caching.
        /// The result is null if no such asset exists under a Resources folder.
        /// </summary>
        public static ToastLoggerConfig Instance => Resources.Load<ToastLoggerConfig>(nameof(ToastLoggerConfig));

        public string ProjectKey => projectKey;
        public ToastServiceZone ServiceZone => serviceZone;
        public bool DebugMode => debugMode;
    }
}
