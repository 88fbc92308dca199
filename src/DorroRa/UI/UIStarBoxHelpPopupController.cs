/*
 * Shows the star chest help popup with a fixed title, a localized description holding a point
 * value, and a particle effect shown only while enabled. Both the OK and close buttons close the
 * popup.
 */
using DorroRa.Service;
using UnityEngine;

namespace DorroRa.UI
{
    public class UIStarBoxHelpPopupController : PopupController
    {
        [SerializeField] private UILabel descText;
        [SerializeField] private UILabel titleText;
        [SerializeField] private MPUIButton okButton;
        [SerializeField] private MPUIButton xButton;
        
        [SerializeField] private GameObject starParticle;

        public override void _Start()
        {
            base._Start();

            // Both buttons share one handler, so closing works the same either way.
            okButton.Initialized(OnOkBtn);
            xButton.Initialized(OnOkBtn);

            if (titleText != null)
            {
                titleText.text = "STAR CHEST";
            }
        }

        /// <summary>
        /// The particle follows the popup's enabled state, so it is hidden whenever the popup is
        /// inactive.
        /// </summary>
        private void OnDisable()
        {
            if (starParticle != null)
            {
                starParticle.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (starParticle != null)
            {
                starParticle.SetActive(true);
            }
        }

        public void Bind(int point)
        {
            if (descText != null)
            {
                // The point value fills the first format placeholder of the localized text.
                descText.text = string.Format(Momo.Localization.Get("game_pop_starchest"), point);
            }
        }

        public override void OnOpen()
        {
        }

        private void OnDestroy()
        {
            okButton.onPress.Clear();
        }

        private void OnOkBtn()
        {
            OnClosePopup();
        }
    }
}
