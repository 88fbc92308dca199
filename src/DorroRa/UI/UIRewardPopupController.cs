/*
 * Shows a popup listing reward items. Bind stores the reward list and passes it straight to one
 * entry of rewardItems, picked by how many rewards there are. OnOpen re-initialises and hides
 * every entry, removes the OK button's handlers, marks the popup as opening and plays the box-open
 * sound. Once the open animation finishes, the popup clears IsOpening and wires the OK button to
 * close itself.
 */
using System;
using System.Collections.Generic;
using DorroRa;
using DorroRa.Data;
using static Logger;
using UnityEngine;

namespace DorroRa.UI
{
    public class UIRewardPopupController : PopupController
    {
        public MPUIButton okButton;
        public List<UIRewardItems> rewardItems;

        private List<Item> rewardItemInfos;
        
        public bool IsOpening;
        public string Sound_Box_Open = "SFX_UI_Box_Open";

        public void Bind(List<Item> userRewardItemList)
        {
            // The list's Count is read before anything else, so the list passed in must not be
            // null.
            Log.Invoke("UIRewardPopupController:" + userRewardItemList.Count);
            rewardItemInfos = userRewardItemList;
            SetRewardItems();
        }

        public override void OnOpen()
        {
            base.OnOpen();
            Init();

            IsOpening = true;

            AudioController.Play(Sound_Box_Open);
        }

        protected override void OnOpenAnimationFinished(string stateName)
        {
            base.OnOpenAnimationFinished(stateName);

            IsOpening = false;

            okButton.Initialized(OnClosePopup);
        }

        private void SetRewardItems(System.Action onComplete = null)
        {
            if (rewardItemInfos != null && rewardItemInfos.Count > 0)
            {
                Log.Invoke("SetRewardItems " + rewardItemInfos.Count);
                // Each entry of rewardItems is a layout for a particular number of rewards, looked
                // up by that number. For example, 3 rewards use rewardItems[3], so the list needs
                // at least count+1 entries or no layout is filled.
                if (rewardItems.Count > rewardItemInfos.Count &&
                    rewardItems[rewardItemInfos.Count] != null)
                {
                    rewardItems[rewardItemInfos.Count].SetItems(rewardItemInfos, () =>
                    {
                        Log.Invoke("SetRewardItems Event Finished");
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    });
                    return;
                }
            }

            // The callback still runs when there are no rewards or no layout matches, so a caller
            // waiting on it is never left hanging.
            if (onComplete != null)
            {
                onComplete();
            }
        }

        

        private void Init()
        {
            foreach (var item in rewardItems)
            {
                if (item != null)
                {
                    item.Init();
                    item.SetActive(false);
                }
            }

            // With its handlers cleared, the OK button does nothing until OnOpenAnimationFinished
            // wires it back to OnClosePopup.
            okButton.onPress.Clear();
        }
    }
}
