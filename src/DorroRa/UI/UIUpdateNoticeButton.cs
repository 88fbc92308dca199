/*
 * Shows or hides a lobby button according to a reward's open flag and, when clicked, opens the
 * update notice popup with the reward item and count stored by Bind. InitAwake must run first to
 * hook up the click handler; the button then stays hidden until Bind decides.
 */
using UnityEngine;


namespace DorroRa.UI
{
    public class UIUpdateNoticeButton : MonoBehaviour
    {
        //전투테스트 업뎃노트 버튼
        private MPUIButton UpdateNoteButton;

        private ItemId rewardItemID;
        private int rewardItemCount;

        public void InitAwake()
        {
            // The component lookup happens only while no button is cached, so repeated InitAwake
            // calls reuse it.
            if (null == UpdateNoteButton)
            {
                UpdateNoteButton = gameObject.GetComponent<MPUIButton>();
            }

            if (null != UpdateNoteButton)
            {
                UpdateNoteButton.Initialized(new EventDelegate.Callback(OnClick_UpdateNoteButton));
            }
            
            SetActive(false);
        }

        public void Bind(DorroRa.Data.UpdateNoticeReward reward)
        {
            // If Bind has not run, a click passes default values, including a count of zero.
            rewardItemID = reward.rewardItem.Id;
            rewardItemCount = reward.rewardItem.Count;
            SetActive(reward.isOpenUpdateNotice);
        }


        private void OnClick_UpdateNoteButton()
        {
            Logger.Log("OnClick_UpdateNoteButton");
            // Clicks do nothing while a LobbyMapInfoTool instance exists.
            if (null != LobbyMapInfoTool.Instance)
            {
                return;
            }

            PopupManager.Instance.OpenPopup<UIUpdateNoticePopupController>("UIUpdateNoticePopupController", delegate (UIUpdateNoticePopupController popup)
                {
                    if (popup != null)
                    {
                        popup.Bind(rewardItemID, rewardItemCount);
                    }
                }, null, delegate ()
                {
                    // The button hides itself through the last delegate given to OpenPopup.
                    SetActive(false);
                }, "Prefabs/UI/Popup/");

        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
