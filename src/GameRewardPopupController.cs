/*
 * Shows a single reward item and its count. Bind stores the item and count, then Normal mode plays
 * a mystery-box touch animation that leads into SetRewardBox, while Bonus mode calls SetRewardBox
 * directly. IsOpening stays true from Bind until the reveal animation's coroutine finishes. OK
 * closes the popup.
 */
using UnityEngine;
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Service;
using DorroRa.Packet;
using Momo.CsvData;
using static Momo.Achievement;
using Momo.UidData;
using DorroRa.Scene;

public class GameRewardPopupController : PopupController
{
    #region Member
    [SerializeField]
    private UITexture itemIcon;
    [SerializeField]
    private UILabel countText;
    [SerializeField]
    private UILabel descText;
    [SerializeField]
    private MPUIButton okButton;

    [Space(10)]
    [SerializeField]
    private GameObject rewardItemObject;
    [SerializeField]
    private MPUIButton mysteryBoxButton;

    private ItemId itemIndex;
    private int itemCount;

    [HideInInspector]
    public bool IsOpening = false;
    #endregion

    #region unity methods
    public override void _Start()
    {
        base._Start();
    }

    private void OnDestroy()
    {
        okButton.onPress.Clear();
    }

    #endregion

    #region public method
    public void Bind(GameMode mode, ItemId rewardItemId, int rewardCount)
    {
        itemIndex = rewardItemId;
        itemCount = rewardCount;

        // The OK button is wired here but kept hidden.
        okButton.Initialized(OnOkBtn);
        okButton.gameObject.SetActive(false);

        IsOpening = true;

        switch (mode)
        {
            case GameMode.Normal:
                mysteryBoxButton.gameObject.SetActive(true);

                rewardItemObject.SetActive(false);
                descText.text = Localization.Get("gameRewardPopup_mysteryDesc");
                // The box opens immediately, without waiting for a player touch.
                OnTouchRewardBox();
                break;
            case GameMode.Bonus:
                SetRewardBox();
                break;
        }
    }
    #endregion

    #region sprite button methods
    private void OnOkBtn()
    {
        OnClosePopup();
    }

    private void OnTouchRewardBox()
    {
        AudioController.Play(AudioNames.Popup.Giftbox_Open);

        // SetRewardBox runs only when the touch animation coroutine reports back.
        StartCoroutine(OnOpen("mysteryBox_touch", SetRewardBox));
    }

    private void SetRewardBox()
    {
        AudioController.Play(AudioNames.Popup.CommonPop_Reward);

        StartCoroutine(OnOpen("touch", () =>
        {
            IsOpening = false;
        }));

        mysteryBoxButton.gameObject.SetActive(false);

        rewardItemObject.SetActive(true);

        // The icon is loaded by the item path plus the sprite name for itemIndex. If no texture is
        // found, the icon keeps its earlier texture.
        Texture2D icon = Resources.Load<Texture2D>(Momo.ConstantValues.Path.ItemPath + SpriteNames.Item.Get(itemIndex));
        if (null != icon)
        {
            itemIcon.mainTexture = icon;
            itemIcon.MakePixelPerfect();
        }

        // For example, a count of 5 shows "x5".
        countText.text = "x" + itemCount;
        descText.text = Localization.Get("gameRewardPopup_itemDesc");

        Singleton<TouchController>.Instance.Reset();
    }
    #endregion
}
