/*
 * Fills a reward popup from a list of items and runs a callback when it closes. Soundtrack items
 * only set the album art sprite; the other items fill the fixed reward slots in list order, the
 * slots left over are hidden, and the grid is laid out again. Closing invokes the stored callback
 * first and then the base close.
 */
using DorroRa.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZoneCollectionRewardPopupController : PopupController
{
    [System.Serializable]
    public struct RewardItem
    {
        public GameObject obj;
        public UITexture texture;
        public UILabel count;
    }

    [SerializeField]
    private UISprite spSoundtrack;
    [SerializeField]
    private RewardItem[] rewardItems;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private MPUIButton closeButton;

    /// <summary>
    /// Set by SetPopupController and invoked once per OnClosePopup before the base close.
    /// </summary>
    private Action onClosedEvent;

    protected override void Start()
    {
        base.Start();

        closeButton.Initialized(OnClosePopup);
    }

    public void SetPopupController(List<DorroRa.Data.Item> items, Action onClosed)
    {
        onClosedEvent = onClosed;

        // Counts filled slots; items are skipped once slots run out or when they have no icon.
        // With 3 slots and items [soundtrack, A, B without icon, C], A fills slot 0, C fills slot
        // 1 and slot 2 is hidden.
        int addedPosIndex = 0;
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].Category == DorroRa.ItemCategory.SoundTrack)
            {
                GameInfoRecord soundTrackRecord = DiaryStarViewController.soundTrackTable.GetRecord((int)items[i].Id);
                if (soundTrackRecord != null)
                {
                    // With several soundtracks, the last one that has a record sets the sprite.
                    spSoundtrack.spriteName = soundTrackRecord.GetFieldData<string>("AlbumArt");
                }
                continue;
            }

            if (addedPosIndex >= rewardItems.Length)
                continue;

            Texture2D itemIconTex = Momo.ConstantValues.LoadItemIconTexture(items[i].Id);
            if (itemIconTex == null)
                continue;

            rewardItems[addedPosIndex].obj.SetActive(true);
			rewardItems[addedPosIndex].texture.mainTexture = itemIconTex;
			rewardItems[addedPosIndex].texture.SetDimensionsHeight(130);

            // The count label is shown only for counts above 1.
            if (items[i].Count > 1)
            {
                rewardItems[addedPosIndex].count.gameObject.SetActive(true);
                rewardItems[addedPosIndex].count.text = items[i].Count.ToString();
            }
            else
            {
                rewardItems[addedPosIndex].count.gameObject.SetActive(false);
            }

            ++addedPosIndex;
        }

        // Hides every slot from the end down to the first unused one.
        for (int i = rewardItems.Length - 1; i >= addedPosIndex; --i)
        {
            rewardItems[i].obj.SetActive(false);
        }

        // Asks the grid to lay out again so only the active slots take positions.
        grid.repositionNow = true;
    }

    public override void OnClosePopup()
    {
        if (null != onClosedEvent)
            onClosedEvent();

        base.OnClosePopup();
    }
}
