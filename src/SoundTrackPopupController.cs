/*
 * Soundtrack picker popup made of a wrap-content list of tracks and a three-sprite album carousel
 * centered on the selected track. Bind sets the close callback, reads the track count, selects the
 * given track, builds the list helper once and scrolls to the selection. Tapped list rows call
 * UpdateData, which animates the carousel toward the new track. Play stores the selection in
 * PlayerPrefs and closes, and closing clears the selection and invokes the callback.
 */
using System;
using DorroRa;
using DorroRa.Data;
using UnityEngine;

using Momo;
using DorroRa.Scene;
using DorroRa.UI;
using Log = Momo.Log;

public class SoundTrackPopupController : PopupController
{
    [SerializeField]
    private UISprite spMainAlbum;

    [SerializeField]
    private UISprite spLeftAlbum;

    [SerializeField]
    private UISprite spRighgtAlbum;

    [SerializeField]
    private GameObject albumLightObj;

    [SerializeField]
    private UIScrollView scrollView;
    
    [SerializeField]
    private UIWrapContent wrapcontent;

    [SerializeField]
    private MPUIButton playButton;

    [SerializeField]
    private MPUIButton closeButton;
    
    private UIWrapContentHelper wrapcontentHelper;

    /// <summary>
    /// Number of tracks in the soundtrack table; also the wrap point for the carousel's neighbours.
    /// </summary>
    private int maxCount;

    private Action OnClosed;

    /// <summary>
    /// Invalid means no track is selected yet, which makes the next UpdateData set the images
    /// directly instead of animating.
    /// </summary>
    private SoundTrackId selectedSoundTrackId;

    public override void _Start()
    {
        playButton.Initialized(OnPlayButton);
        closeButton.Initialized(OnClosePopup);
        base._Start();
    }

    public override void AnimationFinished(string stateName, GameObject target, bool isAllFinished)
    {
        base.AnimationFinished(stateName, target, isAllFinished);

        if (isAllFinished)
        {
            scrollView.Press(true);
        }
    }

    public void Bind(SoundTrackId soundTrackId, Action onClosed)
    {
        OnClosed = onClosed;

        // Read before UpdateData, because SetAlbumImage wraps its neighbours using maxCount.
        maxCount = DiaryStarViewController.soundTrackTable.RecordCount();

        UpdateData(soundTrackId);

        // The helper and its render hook are created once and kept across later Binds.
        if (wrapcontentHelper == null)
        {
            wrapcontentHelper = UIWrapContentHelper.Create(wrapcontent);
            wrapcontentHelper.OnRenderEvent = OnRenderSoundTrackWrapcontent;
        }

        //suppress the spring effect on scrollview.
        scrollView.DisableSpring();
        
        wrapcontentHelper.BeforeShowTween(maxCount, false, 0);

        scrollView.verticalScrollBar.Set(0, false);
        scrollView.verticalScrollBar.numberOfSteps = maxCount;
        // Scrolls to the selected track's position. For example, with 5 tracks and index 3 this
        // gives 3*(1/4) = 0.75. With only 1 track it divides by zero.
        scrollView.verticalScrollBar.Set(selectedSoundTrackId.GetSoundTrackIndex() * (1f / (maxCount - 1)));
    }

    public void UpdateData(SoundTrackId soundTrackId)
    {
        // The first selection after opening just draws the three albums; later ones animate, and
        // reselecting the current track does nothing.
        if (selectedSoundTrackId != SoundTrackId.Invalid)
        {
            if (selectedSoundTrackId == soundTrackId) { return; }

            albumLightObj.SetActive(false);
            
            MoveAlbumArts(spMainAlbum.gameObject, selectedSoundTrackId.GetSoundTrackIndex(), soundTrackId.GetSoundTrackIndex(), 0.1f);
        }
        else
        {
            SetAlbumImage(soundTrackId.GetSoundTrackIndex());
        }

        selectedSoundTrackId = soundTrackId;
    }

    private void SetAlbumImage(int index)
    {
        spMainAlbum.spriteName = GetSpriteName(index);

        int last = maxCount - 1;

        // Neighbours wrap around: with 5 tracks, index 0 shows 4 on the left and 1 on the right,
        // and index 4 shows 3 and 0.
        spLeftAlbum.spriteName = GetSpriteName(index <= 0 ? last : index - 1);
        spRighgtAlbum.spriteName = GetSpriteName(index >= last ? 0 : index + 1);
    }

