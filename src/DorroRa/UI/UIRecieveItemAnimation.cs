/*
 * Shows a received item on each UIItemIcon under this object and reports back when its animation
 * signals. Bind hides the object, clears any stored callback and fills the icons; StartAnimation
 * then shows it and stores the callback that OnAnimationActionEvent calls.
 */
using DorroRa.Asset;
using UnityEngine;

namespace DorroRa.UI
{
    public class UIRecieveItemAnimation : MonoBehaviour
    {
        private System.Action onRecieveItemComplete;

        private UIItemIcon[] itemIcons;


        public void Bind(ItemId itemID, int itemCount)
        {
            Logger.Log("UIUpdateNoticeRecieveItem:Bind " + itemID + ":" + itemCount);

            // Clearing here means an event arriving before the next StartAnimation calls nothing.
            onRecieveItemComplete = null;

            SetActive(false);

            if (itemIcons == null)
            {
                // Looked up once and cached; the true flag finds icons on inactive children, since
                // the object was just hidden.
                itemIcons = this.gameObject.GetComponentsInChildren<UIItemIcon>(true);
            }
            if (itemIcons != null)
            {
                foreach (var item in itemIcons)
                {
                    item.SetItem(itemID, itemCount, 0, "X{0}");
                }
            }
        }

        public void StartAnimation(System.Action onFinished)
        {
            SetActive(true);
            onRecieveItemComplete = onFinished;
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        public void OnAnimationActionEvent(AnimationEvent param)
        {
            Logger.LogWarning("OnAnimationActionEvent " + param.stringParameter);
            // The callback is not cleared after firing, so every later event calls it again.
            if (onRecieveItemComplete != null)
            {
                onRecieveItemComplete();
            }
        }
    }

}
