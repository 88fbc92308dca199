/*
 * Swaps a lobby button between locked and unlocked looks, can play a transition clip first, and
 * shows a tooltip for the unlock level. Awake wraps the object's Animation if there is one and
 * finds a tooltip among its children, including inactive ones. UpdateStatus animates only when the
 * state really changes, and Set switches the two child objects.
 */
using System;
using DorroRa.InGame;
using UnityEngine;

namespace DorroRa.UI
{
    public class UILobbyButton : MonoBehaviour
    {
        public GameObject UnLockObject;
        public GameObject LockObject;

        private PlayAnimation playAnimation;
        private UIInGameToolTip tooltip;
        private bool isLocked = false;
        
        private string lockAniClip = "Lobby_Button_Locked";
        private string unlockAniClip = "Lobby_Button_UnLocked";

        private void Awake()
        {
            Animation ani = this.gameObject.GetComponent<Animation>();
            if (ani != null)
            {
                playAnimation = new PlayAnimation(ani);
            }
            tooltip = this.gameObject.GetComponentInChildren<UIInGameToolTip>(true);
            // Starting unlocked means a first UpdateStatus(false) takes the no-change path and
            // plays no clip.
            Set(false);
        }

        public void ShowToolTip(int unLockLevel)
        {
            if (this.tooltip != null)
            {
                // Awake also finds inactive tooltips, so the tooltip is switched on before its
                // label is set and toggled.
                if (!tooltip.gameObject.activeSelf)
                {
                    tooltip.gameObject.SetActive(true);
                }

                tooltip.SetLabel(unLockLevel);
                tooltip.OnToggle();
            }
        }

        public void UpdateStatus(bool locked, Action onFinished = null)
        {
            // When the state is unchanged, the objects are set again without animation and
            // onFinished is not called.
            if (this.isLocked == locked)
            {
                Set(locked);
                return;
            }
            
            string anclip = locked ? lockAniClip : unlockAniClip;
            
            if (playAnimation != null && !anclip.IsNullOrEmpty())
            {
                // If this clip is already running, nothing happens here; the state is applied by
                // that run's own callback, which sets the same value.
                if (!playAnimation.IsPlaying(anclip))
                {
                    playAnimation.StopAndPlay(anclip, ()=> 
                    {
                        Set(locked);
                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    });
                }
            }
            else
            {
                Set(locked);
            }
        }

        private void Set(bool locked)
        {
            isLocked = locked;
            if (UnLockObject != null)
            {
                UnLockObject.SetActive(!locked);
            }
            if (LockObject != null)
            {
                LockObject.SetActive(locked);
            }
        }
    }
}
