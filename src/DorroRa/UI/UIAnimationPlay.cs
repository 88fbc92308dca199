/*
 * Plays the configured "appear" clip on the required Animation component, then switches to the
 * "idle" clip, through a PlayAnimation helper built in Awake. Awake turns off autoplay so nothing
 * runs until PlayAnimation_Appear is called.
 */
using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>
	/// UI 재생 시켜주는 Animation
	/// </summary>
    [RequireComponent(typeof(Animation))]
    public class UIAnimationPlay : MonoBehaviour
	{
		Animation _animation;
		public string appear = string.Empty;
		public string idle = string.Empty;

        DorroRa.InGame.PlayAnimation playAnimation = null;
        void Awake()
        {
			_animation = gameObject.GetComponent<Animation>();
			_animation.playAutomatically = false;
            playAnimation = new InGame.PlayAnimation(_animation);
        }

		/// <summary>
		/// 전용/ 등장 시킨다.
		/// </summary>
		public void PlayAnimation_Appear(System.Action onFinished = null)
		{
            // Before Awake has built the helper, the callback runs at once and no clip plays.
            if (playAnimation != null)
			    playAnimation.StopAndPlay(appear, () =>
			    {
				    // The caller's callback runs before the idle clip is started.
				    if (onFinished != null)
					    onFinished();
				    playAnimation.StopAndPlay(idle, null);
			    });
            else
            {
                if (onFinished != null)
                    onFinished();
            }
		}


	}
}
