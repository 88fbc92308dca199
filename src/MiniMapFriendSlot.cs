/*
 * Draws one minimap marker, either for a friend (UpdateSlot) or for the player (SetMyInfo). Both
 * store the friend info and refresh the folded-count badge. Both also load a face image from a
 * URL, or fall back to a default texture, and may show a transport icon. The fire object is shown
 * only for the player. Widget depths give each friend slot its own range and put the player slot
 * at a fixed higher base.
 */
using System;
using Facebook.Unity;
using DorroRa.Scene;
using static DorroRa.StageMode;
using UnityEngine;

public class MiniMapFriendSlot : MonoBehaviour
{
    [SerializeField]
    private FacebookFriendSlot      facebookSlot;
    [SerializeField]
    private GameObject              countObject;
    [SerializeField]
    private UILabel                 count;
    [SerializeField]
    private GameObject              fireObject;
    [SerializeField]
    private UIWidget[]              changeDepthTargets;

    [SerializeField]
    private Texture momoDefaultImage;


    private FacebookStageUI.FriendStageInfo friendInfo;
    
    public void UpdateSlot(FacebookStageUI.FriendStageInfo info, int chapterID, int slotIdex)
    {
        this.friendInfo = info;
        this.fireObject.SetActive(false);
        this.SetCount();

        if (friendInfo != null)
        {
            if (!String.IsNullOrEmpty(friendInfo.ImageUrl))
            {
                this.facebookSlot.LoadFaceImageFromWeb(friendInfo.ImageUrl);
            }
            else
            {
                facebookSlot.MomoFriendFace.mainTexture = this.momoDefaultImage;
            }
            
            
			this.facebookSlot.SetFriendInfoButton(friendInfo);

            // Only a positive transport id other than 140000 shows an icon.
            if (friendInfo.TransportId > 0
                && friendInfo.TransportId != 140000)
            {
                facebookSlot.SetTransportIcon(friendInfo.TransportId);
            }
        }

        // For example, chapter 3, slot 2 and 4 depth targets give 200+30+8 = 238, so the targets
        // get depths 238 to 241.
        this.SetDepths(startFriendslotDepth + (chapterID * 10) + slotIdex * changeDepthTargets.Length);
    }

    [SerializeField]
    private int startFriendslotDepth = 200;
    [SerializeField]
    private int startMyslotDepth = 900;


    public void SetMyInfo(FacebookStageUI.FriendStageInfo info = null)
    {
        this.friendInfo = info;
        // Called with null for the player slot, and the player's info comes from UserManager
        // below.
        this.facebookSlot.SetFriendInfoButton(null);
        this.SetCount();
        this.fireObject.SetActive(true);

        if (Singleton<UserManager>.Instance.userData.UserFacebookInfo!= null
            && !String.IsNullOrEmpty(Singleton<UserManager>.Instance.userData.UserFacebookInfo.ImageUrl))
        {
            facebookSlot.LoadFaceImageFromWeb(Singleton<UserManager>.Instance.userData.UserFacebookInfo.ImageUrl);
		}
        else
        {
            facebookSlot.MomoFriendFace.mainTexture = this.momoDefaultImage;
        }
        
        var mountTransportID = Singleton<UserManager>.Instance.userData.MountTransportId;
        if (mountTransportID > 0)
        {
            facebookSlot.SetTransportIcon(mountTransportID);
        }
        
        this.SetDepths(this.startMyslotDepth);
    }

    /// <summary>
    /// Gives consecutive depths from startDepth, one per target, in array order.
    /// </summary>
    private void SetDepths(int startDepth)
    {
        for (int i = 0; i < this.changeDepthTargets.Length; i++)
        {
            this.changeDepthTargets[i].depth = startDepth + i;
        }
    }

    private void SetCount()
    {
        // A slot with no info, such as a player slot without a friend merged in, hides the count
        // badge.
        if (this.friendInfo == null )
        {
            this.countObject.SetActive(false);
            return;
        }
        // The badge shows only when friends share this position, and the number is the folded
        // count.
        this.countObject.SetActive(this.friendInfo.IsEqualPosFriend);
        if (this.friendInfo.IsEqualPosFriend)
        {
            this.count.text = this.friendInfo.FoldedSlotCount.ToString();
        }
    }
}
