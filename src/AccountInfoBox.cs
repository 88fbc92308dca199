/*
 * Shows one user profile as a transport model spawned under TransportAnchor plus two counts. The
 * star label shows the profile's stage number and the coin label shows its coin count. Set fills
 * the box and Reset empties it.
 */
using DorroRa.Data;
using UnityEngine;

[System.Serializable]
public class AccountInfoBox : MonoBehaviour
{
	public GameObject TransportAnchor;
	public UILabel StarCountLabel;
	public UILabel CoinCountLabel;

	public void Reset()
	{
		// Destroys what earlier Set calls spawned under the anchor, so reuse does not stack
		// models.
		TransportAnchor.DestoryChilds();
		StarCountLabel.text = "0";
		CoinCountLabel.text = "0";
	}

	public void Set(UserProfile profileInfo)
	{
		var transportFile = string.Format(Momo.SpriteNames.Transport.TransportIconFormat, profileInfo.repoItemId);
		var transportFilePath = Momo.ConstantValues.Path.PrefabTransportFolderPath + transportFile;
		
		Momo.MomoExtension.CreateTransport
			(profileInfo.repoItemId, (TransportController tr) =>
			{
				// The creation callback may receive null, so the popup animation starts only for a
				// created transport.
				if(tr != null)
				{
					tr.StartPopupAnimation();
				}
			}, TransportAnchor.transform, "GamePopup");
		
		StarCountLabel.text = profileInfo.stageNo.CommaString();
		CoinCountLabel.text = profileInfo.coinCount.CommaString();
	}
}
