/*
 * Wraps a buy button whose click handler is stored by InitializedButton and attached in OnEnable,
 * then cleared, along with the button being disabled, in OnDisable. The enable state of this
 * component therefore decides whether the button responds. A success effect is instantiated under
 * SuccessEffectRoot on first use and replayed on later calls.
 */
using System;
using UnityEngine;

namespace DorroRa.UI
{
    public class UIBuyButton : MonoBehaviour
    {
        public MPUIButton BuyButton = null;
        public MomoEffectBase SuccessEffectPrefab = null;
        public Transform SuccessEffectRoot = null;
        MomoEffectBase successEffect = null;
        EventDelegate.Callback onButtonClick = null;

        public void ClearButton()
        {
            BuyButton.onPress.Clear();
            BuyButton.isEnabled = false;
        }
        /// <summary>
        /// Setting enabled triggers OnEnable only if the component was disabled; if it is already
        /// enabled, the new callback is attached only on the next enable.
        /// </summary>
        public void InitializedButton(EventDelegate.Callback _onButtonClick)
        {
            this.onButtonClick = _onButtonClick;
            this.enabled = true;
        }

        void OnEnable()
        {
            BuyButton.isEnabled = true;
            BuyButton.Initialized(this.onButtonClick);
        }
        void OnDisable()
        {
            ClearButton();
        }

        public void PlaySuccessEffect(Action oncomplete = null)
        {
            if (successEffect == null)
            {
                // Created on the first call and reused afterwards; its transform is reset so it
                // sits exactly at the root with no offset, rotation or scaling.
                successEffect = Instantiate<MomoEffectBase>(SuccessEffectPrefab, SuccessEffectRoot);
                successEffect.transform.localPosition = Vector3.zero;
                successEffect.transform.localRotation = Quaternion.identity;
                successEffect.transform.localScale = Vector3.one;
            }

            if (successEffect != null)
            {
                successEffect.Play(oncomplete);
            }
			
        }
    }
}
