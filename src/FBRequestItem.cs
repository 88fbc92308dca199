/*
 * Fills one Facebook friend row in a request list with the friend's name, face image and a send
 * checkbox. The popup state decides whether the heart request flag or the heart send flag counts
 * as already done; a row that is done hides its checkbox and dims its background, and a null
 * friend falls back to a placeholder name and the default image.
 */
using HSP;
using UnityEngine;

public class FBRequestItem : MonoBehaviour
{
    public GameObject m_goFace;
    public UILabel m_LabelName;
    public UIToggle m_ToggleCheck;
    public UISprite m_SpriteBG;

    /// <summary>
    /// Starts as an empty instance, so FacebookID reads from it until SetFacebookInfo replaces it,
    /// and it returns an empty string only after a null info has been set.
    /// </summary>
    UserData.FacebookInfo itemFacebookInfo = new UserData.FacebookInfo();

    public string FacebookID { get { return itemFacebookInfo != null ? itemFacebookInfo.FacebookID : string.Empty; } }

    public void SetFacebookInfo(FBRequestPopupController.FBPopupState state, UserData.FacebookInfo facebookInfo)
    {
        itemFacebookInfo = facebookInfo;

        SetUIInfo(state, itemFacebookInfo);
    }

    private void SetUIInfo(FBRequestPopupController.FBPopupState state, UserData.FacebookInfo _itemFacebookInfo)
    {
        if (_itemFacebookInfo != null)
        {
            bool isActiveToggle = false;
            // Any state other than REQUEST_HEART or SEND_HEART leaves isActiveToggle false, so the
            // checkbox is shown.
            if (state == FBRequestPopupController.FBPopupState.REQUEST_HEART)
                isActiveToggle = _itemFacebookInfo.HeartRequest;
            else if (state == FBRequestPopupController.FBPopupState.SEND_HEART)
                isActiveToggle = _itemFacebookInfo.HeartSend;

            if (isActiveToggle)
            {
                m_ToggleCheck.gameObject.SetActive(false);
                m_SpriteBG.alpha = 0.5f;
            }
            else
            {
                m_ToggleCheck.gameObject.SetActive(true);
                m_ToggleCheck.Set(_itemFacebookInfo.SendCheck, false);
                m_SpriteBG.alpha = 1.0f;
            }

            m_LabelName.text = _itemFacebookInfo.Name;

            if (string.IsNullOrEmpty(_itemFacebookInfo.ImageUrl))
            {
                SetFaceImageToDefault();
            }
            else
            {
                LoadFaceImageFromWeb(_itemFacebookInfo.ImageUrl);
            }
        }
        else
        {
            m_ToggleCheck.value = false;
            m_ToggleCheck.enabled = false;
            m_LabelName.text = "FRIEND";
            SetFaceImageToDefault();
        }
    }

    public void SetFaceImageToDefault()
    {
        WebImageLoader faceImageLoader = m_goFace.GetComponent<WebImageLoader>();
        // Both image methods do nothing when m_goFace has no WebImageLoader, and a missing default
        // texture is only logged.
        if (faceImageLoader != null)
        {
            Texture defaultImageTex = Resources.Load<Texture>(Momo.ConstantValues.Path.DefaultFacebookFriendImagePath);
            if (defaultImageTex != null)
            {
                faceImageLoader.SetImage(defaultImageTex);
            }
            else
            {
                Logger.LogError("[FacebookFriendSlot/SetFaceImageToDefault]not found default image - " + Momo.ConstantValues.Path.DefaultFacebookFriendImagePath);
            }
        }
    }

    public void LoadFaceImageFromWeb(string imageURL)
    {
        WebImageLoader faceImageLoader = m_goFace.GetComponent<WebImageLoader>();
        if (faceImageLoader != null)
        {
            faceImageLoader.LoadImage(imageURL);
        }
    }
}
