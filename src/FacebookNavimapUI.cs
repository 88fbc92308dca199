/*
 * Fills a chapter's friend slots on the navigation map. UpdateData walks the chapter's normal
 * stages in order and, at every fifth stage, fills the next slot. A slot goes to the player, with
 * the fire marker moved under it, when the player's next stage falls in that block of five.
 * Otherwise it shows the first friend found in the block, or is hidden. The per-block state is
 * reset after each slot, and the slots are then moved to fixed positions.
 */
using UnityEngine;
using DorroRa;

public class FacebookNavimapUI : MonoBehaviour
{
    /// <summary>
    /// 유저가 페이스북 연동중일 때, 해당 유저를 담당하는 Slot
    /// </summary>
    FacebookFriendSlot userFacebookFriendSlot;

    /// <summary>
    /// The slot that last received the fire marker. It is not cleared when a later UpdateData call
    /// finds no player stage.
    /// </summary>
    public FacebookFriendSlot UserFacebbokFriendSlot { get { return userFacebookFriendSlot; } }

    /// <summary>
    /// One slot per block of five stages, in stage order.
    /// </summary>
    [SerializeField]
    FacebookFriendSlot[] facebookFriendSlot = new FacebookFriendSlot[3];

    /// <summary>
    /// 스테이지 UI 정보
    /// </summary>
    public void UpdateData(ChapterInfoData chapterInfoData, UnityEngine.Transform fire)
    {
        // Becomes true once the loop passes the player's next stage in the current zone. The next
        // slot to be filled uses it and then resets it.
        bool isContainsLastStage = false;

        // The order of the player's next stage within its chapter. It is forced to 1 when
        // ZoneDataHelper.IsFirstStage reports the first stage.
        int lastPlayStageOrder = DorroRa.ZoneDataHelper.GetStageOrder(UserManager.Instance.userData.NextStageNo);
        if (DorroRa.ZoneDataHelper.IsFirstStage(UserManager.Instance.userData.CurrentZoneNo, UserManager.Instance.userData.NextStageNo))
        {
            lastPlayStageOrder = 1;
        }

        var commonScene = DorroRa.Scene.SceneController.Common;
        // Without the common scene there is no friend data, so the slots are left untouched.
        if (commonScene == null)
        {
            return;
        }


        int index = 0;
        // Summed over the current block and reset whenever a slot is filled.
        int foldedSlotCount = 0;   // 접힌횟수


        // 해당 챕터에 친구 슬롯 표시..
        var friendStageDic = commonScene.GetFriendInfoListOf(chapterInfoData.ChapterId);

        // Holds the first friend entry found in the current block, the one with the lowest stage
        // number, because later entries in the same block do not overwrite it.
        FacebookStageUI.FriendStageInfo lastFriendStageInfo = null;
        int lastStageNo = DorroRa.GameDataHelper.GetNormalStageCount(chapterInfoData.ChapterId);

        var profileLoaderList = new System.Collections.Generic.List<FacebookFriendSlot>();

        // Stage numbers are 1-based, running from 1 to the chapter's normal stage count.
        for (int i = 0; i < lastStageNo; i++)
        {
            int currentStageNo = i + 1;  // 현재 반복문에 해당하는 스테이지 번호

            // 스테이지에 친구가 있다면
            if (friendStageDic.ContainsKey(currentStageNo))
            {
                // 친구 중에 가장 진행도가 높은 친구를 알아냄..
                if (lastFriendStageInfo == null)
                {
                    lastFriendStageInfo = friendStageDic[currentStageNo];
                }

                // 폴드된 유저 수 집계
                foldedSlotCount += friendStageDic[currentStageNo].FoldedSlotCount;
            }

            // The player's marker applies only to the zone the player is currently in.
            if (chapterInfoData.ChapterId == UserManager.Instance.userData.CurrentZoneNo
                    && lastPlayStageOrder == currentStageNo)
            {
                isContainsLastStage = true;
            }

            // Stages 1–5 fill slot 0, stages 6–10 fill slot 1 and stages 11–15 fill slot 2.
            if (currentStageNo % 5 == 0)
            {
                FacebookFriendSlot slot = facebookFriendSlot[index];

                Transform fireParent = slot.transform.Find("FireParent");
                if (isContainsLastStage)
                {
                    isContainsLastStage = false;

                    fireParent.gameObject.SetActive(true);
                    fire.gameObject.SetActive(true);

                    // Reparents the fire marker and resets its local transform, so it sits at
                    // FireParent's origin at unit scale.
                    fire.parent = fireParent;
                    fire.localPosition = Vector3.zero;
                    fire.localRotation = Quaternion.identity;
                    fire.localScale = Vector3.one;

                    userFacebookFriendSlot = slot;

                    slot.gameObject.SetActive(true);

                    slot.LoadFaceImageFromWeb(UserManager.Instance.userData.UserFacebookInfo.ImageUrl);

                    int selectTransportId = UserManager.Instance.userData.MountTransportId;
                    // An ID that is not positive, or that equals NoneLogonTransportID, leaves the
                    // slot's previous icon in place.
                    if (selectTransportId > 0 && selectTransportId != StaticGameData.NoneLogonTransportID)
                    {
                        slot.SetTransportIcon(selectTransportId);
                    }

                    profileLoaderList.Add(slot);
                }
                else
                {
                    // Friend entries are dropped unless the player is logged in, online and logged
                    // in through Facebook, so those slots are hidden.
                    if (HSPController.IsLoggedIn == false
                        || DorroRa.Network.ObservableNetworkClient.IsNetworkOffline
                        || HSPController.Platform.IsLoggedIn(LoginType.Facebook) == false)
                    {
                        lastFriendStageInfo = null;
                    }

                    if (lastFriendStageInfo != null)
                    {
                        // Hides FireParent so a marker left there by an earlier call is not shown
                        // on a friend's slot.
                        fireParent.gameObject.SetActive(false);

                        slot.gameObject.SetActive(true);
                        slot.LoadFaceImageFromWeb(lastFriendStageInfo.ImageUrl);
                        slot.SetFriendInfoButton(lastFriendStageInfo);

                        if (lastFriendStageInfo.TransportId > 0 && lastFriendStageInfo.TransportId != StaticGameData.NoneLogonTransportID)
                        {
                            slot.SetTransportIcon(lastFriendStageInfo.TransportId);
                        }

                        profileLoaderList.Add(slot);
                    }
                    else
                    {
                        slot.gameObject.SetActive(false);
                    }
                }

                // Applied to every slot reached by the loop, including hidden ones.
                slot.MomoFriendFace.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                slot.TransportIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1);


                // Resets the per-block state so the next block starts fresh.
                lastFriendStageInfo = null;
                foldedSlotCount = 0;

                index++;
            }
        }

        // 선택되어 잇지 않은 슬롯 위치 조정.
        facebookFriendSlot[0].transform.localPosition = new Vector3(234, -24, 0);
        // Together with the line above, places the three slots at fixed local positions on every
        // call, stepping by (-75, +24) from slot 0 to slot 2.
        facebookFriendSlot[1].transform.localPosition = new Vector3(159, 0, 0);
        facebookFriendSlot[2].transform.localPosition = new Vector3(84, 24, 0);
    }

    /// <summary>
    /// Hides every slot. The fire marker and userFacebookFriendSlot are not touched.
    /// </summary>
    public void SetComingSoon()
    {
        for (int i = 0; i < facebookFriendSlot.Length; i++)
        {
            facebookFriendSlot[i].gameObject.SetActive(false);
        }
    }
}
