/*
 * Shows one chapter entry on the minimap. Chapters up to the user's current zone are unlocked and
 * show star progress, a stage range and a path fill. Later chapters are locked, with grayscale
 * textures, lowered alpha and empty paths. Entries without data show a coming-soon state instead.
 * The move button reports the chapter id bound most recently.
 */
using ConstantValues = Momo.ConstantValues;
using DorroRa;
using static DorroRa.Config.Game;
using DorroRa.Scene;
using UnityEngine;

public class MiniMapItem : MonoBehaviour
{
	// UI Components
	[SerializeField]
	private GameObject bottomLine = null;

	[SerializeField]
	private Animation startAnimation = null;

	[Header("행성")]
	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private UITexture planetTexture = null;
	[SerializeField]
	private UITexture decoTexture = null;
	[SerializeField]
	private UILabel stageInfoLabel = null;

	[SerializeField]
	private GameObject lockObject = null;
	[SerializeField]
	private GameObject progressObject = null;

	[SerializeField]
	private UILabel lockStageInfoLabel = null;
	[SerializeField]
	private UILabel lockStageCountLabel = null;

	[SerializeField]
	private UILabel progressValueLabel = null;
	[SerializeField]
	private UISlider progressSlider = null;

	[SerializeField]
	private GameObject planetObject = null;
	[SerializeField]
	private GameObject comingSoonObject = null;

	[SerializeField]
	private UIWidgetColorGrouping colorGrouping = null;

	[SerializeField]
	private MPUIButton moveButton = null;

	[Header("Friends")]
	[SerializeField]
	private UISprite pathTopSprite = null;
	[SerializeField]
	private UISprite pathBottomSprite = null;
	[SerializeField]
	private MiniMapFriendInfo friendInfo = null;
	private int chapterID = 0;

	private System.Action<int> onClickMoved;

    public UIWidgetColorGrouping ColorGrouping { get { return colorGrouping; } }

    /// <summary>
    /// Reused entries replay the start animation each time they are enabled again.
    /// </summary>
    private void OnEnable()
    {
		if (startAnimation != null)
		{
			startAnimation.Play();
		}
    }

