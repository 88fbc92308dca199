/*
 * Makes a list of child sprites follow a main tk2d sprite. While the component is enabled, a
 * per-frame UniRx subscription checks whether any child is active and whether the main sprite's
 * name, sorting order or playing clip differs from the cached values. When they differ, it caches
 * the new values and copies them onto the children, with sorting orders stacked above the main
 * sprite. OnEnable creates the subscription, and OnDisable disposes it and clears the cache. ON
 * and OFF toggle this object and hide every child.
 */
using System.Collections.Generic;
using Momo;
using System;
using UniRx;
using UnityEngine;

namespace DorroRa.InGame
{
    public class AttachedSprites : MonoBehaviour
    {
        public tk2dBaseSprite mainSprite;
        public tk2dSpriteAnimator mainSpriteAnimator;

        private string mainSpriteName = string.Empty;
        private int sortingOrder;
        private int spriteAniClipID;

        public List<tk2dSprite> spriteList;
        private tk2dSpriteAnimator spriteAnimator;
        private System.IDisposable disposable;

        /// <summary>
        /// Returns false while this object is inactive or no child is active. Otherwise it returns
        /// true only when the name or sorting order changed, or when the main animator is playing a
        /// default clip other than the cached one.
        /// </summary>
        private bool CheckUpdate()
        {
            if (!gameObject.activeSelf)
                return false;

            bool activeChild = false;
            foreach (var sprite in spriteList)
                activeChild |= sprite.gameObject.activeSelf;

            if (activeChild)
            {
                activeChild = mainSpriteName.CompareTo(mainSprite.GetSpriteName()) != 0 ||
                    mainSprite.SortingOrder != sortingOrder ||
                    mainSpriteAnimator != null && mainSpriteAnimator.Playing && !(mainSpriteAnimator.DefaultClipId == spriteAniClipID)
                    ;
            }

            return activeChild;
        }

        private void OnEnable()
        {
            if (disposable == null)
            {
                // Created once per enable. AddTo(this) also ties the subscription to the
                // component's lifetime.
                disposable = Observable.EveryUpdate()
                    .Where(_ => CheckUpdate())
                    .Subscribe(_ =>
                    {
                        mainSpriteName = mainSprite.GetSpriteName();
                        sortingOrder = mainSprite.SortingOrder;
                        spriteAniClipID = mainSpriteAnimator != null ? mainSpriteAnimator.DefaultClipId : 0;

                        Sync();
                    }).AddTo(this);
            }
        }

        private void OnDisable()
        {
            disposable.Dispose();
            disposable = null;
            // Clearing the cache makes the next comparison see a change whenever the main sprite's
            // name is not empty.
            mainSpriteName = string.Empty;
            sortingOrder = 0;
            spriteAniClipID = 0;
        }

        private void Sync()
        {
            if (null != spriteList)
            {
                // Starts at 1 so every child draws above the main sprite. A main order of 10 gives
                // three children the orders 11, 12 and 13.
                int i = 1;
                foreach (var sprite in spriteList)
                {
                    sprite.SetSprite(mainSpriteName);
                    sprite.SortingOrder = sortingOrder + i;
                    if (mainSpriteAnimator != null && mainSpriteAnimator.Playing)
                    {
                        // The child's animator is looked up on each sync and aligned with the main
                        // animator only while that one plays.
                        spriteAnimator = sprite.gameObject.GetComponent<tk2dSpriteAnimator>();
                        if (spriteAnimator != null)
                        {
                            spriteAnimator.PlaySync(this.mainSpriteAnimator);
                        }
                    }
                    i++;
                }
            }
        }

        public void ON()
        {
            if (gameObject.activeSelf)
                return;

            // Children start hidden, so CheckUpdate stays false until something activates one of
            // them.
            gameObject.SetActive(true);
            foreach (var sprite in spriteList)
                sprite.gameObject.SetActive(false);
        }

        public void OFF()
        {
            if (!gameObject.activeSelf)
                return;

            gameObject.SetActive(false);
            foreach (var sprite in spriteList)
                sprite.gameObject.SetActive(false);
        }
    }
}
