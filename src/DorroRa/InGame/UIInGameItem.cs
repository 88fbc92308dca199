/*
 * Drives one in-game item button: a count badge, a shop tag when the count is zero or below, or a
 * lock tag with a locked icon. Awake builds the animation helper and finds the tag sprites before
 * SetSortingOrder(0) layers every sprite, and enabling or disabling the object toggles the button.
 * BuySuccessEffect is a coroutine that hides the normal count tag and shows a separate badge. That
 * badge counts from 0 up to the bought amount, one body animation per step, before the normal tag
 * returns and onNext runs.
 */
namespace DorroRa.InGame
{
    using Momo;
    using System;
    using System.Collections;
    using UnityEngine;

    public class UIInGameItem : MonoBehaviour
    {
        public string iconSpriteName;
        public string iconSpriteName_Locked;
        public tk2dSprite Icon;
        public tk2dTextMesh badgeCount;
        public tk2dSprite badgeBg;
        public tk2dSprite shadow;
        public tk2dUIItem uiButton;
        public Transform LockBubblePosition;
        public GameObject CountTag;
        public GameObject ShopTag;
        public GameObject LockTag;
        private tk2dSprite shopTagIcon;
        private tk2dSprite lockTagIcon;
        public Animation bodyAnimation;
        private PlayAnimation playBodyAnimation;
        public tk2dTextMesh badgeCount_BuySuccess;
        public tk2dSprite badgeBg_BuySuccess;

        /// <summary>
        /// Runs only when started as a coroutine; the success badge shows "0" for delayTime seconds
        /// before counting starts.
        /// </summary>
        public IEnumerator BuySuccessEffect(int count, Action onNext, float delayTime = 0.5f)
        {
            if (this.CountTag != null)
            {
                this.CountTag.SetActive(false);
            }
            if (this.badgeBg_BuySuccess != null)
            {
                this.badgeBg_BuySuccess.gameObject.SetActive(true);
            }
            if (this.badgeCount_BuySuccess != null)
            {
                this.badgeCount_BuySuccess.text = "0";
            }
            yield return new WaitForSeconds(delayTime);
            // Counting starts at 1, and the completion coroutine is started on this same component
            // once the last step finishes.
            this.PlayBuySuccessAnimation(count, 1, () => base.StartCoroutine(this.BuySuccessEffectComplete(onNext)));
        }

        private IEnumerator BuySuccessEffectComplete(Action onNext)
        {
            // The one-second wait keeps the final number on screen before the normal count tag
            // replaces the success badge.
            yield return new WaitForSeconds(1f);
            if (this.CountTag != null)
            {
                this.CountTag.SetActive(true);
            }
            if (this.badgeBg_BuySuccess != null)
            {
                this.badgeBg_BuySuccess.gameObject.SetActive(false);
            }
            if (onNext != null)
            {
                onNext();
            }
        }

        /// <summary>
        /// Recursive: each finished animation writes itemCount to the badge and calls again with
        /// itemCount + 1. With count 3 the animation plays three times, showing 1, 2 and 3, and at
        /// itemCount 4 onFinished runs. If count is 0 or less, onFinished runs at once. Without an
        /// animation helper the badge stays at "0".
        /// </summary>
        private void PlayBuySuccessAnimation(int count, int itemCount, Action onFinished)
        {
            if (count < itemCount)
            {
                if (onFinished != null)
                {
                    onFinished();
                }
            }
            else if (this.playBodyAnimation != null)
            {
                this.playBodyAnimation.StopAndPlay("Anim_Ingame_BuyItem", delegate {
                    if (this.badgeCount_BuySuccess != null)
                    {
                        this.badgeCount_BuySuccess.text = itemCount.ToString();
                    }
                    this.PlayBuySuccessAnimation(count, itemCount + 1, onFinished);
                }, 0f, false);
            }
            else if (onFinished != null)
            {
                onFinished();
            }
        }

        private void Awake()
        {
            if (this.bodyAnimation != null)
            {
                this.playBodyAnimation = new PlayAnimation(this.bodyAnimation);
            }
            // The tag sprite is looked up first on the tag object itself and then among its
            // children; SetSortingOrder below needs both tag icons to be found.
            if (this.shopTagIcon == null)
            {
                this.shopTagIcon = this.ShopTag.GetComponent<tk2dSprite>();
            }
            if (this.shopTagIcon == null)
            {
                this.shopTagIcon = this.ShopTag.GetComponentInChildren<tk2dSprite>();
            }
            if (this.lockTagIcon == null)
            {
                this.lockTagIcon = this.LockTag.GetComponent<tk2dSprite>();
            }
            if (this.lockTagIcon == null)
            {
                this.lockTagIcon = this.LockTag.GetComponentInChildren<tk2dSprite>();
            }
            if (this.badgeBg_BuySuccess != null)
            {
                this.badgeBg_BuySuccess.gameObject.SetActive(false);
            }
            // Layers every sprite from base order 0.
            this.SetSortingOrder(0);
        }

        private void OnEnable()
        {
            this.EnableButton(true);
        }

        private void OnDisable()
        {
            this.EnableButton(false);
        }

        public void EnableButton(bool en)
        {
            this.uiButton.enabled = en;
        }

        public void SetClickAction(Action onClick)
        {
            // Uses +=, so each call adds another handler and earlier ones still fire.
            this.uiButton.OnClick += onClick;
        }

        public void SetItemCount(int count, bool isLock)
        {
            // LockItemButton runs first; when locked it has already hidden both tags, and the
            // count text is left as it was.
            this.LockItemButton(isLock);
            if (!isLock)
            {
                // A count of 0 or less shows the shop tag in place of the count tag, although the
                // badge text is still set.
                bool flag = count <= 0;
                this.ShopTag.SetActive(flag);
                this.CountTag.SetActive(!flag);
                this.badgeCount.text = count.ToString();
            }
        }

        public void LockItemButton(bool isLock)
        {
            this.LockTag.SetActive(isLock);
            // Locking hides both the shop and count tags, and unlocking shows both until
            // SetItemCount picks one.
            this.ShopTag.gameObject.SetActive(!isLock);
            this.CountTag.gameObject.SetActive(!isLock);
            if (isLock)
            {
                this.Icon.SetSprite(this.iconSpriteName_Locked);
            }
            else
            {
                this.Icon.SetSprite(this.iconSpriteName);
            }
        }

        public void SetSortingOrder(int startOrder)
        {
            // Each layer is startOrder plus a fixed offset. The shop and lock icons and the
            // success badge share the badge layer, and the success count shares the count layer,
            // so the success badge covers the normal one.
            this.shadow.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonShadow;
            this.Icon.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonIcon;
            this.badgeBg.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonBadge;
            this.badgeCount.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonCount;
            this.shopTagIcon.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonBadge;
            this.lockTagIcon.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonBadge;
            if (this.badgeBg_BuySuccess != null)
            {
                this.badgeBg_BuySuccess.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonBadge;
            }
            if (this.badgeCount_BuySuccess != null)
            {
                this.badgeCount_BuySuccess.SortingOrder = startOrder + ConstantValues.SpriteSortingOrder.ItemButtonCount;
            }
        }
    }
}
