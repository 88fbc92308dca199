/*
 * One row in the soundtrack list, showing the localized track name, a toggle whose state sets the
 * name color, and a locked look when disabled. Tapping an enabled row tells the open
 * SoundTrackPopupController to select this track.
 */
using UnityEngine;
using DorroRa.UI;
using DorroRa.Scene;

public class SoundTrackItem : MonoBehaviour
{
    [SerializeField]
    private MPUIButton checkButton;

    [SerializeField]
    private UIToggle toggle;

    [SerializeField]
    private UILabel trackName;

    [SerializeField]
    private UISprite diasbleSprite;

    [SerializeField]
    private GameObject diasbleObj;

    [SerializeField]
    private Color selectedItemColor;

    [SerializeField]
    private Color nonSelectedItemColor;

    [SerializeField]
    private Color lockItemColor;

    [SerializeField]
    private GameObject checkBackground;

    private DorroRa.SoundTrackId mSoundTrackId;

    void Start()
    {
        checkButton.Initialized(OnSelectButton);
    }

    void OnDestroy()
    {
        // Removes the press handlers added in Start.
        checkButton.onPress.Clear();
    }

    public void UpdateData(DorroRa.SoundTrackId soundTrackId)
    {
        mSoundTrackId = soundTrackId;

        // Re-enables the toggle and resets colors and objects, since the list calls UpdateData on
        // rows that SetDisabled may have changed earlier.
        toggle.enabled = true;

        // The track name stays unchanged if the table has no record for the id.
        var record = DiaryStarViewController.soundTrackTable.GetRecord((int)soundTrackId);
        if (record != null)
        {
            trackName.text = Momo.Localization.Get(record.GetFieldData<string>("LocalizationKey"));
        }

        trackName.color = nonSelectedItemColor;
        trackName.alpha = 1f;

        checkBackground.SetActive(true);
        diasbleObj.SetActive(false);

        EventDelegate.Add(toggle.onChange, () => { trackName.color = (toggle.value) ? selectedItemColor : nonSelectedItemColor; });
    }

    public void SetDisabled()
    {
        toggle.Set(false);

        // The toggle is switched off first while still enabled, then disabled so OnSelectButton
        // ignores the row.
        toggle.enabled = false;
        
        trackName.alpha = 0.5f;
        trackName.color = lockItemColor;

        checkBackground.SetActive(false);
        diasbleObj.SetActive(true);
    }

    public void SetChecked(bool isChecked)
    {
        toggle.Set(isChecked);
    }
    
    private void OnSelectButton()
    {
        // Ignores taps on a negative id, on locked rows, and while the soundtrack popup is not
        // open.
        if (mSoundTrackId < 0) { return; }

        if (!toggle.enabled) { return; }

        if (Momo.PopupManager.Instance.IsOpenedPopup("SoundTrackPopupController"))
        {
            Momo.PopupManager.Instance.GetController<SoundTrackPopupController>("SoundTrackPopupController", (popup) =>
            {
                popup.UpdateData(mSoundTrackId);
            });
        }
    }
}
