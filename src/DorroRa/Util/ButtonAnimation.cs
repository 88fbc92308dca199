/*
 * Plays press and release clips on the required Animation component when it receives press and
 * click messages. A press rewinds and plays the down clip, a release goes to Idle, and a click
 * plays the up clip. Idle resets scale, then prefers the idle clip and otherwise plays up only if
 * a press was recorded.
 */
using UnityEngine;

namespace DorroRa.Util
{
    [RequireComponent(typeof(Animation))]
    public class ButtonAnimation : MonoBehaviour
    {
        private Animation _animation;

        private bool pressed = false;

        public string down = "button_clickdown";
        public string up = "button_clickup";
        public string idle = string.Empty;

        private void Awake()
        {
            _animation = gameObject.GetComponent<Animation>();
            // Autoplay is off, so no clip starts by itself before Idle picks one on enable.
            _animation.playAutomatically = false;
        }

        private void Idle()
        {
            transform.localScale = Vector3.one;

            if (_animation != null)
            {
                _animation.Rewind();

                // When an idle clip exists it wins and pressed stays true, so a release plays idle
                // rather than up.
                if (!idle.IsNullOrEmpty() && _animation.GetClip(idle) != null)
                {
                    _animation.Play(idle);
                }
                else if (pressed && !up.IsNullOrEmpty() && _animation.GetClip(up) != null)
                {
                    // Clearing the flag here limits Idle to one up clip for each recorded press.
                    pressed = false;

                    _animation.Play(up);
                }
            }
        }

        private void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                pressed = true;

                if (_animation != null && _animation.GetClip(down) != null)
                {
                    _animation.Rewind();
                    _animation.Play(down);
                }
            }
            else
            {
                Idle();
            }
        }

        /// <summary>
        /// Click plays up directly, without checking or clearing pressed.
        /// </summary>
        private void OnClick()
        {
            if (_animation != null && _animation.GetClip(up) != null)
            {
                _animation.Rewind();
                _animation.Play(up);
            }
        }

        private void OnEnable()
        {
            Idle();
        }
    }
}
