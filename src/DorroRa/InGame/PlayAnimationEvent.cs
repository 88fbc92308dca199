using System;
using UnityEngine;

namespace DorroRa.InGame {
    /// <summary>
    /// 애니매이션 콜백핸들러
    /// </summary>
    public class PlayAnimationEvent : MonoBehaviour {

        public System.Action<AnimationEvent> onEvent = null;

        /// <summary>
        /// 이벤트 날려준다.
        /// </summary>
        /// <param name="value"></param>
        public void OnEvent(AnimationEvent value) {
            // Receiver for animation events; forwards to a single handler.
            if (null != onEvent)
                onEvent(value);
        }
    }
}