    private void MoveAlbumArts(GameObject target, int fromIndex, int toIndex, float time)
    {
        // Moves one step per call and recurses from the completion callback until toIndex is
        // reached. Going to a lower index slides the main album right and the left one into the
        // middle; going higher mirrors this. Going from 2 to 5 takes three steps of time seconds
        // each, through 3 and 4.
        bool isRight = fromIndex > toIndex;

        Vector3 mainPos = spMainAlbum.transform.position;

        Vector3 targetPos = isRight ? spRighgtAlbum.transform.position : spLeftAlbum.transform.position;

        var next = isRight ? fromIndex - 1 : fromIndex + 1;

        if (isRight)
        {
            spRighgtAlbum.transform.position = spLeftAlbum.transform.position;
            spRighgtAlbum.alpha = 0f;

            LeanTween.value(0f, 1f, time).setOnUpdate(v => { spRighgtAlbum.alpha = v; });

            LeanTween.move(spLeftAlbum.gameObject, mainPos, time);
            LeanTween.scale(spLeftAlbum.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutQuad);

            // Raises the incoming album above the others during the slide; the completion callback
            // puts it back to 40.
            spLeftAlbum.depth = 51;
        }
        else
        {
            spLeftAlbum.transform.position = spRighgtAlbum.transform.position;
            spLeftAlbum.alpha = 0f;

            LeanTween.value(0f, 1f, time).setOnUpdate(v => { spLeftAlbum.alpha = v; });

            LeanTween.move(spRighgtAlbum.gameObject, mainPos, time );
            LeanTween.scale(spRighgtAlbum.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutQuad);

            spRighgtAlbum.depth = 51;
        }

        LeanTween.move(target, targetPos, time).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            if (isRight)
            {
                spLeftAlbum.depth = 40;
            }
            else
            {
                spRighgtAlbum.depth = 40;
            }

            // After each step all three sprites snap back to their fixed layout and their images
            // are redrawn around next, so the following step starts from the same positions.
            spMainAlbum.transform.localPosition = Vector3.zero;
            spMainAlbum.transform.localScale = Vector3.one;

            spLeftAlbum.transform.localPosition = new Vector3(-115f, 0, 0);
            spLeftAlbum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            spRighgtAlbum.transform.localPosition = new Vector3(115f, 0, 0);
            spRighgtAlbum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            SetAlbumImage(next);

            if (toIndex != next)
            {
                MoveAlbumArts(target, next, toIndex, time);
            }
        });

        LeanTween.scale(target, new Vector3(0.7f, 0.7f, 1f), time);

        // The light, hidden in UpdateData, comes back on when the last step begins.
        if (toIndex == next)
        {
            albumLightObj.SetActive(true);
        }
    }

    private SoundTrackId GetSoundtrackIdByIndex(int index)
    {
        // Index 0 maps to id 150001, index 1 to 150002, and so on.
        return (SoundTrackId)((index + 1) + 150000);
    }

    private string GetSpriteName(int id)
    {
        var record = DiaryStarViewController.soundTrackTable.GetRecord((int)GetSoundtrackIdByIndex(id));
        if (record != null)
        {
            return record.GetFieldData<string>("AlbumArt");
        }

        return string.Empty;
    }

    private void OnRenderSoundTrackWrapcontent(GameObject go, int index)
    {
        var item = go.GetComponent<SoundTrackItem>();
        if (null != item)
        {
            var data = GetSoundtrackIdByIndex(index);

            item.UpdateData(data);

            // A row is selectable for StarryNight or when its zone collection reward is Completed;
            // any other row is locked. Only the row whose index matches the selection is checked.
            if (data == SoundTrackId.StarryNight ||
                (data != SoundTrackId.Invalid &&
                 ZoneDataHelper.CompletedZoneCollectionRewardState(CollectionExtensions.CollectionIdOf(data)) == ItemRewardState.Completed))
            {
                var isChecked = index == selectedSoundTrackId.GetSoundTrackIndex();
                item.SetChecked(isChecked);
            }
            else
            {
                item.SetDisabled();
            }
        }
    }

    public override void OnClosePopup()
    {
        base.OnClosePopup();

        // Cleared after the base close, so reopening through Bind draws the albums without
        // animation.
        selectedSoundTrackId = SoundTrackId.Invalid;

        if (OnClosed != null)
        {
            OnClosed();
        }
    }

    private void OnPlayButton()
    {
        if (selectedSoundTrackId != SoundTrackId.Invalid)
        {
            // Only a valid selection is saved; the popup closes either way.
            PlayerPrefs.SetInt("SoundTrackPreferenceKey", (int)selectedSoundTrackId);
        }

        OnClosePopup();
    }    
}
