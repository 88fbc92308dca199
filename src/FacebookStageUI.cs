/*
 * Places friend face slots on a circle around a zone, one position per friend keyed by stage
 * index, reusing a pool of slot objects between updates. UpdateFacebookFriendsRanking hides all
 * pooled slots, grows the pool from the chapter prefab when more friends arrive, then positions
 * and fills only the slots in use. SetRotation and RotateAtBaseTerrain act on every pooled slot,
 * whether active or not.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using DorroRa;
using DorroRa.Data;
using DorroRa.Scene;
using UnityEngine;

public class FacebookStageUI : MonoBehaviour
{
    public class FriendStageInfo
    {
        public string HspNo = string.Empty;
        public string ImageUrl = string.Empty;
        public int ClearStageId = 0;
        public long LastLoginTime = 0L;
        public int TransportId = 140000;
        public bool EnableSendingHeart = false;
        public bool IsEqualPosFriend = false;
        public int FoldedSlotCount = 0;

        public FriendStageInfo() { }

        /// <summary>
        /// Only HspNo is always set; the image, transport, cleared stage and last login time are
        /// filled only when user data is available and the local friend lookup succeeds.
        /// </summary>
        public FriendStageInfo(FriendInfo networkInfo)
        {
            HspNo = networkInfo.userNo;

            if (UserManager.IsAvailableUserData)
            {
                var daoFriendInfo = Singleton<UserManager>.Instance.userData.FacebookFriend(HspNo);
                if (null == daoFriendInfo)
                    return;

                ImageUrl = daoFriendInfo.ImageUrl;
                TransportId = networkInfo.repoCarItemId;
                ClearStageId = networkInfo.clearStageNo;
                LastLoginTime = networkInfo.lastLoginMSec;
            }
        }
    }

    [SerializeField]
    private float radius = 170f;
    /// <summary>
    /// Pool of created slots; it only grows, and slots beyond the current friend count stay
    /// inactive.
    /// </summary>
    private List<FacebookFriendSlot> facebookFriendSlotList = new List<FacebookFriendSlot>();

    public void Reset()
    {
        for (int i = 0; i < facebookFriendSlotList.Count; ++i)
        {
            facebookFriendSlotList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns silently when there is no common scene handler.
    /// </summary>
    public void UpdateFacebookFriendsRanking(int zoneNo)
    {
        var commonHandler = SceneController.Common;
        if (null == commonHandler)
            return;

        var friendInfos = commonHandler.GetFriendInfoListOf(zoneNo);

        SetSortingMethod();

        // The division is done on integers before the float conversion. Example: 7 stages gives 51
        // degrees, not 51.43. A stage count of zero throws.
        float eachSlotAngle = 360 / GameDataHelper.GetNormalStageCount(zoneNo, null);

        foreach (var slot in facebookFriendSlotList)
        {
            slot.gameObject.SetActive(false);
        }

        int index = 0;
        
        // Each entry's Key is used as the slot's position index on the circle.
        foreach (var friendInfo in friendInfos)
        {
            FacebookFriendSlot friendSlot = null;

            if (facebookFriendSlotList.Count <= index)
            {
                var slotObj = GameObject.Instantiate(Singleton<ChapterManager>.Instance.FacebookFriendPrefab, this.transform);
                friendSlot = slotObj.GetComponent<FacebookFriendSlot>();
                facebookFriendSlotList.Add(friendSlot);
            }
            else
            {
                friendSlot = facebookFriendSlotList[index];
            }

            index++;

            // 원형 슬롯 위치 지정
            float angle = eachSlotAngle * friendInfo.Key * Mathf.Deg2Rad;
            // Sine feeds x and cosine feeds y, so angle 0 points straight up and larger keys go
            // clockwise. Example: key 2 at 30 degrees per slot is 60 degrees, which gives about
            // (147, 85) at radius 170.
            friendSlot.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * radius;
            
            friendSlot.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            friendSlot.transform.Rotate(new Vector3(0f, 0f, 0f));

            friendSlot.gameObject.SetActive(true);

            // 페이스북으로부터 친구 얼굴 이미지 가져와서 붙이기
            friendSlot.LoadFaceImageFromWeb(friendInfo.Value.ImageUrl);

            // 눌렀을 때 하트 보내기 및 스테이지 출발할 수 있도록 이미지 버튼 이벤트 등록
            friendSlot.SetFriendInfoButton(friendInfo.Value);

            
            //친구 리스트에 TransportID 적용
            if (friendInfo.Value.TransportId > 0 && friendInfo.Value.TransportId != 140000)
                friendSlot.SetTransportIcon(friendInfo.Value.TransportId);
        }
    }

    private void SetSortingMethod()
    {

    }
    
    public void SetRotation(Vector3 rotation)
    {
        for (int i = 0; i < facebookFriendSlotList.Count; ++i)
        {
            facebookFriendSlotList[i].transform.localEulerAngles = rotation;
        }
    }

    /// <summary>
    /// Each tween targets the slot's world euler angles read at call time, and delayTime is passed
    /// as the tween's duration with linear easing.
    /// </summary>
    public void RotateAtBaseTerrain(float delayTime)
    {
        for (int i = 0; i < facebookFriendSlotList.Count; ++i)
        {
            Vector3 rotation = facebookFriendSlotList[i].transform.rotation.eulerAngles;

            LeanTween.rotate(facebookFriendSlotList[i].gameObject, rotation, delayTime)
                .setEase(LeanTweenType.linear);

        }
    }
}
