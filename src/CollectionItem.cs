/*
 * Renders one collection entry. UpdateData stores the data, sets the title and reward item, then
 * picks one of three looks: already rewarded, collected but not yet rewarded, or not collected.
 * Each look sets the background, effect, check mark, label colors, button sprite and idle
 * animation. It then fills one name label and one icon per transport id, loading each icon from
 * Resources and showing it in full color when the user's transport info says it is collected,
 * otherwise grayed and tinted. Reset drops loaded icons so a reused item keeps none from earlier
 * data.
 */
using System.Collections.Generic;
using UnityEngine;

using Momo;
using DorroRa;
using DorroRa.Data;

public class CollectionItem : MonoBehaviour
{
    [SerializeField] private MPUIButton rewardButton = null;
    [SerializeField] private UILabel titleText = null;
    [SerializeField] private DorroRa.UI.UIItemIcon rewardItem = null;
    [SerializeField] private UISprite rewardButtonImage = null;
    [SerializeField] private UILabel rewardItemCount = null;

    [SerializeField] private GameObject checkObject = null;
    [SerializeField] private GameObject titleBg = null;
    [SerializeField] private GameObject effectObject = null;

    /// <summary>
    /// Both arrays are indexed by position in TransportList with no bounds check, so each needs at
    /// least as many entries as that list.
    /// </summary>
    [SerializeField] private UILabel[] transportNames = null;
    [SerializeField] private UITexture[] transportTextures = null;


    private CollectionData collectionData;

    public class CollectionData
    {
        public int CollectionId;
        public bool IsCollected;
        public bool IsAlreadyRewarded;
        public ItemId RewardItemId;
        public int RewardItemCount;
        public List<int> TransportList = new List<int>();
    }

    /// <summary>
    /// Cache of loaded icons, parallel to transportTextures. Reset walks only these three slots,
    /// and UpdateData writes texture[i] for every list entry, so TransportList is expected to hold
    /// at most three ids.
    /// </summary>
    private Texture[] texture = new Texture[3];
    /// <summary>
    /// Tint applied to grayed icons of transports that are not collected.
    /// </summary>
    [SerializeField] private Color color = Color.white;

    public void AnimationSync()
    {
        if (rewardButton != null)
        {
            rewardButton.OnReplay();
        }
    }


    /// <summary>
    /// Only slots that hold a loaded texture are cleared, and both the UI texture and the cached
    /// entry are set to null.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < texture.Length; ++i)
        {
            if (null != texture[i])
            {
                transportTextures[i].mainTexture = null;
                texture[i] = null;
            }
        }
    }

    public void UpdateData(CollectionData collectionData)
    {
        this.collectionData = collectionData;

		// 크기 원래 사이즈로
		rewardButton.transform.localScale = Vector3.one;

        titleText.text = Name.TransportCollectionTitle(collectionData.CollectionId);
        rewardItemCount.gameObject.SetActive(true);
        rewardItem.InitScale();
        // The count is shown through the "X{0}" format, so a count of 5 reads "X5".
        rewardItem.SetItem(collectionData.RewardItemId, collectionData.RewardItemCount, 0, "X{0}");

        // Already rewarded wins over IsCollected: an entry with both flags true shows the check
        // mark and plain colors, not the active effect.
        if (collectionData.IsAlreadyRewarded)
        {
            titleBg.SetActive(false);
            effectObject.SetActive(false);
            checkObject.SetActive(true);

            //타이틀 텍스트 칼러 변경
            titleText.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionTitleColor);

            rewardItemCount.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonColor);
            rewardItemCount.effectColor = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonEffectColor);
            
            rewardButtonImage.spriteName = "btn_Collet_reward";
            rewardButtonImage.MakePixelPerfect();

            // An empty NormalAnimation leaves the button without an idle animation; only the
            // collected but unrewarded state sets "btn_Reward_idle".
            rewardButton.NormalAnimation = string.Empty;
        }
        else
        {
            checkObject.SetActive(false);

            if (collectionData.IsCollected)
            {
                titleBg.SetActive(true);
                effectObject.SetActive(true);

                //타이틀 텍스트 칼러 변경
                titleText.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionTitleActiveColor);

                rewardItemCount.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonActiveColor);
                rewardItemCount.effectColor = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonActiveEffectColor);

                rewardButtonImage.spriteName = "btn_Collet_reward_on";
                rewardButtonImage.MakePixelPerfect();

                rewardButton.NormalAnimation = "btn_Reward_idle";
            }
            else
            {
                titleBg.SetActive(false);
                effectObject.SetActive(false);

                //타이틀 텍스트 칼러 변경
                titleText.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionTitleColor);

                rewardItemCount.color = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonColor);
                rewardItemCount.effectColor = StringHelper.HexToColor(Momo.ConstantValues.Colors.CollectionRewardButtonEffectColor);
                
                rewardButtonImage.spriteName = "btn_Collet_reward";
                rewardButtonImage.MakePixelPerfect();

                rewardButton.NormalAnimation = string.Empty;
            }
        }

        // Each icon is hidden first and shown again only if its texture loads.
        for (int i = 0; i < collectionData.TransportList.Count; i++)
        {
            transportTextures[i].gameObject.SetActive(false);
            int TransportId = collectionData.TransportList[i];
            var item = Singleton<UserManager>.Instance.GetTransportDataByIndex(TransportId);
            TransportInfo transport = item.ToTransportInfo();

            // The color value is put in square brackets ahead of the name, as color markup inside
            // the label text.
            transportNames[i].text = string.Format("[{0}]{1}", Momo.ConstantValues.Colors.MountTitleColor, Name.TransportName(TransportId));

            string TransportTexturePath = string.Format(Momo.SpriteNames.Transport.TransportIconFormat, TransportId);
            // The slot is loaded from the icon path; the icon stays hidden when no texture is found.
            texture[i] = Resources.Load<Texture>(Momo.ConstantValues.Path.TransportIconResourcePath + TransportTexturePath);
            if (texture[i] != null)
            {
                transportTextures[i].gameObject.SetActive(true);
                // A null transport info falls through to the grayed branch, the same as an
                // uncollected one.
                if (transport != null)
                {
                    if (transport.isCollected)
                    {
                        transportTextures[i].mainTexture = texture[i];
                        transportTextures[i].color = Color.white;
                        // continue skips the gray texture and tint below, which apply to every
                        // other loaded icon.
                        continue;
                    }
                }
                transportTextures[i].SetGrayTexture(texture[i]);
                transportTextures[i].color = color;
            }
        }
    }

    public void OnRewardBtn()
    {
    }
}
