/*
 * Shows a postcard illustration popup. Bind loads the image for the postcard id and plays its
 * soundtrack, and Update waits for a mouse or touch release to show the OK button. Closing
 * restores the scene's linked music, then runs the caller's callback. Subclasses override OnTouch
 * and OnAnimationFinished to add steps.
 */
using System;
using UnityEngine;

public class PostcardPopupController : PopupController
{
    [SerializeField]
    protected UITexture illustTexture;

    [SerializeField]
    protected MPUIButton okButton;

    private Action onClosedEvent = null;
    /// <summary>
    /// Once true, Update stops handling input; Bind resets it for each postcard.
    /// </summary>
    protected bool isLast = false;

    public override void _Start()
    {
        base._Start();
        okButton.Initialized(OnClosePopup);
    }

    public virtual void Bind(DorroRa.Config.Game.PostcardTable.Postcard postcard, System.Action onClosed = null)
    {
        isLast = false;
        onClosedEvent = onClosed;

        // The image is assigned only if it loads, so a missing one keeps the previous texture.
        var tx = Resources.Load<Texture2D>(Momo.ConstantValues.Path.GetPostCardImagePath(postcard.id));
        if (tx != null)
        {
            illustTexture.mainTexture = tx;
        }
        PlaySoundtrack(postcard.bgm);
    }

    private void PlaySoundtrack(int bgmID)
    {
        // An id with no soundtrack record leaves the current music playing.
        GameInfoTable soundTrackInfoTable = GameInfoTableFactory.Instance.CreateGameInfoTable("SoundTrack", true);
        GameInfoRecord soundTrackInfoRecord = soundTrackInfoTable.GetRecord(bgmID);
        if (soundTrackInfoRecord != null)
        {
            var bg = soundTrackInfoRecord.GetFieldData<string>("AudioName");
            AudioController.StopMusic(1f);
            AudioController.PlayMusic(bg, 1f, 0f, 0f);
            Debug.Log("bgmKey : " + bg);
        }
    }

    public override void OnClosePopup()
    {
        CommonSceneHandler.PlayLinkedBgm();

        if (onClosedEvent != null)
            onClosedEvent();

        base.OnClosePopup();
    }

    protected virtual void OnTouch()
    {
        isLast = true;
        okButton.gameObject.SetActive(true);
    }


    void Update()
    {
        if (isLast)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            OnTouch();
        }
    }

    public virtual void OnAnimationFinished()
    {
    }
}
