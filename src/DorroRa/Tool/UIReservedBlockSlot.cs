/*
 * A UI slot that sits on a BaseHold and shows a block sprite for a category, or hides the sprite
 * when the category is negative. SetBaseHold resets the slot through Init, links the hold, moves
 * the slot to it and shows the slot only when a hold was given. SettingSlot and ClearSlot both go
 * through SetBlock and then fire the callback registered with SetSlotAction; calling SetBlock
 * directly does not fire it.
 */
using UnityEngine;

namespace DorroRa.Tool {
    public class UIReservedBlockSlot : MonoBehaviour {
        public tk2dSprite uiSprite_BlockImage;

        BaseHold linkedHold = null;
        int currentCategory = 0;

        System.Action onChangedData = null;

        /// <summary>
        /// True only while a hold is linked and this slot's own object is active; Init or
        /// SetBaseHold(null) makes it false.
        /// </summary>
        public bool IsUsing          { get { return linkedHold != null && gameObject.activeSelf; } }
        public int Category          { get { return currentCategory; } }

        public void SettingSlot(int category) {
            SetBlock(category);
            if(onChangedData != null) {
                onChangedData();
            }
        }
        public void ClearSlot() {
            SetBlock(-1);
            if(onChangedData != null) {
                onChangedData();
            }
        }

        public void SetSlotAction(System.Action _onChangedData) {
            onChangedData = _onChangedData;
        }

        public void Init() {
            currentCategory = -1;
            uiSprite_BlockImage.gameObject.SetActive(false);
            linkedHold = null;
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }

        public void SetBaseHold(BaseHold target) {
            Init();
            linkedHold = target;
            if(target != null) {
                transform.position = target.transform.position;
            }
            SetActive(target != null);
        }

        public void SetBlock(int category) {
            currentCategory = category;
            uiSprite_BlockImage.gameObject.SetActive(category >= 0);
            if(category >= 0) {
                // The sprite suffix is one above the category, so category 0 becomes the prefix
                // followed by 1.
                uiSprite_BlockImage.SetSprite(string.Format("{0}{1}", Momo.SpriteNames.Block.BlockPrefix, category + 1));
            }
        }
    }
}
