/*
 * Places friend and player markers along a chapter's minimap. UpdateData hides all existing slot
 * objects and reads the chapter's normal stage count. MakeFriendList groups friends whose cleared
 * stage is in this chapter into slot indexes by stage progress. Each group fills a reused or newly
 * created slot. The player's own position is then either merged into a friend slot with the same
 * index or given an extra slot. GetSlotPos turns a slot index into a local position.
 */
using System;
using System.Collections.Generic;
using DorroRa;
using DorroRa.Scene;
using static DorroRa.StageMode;
using UnityEngine;

public class MiniMapFriendInfo : MonoBehaviour
{
    private const int MAX_SLOT = 10;
    [SerializeField]
    private Transform           slotParent;
    [SerializeField]
    private GameObject          slotItem;
    [SerializeField]
    private float               slotXDelta = 3f;
    [SerializeField]
    private float               slotHeight = 20f;

    private int                 chapterId;
    private Vector3             startSlotPos = new Vector3(33f, 0f, 0f);

    private Dictionary<int, FacebookStageUI.FriendStageInfo>            friends = new Dictionary<int, FacebookStageUI.FriendStageInfo>();

    private int                 maxStageCnt = 1;
    private int                 distance = 1;

    public void UpdateData(ChapterInfoData chapterInfoData)
    {
        ResetChild();

        this.chapterId = chapterInfoData.ChapterId;

        this.maxStageCnt = GameDataHelper.GetNormalStageCount(chapterInfoData.ChapterId);
        // For example, 25 stages give 25/10+1 = 3, while 10 or fewer stages give 1.
        this.distance = this.maxStageCnt <= MAX_SLOT ? 1 : this.maxStageCnt / MAX_SLOT + 1;
        this.MakeFriendList();
        
        
        int curSlotCnt = slotParent.childCount;
        int mySlotIndex = -1;
        int currentOrder;

        // The player's marker appears only on the chapter matching the current zone. A value of -1
        // means no player marker.
        if (chapterInfoData.ChapterId == Singleton<UserManager>.Instance.userData.CurrentZoneNo)
        {
            mySlotIndex = 0;
            if (ZoneDataHelper.IsLastStage(chapterInfoData.ChapterId, Singleton<UserManager>.Instance.userData.CurrentStageNo))
            {
                // The last stage puts the player at the top slot, index 10.
                mySlotIndex = MAX_SLOT;
            }
            else if (Singleton<UserManager>.Instance.userData.CurrentStageNo >= ZoneDataHelper.GetFirstStageNo(chapterInfoData.ChapterId))
            {
                // Progress is measured to the next stage. For example, stage order 7 out of 20
                // stages gives 8/20*10 = 4.
                currentOrder = ZoneDataHelper.GetStageOrder(Singleton<UserManager>.Instance.userData.CurrentStageNo) + 1; 
                if(currentOrder > 0)
                {
					var slotRatio = ((float)currentOrder) / maxStageCnt * 10;
					mySlotIndex = (int)slotRatio;
				}                
                else
                {
                    mySlotIndex = 0;
                }
            }
        }
        bool isUpdatedMySlot = false;

        int index;
        if (friends.Count > 0)
        {
            index = 0;
            // Slots are taken in dictionary order, index 0, 1, 2…, but each one is placed by its
            // bucket key.
            foreach (var item in friends)
            {
                var slot = this.GetSlot(index);
                slot.transform.localPosition = this.GetSlotPos(item.Key);
                if (mySlotIndex > -1
                    && mySlotIndex == item.Key)
                {
                    isUpdatedMySlot = true;
                    // The shared friend info is changed in place so the slot's count includes the
                    // player. For example, one friend plus the player shows 2.
                    item.Value.IsEqualPosFriend = true;
                    item.Value.FoldedSlotCount++;
                    slot.SetMyInfo(item.Value);
                    index++;
                }
                else
                {
                    slot.UpdateSlot(item.Value, chapterId, index);
                    index++;
                }
            }
        }

        if (isUpdatedMySlot == false
            && mySlotIndex > -1)
        {
            // The player's own slot comes right after the friend slots, so it reuses or creates
            // the next child.
            var slot = this.GetSlot((friends.Count <= 0) ? 0 : friends.Count);
            slot.SetMyInfo();
            slot.transform.localPosition = this.GetSlotPos(mySlotIndex);
        }
    }

    private MiniMapFriendSlot GetSlot(int index)
    {
        GameObject go;
        // Children are reused by index. Only when the index runs past the existing children is a
        // new slot instantiated.
        if (index >= slotParent.childCount)
        {
			go = Instantiate(slotItem, slotParent);
        }
        else
        {
            go = slotParent.GetChild(index).gameObject;
        }
        go.SetActive(true);

        return !go ? null : go.GetComponent<MiniMapFriendSlot>();
    }

    private void MakeFriendList()
    {
        if(this.friends != null)
            this.friends.Clear();
        foreach (var friend in DorroRa.Scene.SceneController.Common.FriendInfoList)
        {
            var zoneNo = StageDataHelper.GetZoneNo(friend.ClearStageId);
            if (zoneNo == chapterId)
            {
                int order = ZoneDataHelper.GetStageOrder(friend.ClearStageId);
                // A slot index is progress scaled to 0–10. For example, order 7 of 20 stages gives
                // 3.5, which truncates to 3, and order 0 or less goes to 0.
                float friendDistance = order <= 0 ? 0f : ((float)order) / this.maxStageCnt * 10;
                // The first friend in a slot becomes its representative. Later friends only raise
                // its FoldedSlotCount and are marked as sharing a position.
                if (friends.ContainsKey((int)friendDistance) == false)
                {
                    friend.IsEqualPosFriend = false;
                    friend.FoldedSlotCount = 1;
                    friends.Add((int)friendDistance, friend);
                }
                else
                {
                    friend.IsEqualPosFriend = true;
                    friends[(int)friendDistance].FoldedSlotCount++;
                }
            }
        }
    }

    private Vector3 GetSlotPos(int index)
    {   
        
        float x;
        // With the default fields, x steps in by 3 per index up to 4 (33 to 21), then back out:
        // index 5 gives 18 and index 10 gives 33. y rises by 20 per index.
        if (index < 5)
        {
            x = startSlotPos.x - slotXDelta * index;
        }
        else
        {
            x = startSlotPos.x - slotXDelta * (MAX_SLOT - index);
        }

        return new Vector3(x, index * slotHeight, 0);
    }

    /// <summary>
    /// Any slot that UpdateData does not reach afterwards stays hidden.
    /// </summary>
    private void ResetChild()
    {
        for (int i = 0; i < slotParent.childCount; i++)
        {
            slotParent.GetChild(i).gameObject.SetActive(false);
        }
    }
}