	public void UpdateItem(ChapterInfoData chapterInfoData, System.Action<int> onMoved)
	{
		comingSoonObject.SetActive(false);
		planetObject.SetActive(true);

		chapterID = chapterInfoData.ChapterId;
		onClickMoved = onMoved;

		moveButton.Initialized(OnClickMoveButton);

		friendInfo.gameObject.SetActive(true);
		friendInfo.UpdateData(chapterInfoData);

		// The bottom line is shown only for chapters after the first.
		bottomLine.SetActive(chapterID > 1);

		titleLabel.text = $"[i]{DorroRa.Name.FormattedChapter(chapterInfoData.ChapterId)}";

		bool isGrayscale = false;

		var totalStarCount = ZoneDataHelper.GetMaxStarCount(chapterID);
		var completedStarCount = ZoneDataHelper.GetReceivedStarCount(chapterID);

		// Chapters at or below CurrentZoneNo count as unlocked.
		if (chapterID <= Singleton<UserManager>.Instance.userData.CurrentZoneNo)
		{
			lockObject.SetActive(false);
			progressObject.SetActive(true);

			// This is float division, so a total of zero gives NaN or infinity instead of an
			// exception.
			progressSlider.value = (float)completedStarCount / (float)totalStarCount;
			progressValueLabel.text = string.Format("{0}/{1}",
				completedStarCount, totalStarCount);

			// Only the current chapter gets a partial path fill. Earlier unlocked chapters are
			// filled completely in the else branch.
			if (chapterID == Singleton<UserManager>.Instance.userData.CurrentZoneNo)
			{
				var progress = 0.0f;
				// Progress is 1 on the chapter's last stage. From the first stage onward it is
				// (stage order + 1) divided by the number of normal stages, so order 2 of 10 gives
				// 0.3. Before the first stage it stays 0.
				if (ZoneDataHelper.GetLastStageNo(chapterID) == Singleton<UserManager>.Instance.userData.CurrentStageNo)
				{
					progress = 1.0f;
				}
				else if (Singleton<UserManager>.Instance.userData.CurrentStageNo >= ZoneDataHelper.GetFirstStageNo(chapterID))
				{
					progress = (float)(ZoneDataHelper.GetStageOrder(Singleton<UserManager>.Instance.userData.CurrentStageNo) + 1) / (float)GameDataHelper.GetNormalStageCount(chapterID);
				}

				// The path is split at the halfway point. Progress 0.75 fills the bottom sprite
				// completely and the top sprite to 0.5. Progress 0.25 leaves the top empty and
				// fills the bottom to 1 - 0.25/0.5 = 0.5.
				if (progress > 0.5f)
				{
					pathBottomSprite.fillAmount = 1.0f;
					pathTopSprite.fillAmount = (progress - 0.5f) / 0.5f;
				}
				else
				{
					pathTopSprite.fillAmount = 0;
					pathBottomSprite.fillAmount = 1.0f - ((0.5f - progress) / 0.5f);
				}
			}
			else
			{
				pathTopSprite.fillAmount = 1.0f;
				pathBottomSprite.fillAmount = 1.0f;
			}

			stageInfoLabel.text = string.Format("{0}~{1}",
				ZoneDataHelper.GetFirstStageNo(chapterID), ZoneDataHelper.GetLastStageNo(chapterID));

            titleLabel.color = new Color(200f / 255f, 98f / 255f, 57f / 255f);
		}
		else
		{
			lockObject.SetActive(true);
			progressObject.SetActive(false);

			lockStageCountLabel.text = string.Format("{0}/{1}",
				completedStarCount, totalStarCount);

			pathTopSprite.fillAmount = 0;
			pathBottomSprite.fillAmount = 0;

			lockStageInfoLabel.text = string.Format("{0}~{1}",
				ZoneDataHelper.GetFirstStageNo(chapterID), ZoneDataHelper.GetLastStageNo(chapterID));

            titleLabel.color = new Color(225 / 255f, 169 / 255f, 84 / 255f);

			isGrayscale = true;
		}

		// Both textures are applied after the lock state is known, so grayscale versions are made
		// only for locked chapters.
		SetPlanetDeco(chapterInfoData.NavimapDecoTexture, isGrayscale);
		SetPlanet(chapterInfoData.NavimapPlanetTexture, isGrayscale);

		// Both branches set the color grouping and the alpha explicitly, so a reused entry never
		// keeps the look of its previous chapter.
		if (isGrayscale)
		{
			colorGrouping.ChangedColor();

			decoTexture.alpha = 0.7f;
			planetTexture.alpha = 0.7f;
		}
		else
		{
			colorGrouping.ReversedColor();

			decoTexture.alpha = 1.0f;
			planetTexture.alpha = 1.0f;
		}
	}

	private void SetPlanetDeco(string textureName, bool isGrayscale)
	{
		// The texture is loaded from Resources by folder path plus name. If nothing loads, the
		// previously assigned texture stays.
		var texture = Resources.Load<Texture2D>(ConstantValues.Path.TexturenavimapDecoFolderPath + textureName);
		if (texture != null)
		{
			decoTexture.mainTexture = texture;

			if (isGrayscale)
			{
				decoTexture.SetGrayTexture(texture);
			}
		}
	}

	private void SetPlanet(string textureName, bool isGrayscale)
	{
		var texture = Resources.Load<Texture2D>(ConstantValues.Path.TexturenavimapPlanetFolderPath + textureName);
		if (texture != null)
		{
			planetTexture.mainTexture = texture;

			if (isGrayscale)
			{
				planetTexture.SetGrayTexture(texture);
			}
		}
	}

	// Not Exist Data
	public void SetComingSoon()
	{
		// This hides the planet and friend info and empties both path sprites. The lock and
		// progress objects keep whatever state they had.
		comingSoonObject.SetActive(true);
		planetObject.SetActive(false);
		friendInfo.gameObject.SetActive(false);

		pathTopSprite.fillAmount = 0;
		pathBottomSprite.fillAmount = 0;
	}

	private void OnClickMoveButton()
	{
		// Nothing happens if no move callback has been bound yet.
		onClickMoved?.Invoke(chapterID);
	}
}
