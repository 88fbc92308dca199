using System.Collections.Generic;
using static Momo.MomoExtension;
using UnityEngine;
using UnityEngine.UI;
using Momo;
using static Momo.ConstantValues;
using DorroRa.Data;

/// <summary>
/// Applies chapter background, decoration and ground images to the 2D Toolkit sprites in the game
/// scene.
/// </summary>
public class InGameBgController : MonoBehaviour
{
	[Header("배경 이미지")]
	[SerializeField] private tk2dSpriteFromTexture	_BG_SpriteFromTexture;
	[SerializeField] private tk2dSprite	planetTerrainSprite;	
	[SerializeField] private tk2dSpriteFromTexture			BG_Deco_01;
	[SerializeField] private tk2dSpriteFromTexture			BG_Deco_02;

	public static readonly string InGameBgResourcePath	= "Textures/InGame/Background/";
	public static readonly string DefaultImageName		= "Bg_0001_Dream";
	public static readonly string InGameBgDecoResourcePath = "Textures/InGame/Deco/";

	public void UpdateBackground(ChapterInfoData chapterInfo, string bgTextureName)
	{
		// Deco and terrain are updated only when chapter info is given. The main background always
		// changes.
		if(chapterInfo != null)
		{
			UpdateBackgroundDecoTexture(chapterInfo.ChapterId);
			UpdateBackgroundTerrainTexture(chapterInfo.PlanetTexture);
		}
		UpdateBackgroundTexture(bgTextureName);
	}

	void UpdateBackgroundDecoTexture(int chapterID)
	{
		// Chapter IDs are padded to three digits. For example, chapter 7 gives ...img_zone_007_01.
		// Chapter 1's image is passed as the second path for ApplyTexture.
		BG_Deco_01.ApplyTexture(string.Format("{0}img_zone_{1:D3}_01", InGameBgDecoResourcePath, chapterID),
				string.Format("{0}img_zone_{1:D3}_01", InGameBgDecoResourcePath, 1));
		BG_Deco_02.ApplyTexture(string.Format("{0}img_zone_{1:D3}_02", InGameBgDecoResourcePath, chapterID),
				string.Format("{0}img_zone_{1:D3}_02", InGameBgDecoResourcePath, 1));
	}

	void UpdateBackgroundTerrainTexture(string textureName)
	{
		if(textureName != null)
		{
			// Maps planet texture names to ground sprite groups. For example, img_pla_Aloha and
			// img_pla_Desert both map to bg_bottom_05.
			Dictionary<string, int> dictionary = new Dictionary<string, int>(10)
			{
				{"img_pla_Bakery", 0},
				{"img_pla_Circus", 0},
				{"img_pla_Aloha", 1},
				{"img_pla_Desert", 1},
				{"img_pla_Dream", 2},
				{"img_pla_Ghost", 2},
				{"img_pla_Ice", 2},
				{"img_pla_Jungle_2", 2},
				{"img_pla_Jungle", 3},
				{"img_pla_Sea", 4},
			};
			int num;
			// A name that is not in the map is used unchanged as the sprite name. A null name is
			// passed straight to SetSprite.
			if(dictionary.TryGetValue(textureName, out num))
			{
				switch(num)
				{
					case 0:
						textureName = "bg_bottom_04";
						break;
					case 1:
						textureName = "bg_bottom_05";
						break;
					case 2:
						textureName = "bg_bottom_02";
						break;
					case 3:
						textureName = "bg_bottom_01";
						break;
					case 4:
						textureName = "bg_bottom_03";
						break;
				}
			}
		}
		planetTerrainSprite.SetSprite(textureName);
	}

	/// <summary>
	/// 입력한 이름의 이미지로 배경을 변경합니다.
	/// </summary>
	/// <param name="textureName">텍스쳐 이름</param>
	public void UpdateBackgroundTexture(string textureName) {
		if (this._BG_SpriteFromTexture != null) {
			// bg_Blue is passed as the second path for ApplyTexture.
			_BG_SpriteFromTexture.ApplyTexture(Momo.ConstantValues.Path.TextureBackgroundFolderPath + textureName, Momo.ConstantValues.Path.TextureBackgroundFolderPath + "bg_Blue");
		}
	}

	/// <summary>
	/// 시약 이동과 ItemSlot, Button의 위치를 변경합니다.
	/// </summary>
	/// <param name="coordX">이동 할 X 좌표</param>
	/// <param name="coordY">이동 할 Y 좌표</param>
	/// <param name="scaleX">배율할 X 배율</param>
	/// <param name="scaleY">배율할 Y 배율</param>
	public void UpdateTransportTransform(float coordX, float coordY, float scaleX, float scaleY) {

	}
	
	/// <summary>
	/// 아이템 슬롯의 배경 티켓 색상을 변경합니다.
	/// </summary>
	/// <param name="htmlColorString">16진수 색상정보</param>
	public void UpdateItemSlotBgColor(string htmlColorString) {
		if (htmlColorString.IsNullOrEmpty()) {
			return;
		}

		Color htmlColor = Color.black;
		// Adds "#" because TryParseHtmlString expects a leading hash. On failure the out value is
		// reset.
		ColorUtility.TryParseHtmlString("#" + htmlColorString, out htmlColor);
		

	}

	/// <summary>
	/// 버튼 배경 색상을 지정합니다.
	/// </summary>
	/// <param name="htmlColorString"></param>
	public void UpdateButtonColor(string htmlColorString) {
		if (htmlColorString.IsNullOrEmpty()) {
			return;
		}

		Color htmlColor = Color.black;
		ColorUtility.TryParseHtmlString("#" + htmlColorString, out htmlColor);
		
	}

	/// <summary>
	/// 텍스트 색상을 지정합니다.
	/// </summary>
	/// <param name="htmlLevelFontColorString">캐릭터 선택 툴팁 글자 색상, 서버 이슈 취소선 색상, 이벤트 배율 감소 문구 색상</param>
	/// <param name="htmlColorString1">캐릭터 선택 툴팁 글자 색상, 시험관 개수 색상, 스테이지 정보 title 색상, 애니멀 개체 수 색상</param>
	/// <param name="htmlColorString2">ComboTime 텍스트 색상, 스테이지 정보 difficulty 색상</param>
	/// <param name="htmlColorString3">시험관 개수 텍스트 색상</param>
	/// <param name="htmlColorString4">스테이지 정보 text 색상, 계약기간 텍스트 정보 텍스트 색상,,</param>
	public void UpdateTextColors(
		string htmlLevelFontColorString, 
		string htmlColorString1,
		string htmlColorString2,
		string htmlColorString3,
		string htmlColorString4) {
		
		if (htmlLevelFontColorString.IsNullOrEmpty() == false) {
			Color level = Color.black;
			ColorUtility.TryParseHtmlString("#" + htmlLevelFontColorString, out level);
			
		}
		if (htmlColorString1.IsNullOrEmpty() == false) {
			Color level = Color.black;
			ColorUtility.TryParseHtmlString("#" + htmlColorString1, out level);
			
		}
		if (htmlColorString2.IsNullOrEmpty() == false) {
			Color level = Color.black;
			ColorUtility.TryParseHtmlString("#" + htmlColorString2, out level);
			
		}
		if (htmlColorString3.IsNullOrEmpty() == false) {
			Color level = Color.black;
			ColorUtility.TryParseHtmlString("#" + htmlColorString3, out level);
			
		}
		if (htmlColorString4.IsNullOrEmpty() == false) {
			Color level = Color.black;
			ColorUtility.TryParseHtmlString("#" + htmlColorString4, out level);
			
		}
	}
}
