namespace Momo
{
    using UnityEngine;

		public static class ConstantValues
		{
				public static readonly int INVALID_VALUE                = int.MinValue;
				public static readonly int STORY_INDEX_OF_BONUS_STAGE   = 10000;

				public static short GetItemCategory(int itemId)
				{
						return (short)(itemId / 10000);
				}

				public static Texture2D LoadItemIconTexture(DorroRa.ItemId itemId)
				{
						string iconPath = Path.ItemPath + SpriteNames.Item.Get(itemId);
						return string.IsNullOrEmpty(iconPath) ? null : Resources.Load<Texture2D>(iconPath);
				}

				public static DorroRa.Service.Contents.Version ApplicationVersion
				{
						get
						{
								string[] parts = Application.version.Split('.');
								return new DorroRa.Service.Contents.Version()
								{
										Major       = parts.Length > 0 ? short.Parse(parts[0]) : (short)0,
										Minor       = parts.Length > 1 ? short.Parse(parts[1]) : (short)0,
										BuildNumber = parts.Length > 2 ? short.Parse(parts[2]) : (short)0
								};
						}
				}

				public static STAR_LanguageType GetStarLanguageType(this SystemLanguage language)
				{
						switch (Localization.GetSelectedLanguage())
						{
								case SystemLanguage.Korean:
										return STAR_LanguageType.LANG_KO;
								case SystemLanguage.Spanish:
										return STAR_LanguageType.LANG_ES;
								case SystemLanguage.Thai:
										return STAR_LanguageType.LANG_TH;
								case SystemLanguage.Indonesian:
										return STAR_LanguageType.LANG_ID;
								case SystemLanguage.French:
										return STAR_LanguageType.LANG_FR;
								case SystemLanguage.Portuguese:
										return STAR_LanguageType.LANG_PT;
								default:
										return STAR_LanguageType.LANG_EN;
						}
				}

				public static class Version
				{
						public static readonly int ChapterDataVersion;
						public static readonly int ChapterObjectDataVersion;
						public static readonly int ChapterStageDataVersion;
				}

				public static class Path
				{
						public static string GetPlanetBgTexturePath(string texName)
						{
								return string.Format("{0}{1}", TextureBackgroundFolderPath, texName);
						}

						public static string GetTransportPrefabPath(int transportId)
						{
								return string.Format("{0}car_{1}", PrefabTransportFolderPath, transportId);
						}

						public static string GetPostCardImagePath(int postcardId)
						{
								return string.Format("{0}{1}", PostcardImgPath, string.Format("postcard_illust_{0}", postcardId));
						}

						public static string GetStoryPopupPath(string name)
						{
								return string.Format("{0}{1}", StoryToonPath, name);
						}

						public static readonly string ToonImagePath                     = "Textures/ToonImages/";
						public static readonly string MapDataPath                       = "MapData/mapdata_1";

						public static readonly string BackGroundFolderPath              = "Assets/Resources/Textures/InGame/Background/";
                        public static readonly string MapDataLobbyPath                  = "LobbyMapData/lobbymapdata";
						public static readonly string MapDataConstellationPath          = "LobbyMapData/constellationmapdata";

						public static readonly string TextureBackgroundFolderPath       = "Textures/Lobby/Background/";
												
						public static readonly string TexturePlanetFolderPath           = "Textures/Lobby/Planet/";
						public static readonly string TextureConstellationFolderPath    = "Textures/Lobby/Constellation/";
						public static readonly string TextureConstellationBlackFolderPath = "Textures/Lobby/Constellation black/";
						public static readonly string TextureCraterFolderPath           = "Textures/Lobby/Crater/";

						public static readonly string TexturenavimapDecoFolderPath      = "Textures/Lobby/MinimapDeco/";
						public static readonly string TexturenavimapPlanetFolderPath    = "Textures/Lobby/MinimapPlanet/";

						public static readonly string PrefabTransportFolderPath         = "Prefabs/Transport/";
						public static readonly string TextureEffectFolderPath           = "Effect/";

						public static readonly string LoadingTipDataPath                = "LoadingTip/TipSetting";
						public static readonly string TextureLoadingTipFolderPath       = "Textures/LoadingTip/";

						public static readonly string TextureHowToPlayFolderPath        = "Textures/HowToPlay/";

						public static readonly string ItemPath                          = "Textures/Item/";
						public static readonly string TransportIconResourcePath         = "Textures/MomoFriendTransport/";

						public static readonly string DefaultFriendImagePath            = "Textures/MomoFriendIcon/momo";
						public static readonly string DefaultFacebookFriendImagePath    = "Textures/MomoFriendIconFacebook/char_0";
						
						public static string  WebImageCachingPath                       = "/WebImages/";
						public static string  ScreenShotPath                            = "/ScreenShots/";
						public static string  HelpPrefabPath                            = "Prefabs/LoadingTip/Help";

						public static string  PostcardImgPath                           = "Textures/Lobby/Postcards/";

                        public static string  StoryToonPath                             = "Prefabs/StoryToon/";
                        public static readonly string POPUP_ABSOLUTE_RESOURCE_PATH      = "Prefabs/UI/Popup/";
                    }

				public static class NotiNames
				{
						public static readonly string OnGameStart               = "OnGameStart";
						public static readonly string OnClosePopup              = "OnClosePopup";
						public static readonly string OnMissionClear            = "OnMissionClear";
						public static readonly string OnMissionFail             = "OnMissionFail";
						public static readonly string OnCombo                   = "OnCombo";
						public static readonly string OnUseItem                 = "OnUseItem";
						public static readonly string OnFinishItemEffect        = "OnFinishItemEffect";
						public static readonly string OnHyperBang               = "OnHyperBang";
						public static readonly string OnBlockSwap               = "OnBlockSwap";
						public static readonly string OnGameOver                = "OnGameOver";
						public static readonly string OnStageClear              = "OnStageClear";
						public static readonly string OnChangedRemainTurn       = "OnChangedRemainTurn";
						public static readonly string OnContinue                = "OnContinue";
						public static readonly string OnStartFall               = "OnStartFall";
				}

				public static class Times
				{
						public static readonly float waitTimeAfterAdditiveLoadingScene = 0.5f;
						public static readonly float NetworkLoadingPopupTime = 2f;
						public static readonly float RandomBlockAnimationPeriod = 20f;
						public static readonly float HintPeriod = 6f;
						public static readonly float MissionStartNotifySeconds = 2.3f;
						public static readonly float MissionClearNotifySeconds = 2f;

						public static readonly float NextTurnBonusDelaySeconds = 0.55f;     // 다음 턴 시작 시간
						public static readonly float BoosterItemDelaySeconds = 1.45f;       // 부스터 취소 등 화면에 표현되는 시간
				public static readonly float BoosterPlusStarDelaySeconds = 2f;   // 부스터 취소 등 화면에 표현되는 시간
                        public static readonly float SkillItemDelaySeconds = 0.3f;         // 스킬 아이템 상단 표시 시간
				public static readonly float DelaySecondsOpenContinuePopupByBomb = 1.5f;   // 폭탄블록으로 인한 게임오버시 계속하기 팝업 지연시간

				public static readonly int   HeartChargeMilliSeconds = 1800000;       // 하트충전 진행 시간.
				public static readonly int   SpecialOfferAvailableHours = 72;    // 스페셜오퍼 구매 가능 유지 시간.
				}

				public static class Colors
				{
						public static string YellowBlockClearHex    = "#F2D90DFF";
						public static string VioletBlockClearHex    = "#AE29FFFF";
						public static string GreenBlockClearHex     = "#26D732FF";
						public static string BlueBlockClearHex      = "#0DB3C9FF";
						public static string WhiteBlockClearHex     = "#E0E7E3FF";
						public static string PinkBlockClearHex      = "#F23891FF";
						public static string RedBlockClearHex       = "#E53712FF";

						public static string YellowBlockScoreHex    = "#e2b02cff";
						public static string VioletBlockScoreHex    = "#8b0abbff";
						public static string GreenBlockScoreHex     = "#1FBB0AFF";
						public static string BlueBlockScoreHex      = "#0AB4BBFF";
						public static string WhiteBlockScoreHex     = "#A1A1A1FF";
						public static string PinkBlockScoreHex      = "#BB0A76FF";
						public static string RedBlockScoreHex       = "#DD270BFF";
						public static string ScoreBonusHex          = "#FFFFD6FF";

						public static string YellowBlockScoreOutlineHex = "#FFFFFFFF";
						public static string VioletBlockScoreOutlineHex = "#FFFFFFFF";
						public static string GreenBlockScoreOutlineHex  = "#FFFFFFFF";
						public static string BlueBlockScoreOutlineHex   = "#FFFFFFFF";
						public static string WhiteBlockScoreOutlineHex  = "#FFFFFFFF";
						public static string PinkBlockScoreOutlineHex   = "#FFFFFFFF";
						public static string RedBlockScoreOutlineHex    = "#FFFFFFFF";
						public static string ScoreBonusOutlineHex       = "#000000FF";

						public static string YellowBlockHex         = "#FFB900FF";
						public static string VioletBlockHex         = "#A34DFFE5";
						public static string GreenBlockHex          = "#7DFF00FF";
						public static string BlueBlockHex           = "#00ABFFFF";
						public static string WhiteBlockHex          = "#FFFFFFFF";
						public static string PinkBlockHex           = "#FF6B99E1";
						public static string RedBlockHex            = "#FF4B35ED";

						public static Color BronzeText              = new Color(0x78 / 255.0f, 0x22 / 255.0f, 0x0E / 255.0f);
						public static Color SilverText              = new Color(0x47 / 255.0f, 0x47 / 255.0f, 0x47 / 255.0f);
						public static Color GoldText                = new Color(0x83 / 255.0f, 0x22 / 255.0f, 0x0B / 255.0f);

						public static Color CurrentStageText        = Color.white;
						public static Color NotOpenedStageText      = new Color(0x30 / 255.0f, 0x33 / 255.0f, 0x3D / 255.0f);

						public static readonly string ConstellationRewardRewardText = "ffffffff";
						public static readonly string ConstellationRewardCompleteText = "ffffffff";

						public static readonly string MountIndexColor		  = "72d6ffff";
						public static readonly string MountTitleColor		  = "e5acdfff";
						public static readonly string CollectionTitleColor		  = "ffe07bff";
						public static readonly string CollectionTitleActiveColor		  = "ffffffff";
						public static readonly string CollectionRewardButtonColor		  = "d5Bdffff";
						public static readonly string CollectionRewardButtonEffectColor    = "6d2bb4ff";
						public static readonly string CollectionRewardButtonActiveColor		  = "ffffffff";
						public static readonly string CollectionRewardButtonActiveEffectColor    = "d71b17";
						
						public static readonly string ConstellationTitleColor     = "ffffffff";

				}

				#region SorringOrders
                #region Background
                public static class SpriteSortingOrder
                {
                    public static readonly int Background           = 0;
                    public static readonly int ItemButtonShadow     = 0;

                    public static readonly int ItemButtonIcon       = 1;
                    public static readonly int ItemButtonBadge      = 2;
                    public static readonly int ItemButtonCount      = 9;

                    public static readonly int ScoreText            = 1;
                    public static readonly int RemainTurnText       = 3;
                    public static readonly int RemainTurnBg         = 2;
                    public static readonly int BlockDim             = 70;

                    public static readonly int Combo                = 50;
                    public static readonly int Curtain              = 100;
                    public static readonly int Popup                = 101;
                    public static readonly int EffectOnCurtain      = 110;
                    public static readonly int CurtainForInGameItem = 120;

                    public static readonly int Curtain_Tutorial     = 130;

                    #region Block
                    public static class Block
                    {
                        public static readonly int StartLayer       = 10;

                        public static readonly int BaseholdBg       = 4 + StartLayer;
                        public static readonly int ColorTile        = 5 + StartLayer;
                        public static readonly int PlusStar         = 6 + StartLayer;

                        public static readonly int JellyBg          = 7 + StartLayer;
                        public static readonly int Jelly            = 8 + StartLayer;

                        public static readonly int Lava             = 9 + StartLayer;

                        public static readonly int BaseHoldMarker   = 9 + StartLayer;

                        public static readonly int Block_Hole       = 10 + StartLayer;

                        public static readonly int BlockBg          = 11 + StartLayer;
                        public static readonly int BlockImage       = 12 + StartLayer;

                        public static readonly int StarCover        = 13 + StartLayer;
                        public static readonly int CountText        = 14 + StartLayer;
                        public static readonly int Volcano          = 14 + StartLayer;
                        public static readonly int BombTurnCount    = 14 + StartLayer;
                        public static readonly int StoneBg          = 14 + StartLayer;
                        public static readonly int Stone            = 15 + StartLayer;

                        public static readonly int Valve            = 16 + StartLayer;

                        public static readonly int ValueTypeIcon    = 17 + StartLayer;
                        public static readonly int HyperCategory    = 17 + StartLayer;

                        public static readonly int Block_Chain      = 19 + StartLayer;
                        public static readonly int Block_Ice        = 19 + StartLayer;

                        public static readonly int BaseHoldSelectionMarker = 20 + StartLayer;

                        public static readonly int Block_Generator_BG   = 21 + StartLayer;
                        public static readonly int Block_Generator_Item = 22 + StartLayer;

                        public static readonly int Effect           = 30 + StartLayer;
                    }
                    #endregion
                }
                    #endregion

                    #region WormHole
                    public static class WormHole
                    {
                        public static readonly Vector3 LightPosition                    = new Vector3(0f, 5f, 0f);
                        public static readonly float SpotLightBlinkPeriod               = 0.5f;
                    }
                    #endregion

                    #region Bomb
                    public static class Bomb
                    {
                        public static readonly int TURN_BOMB_WARNING_START              = 3;

                        public static readonly Vector3 ExplosionStartScale              = new Vector3(0.125f, 0.125f, 1f);
                        public static readonly Vector3 ExplosionEndScale                = new Vector3(4f, 4f, 1f);
                    }
                    #endregion

                    #region QuestionBox
                    public static class QuestionBox
                    {
                        public static readonly Vector3 FirstScaleEffect                     = new Vector3(1.2f, 0.6f, 1f);
                        public static readonly Vector3 SecondScaleEffect                    = new Vector3(0.6f, 1.2f, 1f);

                        public static readonly float FirstScaleTimeLength                   = 0.1f;
                        public static readonly float SecondScaleTimeLength                  = 0.1f;

                        public static readonly int MAX_GRADE                                = 19;
                    }
                    #endregion
                #endregion SorringOrders

                #region COMMON
                public static class CommonDefine
                {
                    public const int IntroCutScene2 = 4;
                    public const int IntroCutScene3 = 5;

                    public const int MakeRocketLevel = 3;

                    public const int CompletedRocketLevel = 4;

                    public const int comboCount_Lv1 = 3;
                    public const int comboCount_Lv2 = 5;
                    public const int comboCount_Lv3 = 7;

                    public const int ItemUnLockLevel_RayGun = 9;
		            public const int ItemUnLockLevel_MagicBomb = 17;
		            public const int ItemUnLockLevel_Transporter = 22;

                    public const int ItemUnLockLevel_BoosterLineStar = 13;
                    public const int ItemUnLockLevel_BoosterBombStar = 20;
                    public const int ItemUnLockLevel_BoosterRainbow = 25;

                    public const int Show_GoodReview_level = 17;

                    public const int Show_ConnectToFacebook_level = 27;

                    public const int Tutorial_Garage = 9;
                    public const int Tutorial_BonusLevel = 15;
                    public const int Tutorial_Diary = 60;

                    public const int Tutorial_Dailybonus_Chapter = 3;

                    public const int Show_GoodReview_Chapter1 = 5;
                    public const int Show_GoodReview_Chapter2 = 10;
                    public const int Show_GoodReview_Chapter3 = 15;

                    public const int Limited_ShowOpenStarTutorialLevel = 10;

                    public const int GarageButtonUnlockLevel = 9;
                    public const int DiaryButtonUnlockLevel = 15;

                    public const int Show_FlyStarFromConstellation = 2;


                    #region Special Offer
                    //  스페셜 오퍼1 - 초반 배너 (레벨 10 이상)
                    public const int SpecialOffer1UnlockLevel               = 10;
                    public const int SpecialOffer1GoodsId                   = 240001;
                    public const string SpecialOffer1ProductIdGoogle = "gg_gb_10479_offer1";
                    public const string SpecialOffer1ProductIdApple  = "as_gb_10479_offer1";

                    public static string SpecialOffer1ProductId
                    {
                        get
                        {
#if UNITY_IPHONE || UNITY_IOS
		                    return SpecialOffer1ProductIdApple;
#else
		                    return SpecialOffer1ProductIdGoogle;
#endif
                        }
                    }

                    //  스페셜 오퍼2 - 정하트배너 (레벨 29 이상)
                    public const int SpecialOffer2UnlockLevel               = 29;
                    public const int SpecialOffer2GoodsId                   = 240002;
                    public const string SpecialOffer2ProductIdGoogle = "gg_gb_10479_offer2";
                    public const string SpecialOffer2ProductIdApple  = "as_gb_10479_offer2";

                    public static string SpecialOffer2ProductId
                    {
                        get
                        {
#if UNITY_IPHONE || UNITY_IOS
		                    return SpecialOffer2ProductIdApple;
#else
		                    return SpecialOffer2ProductIdGoogle;
#endif
                        }
                    }
	                #endregion

                    #region Customer Service
                    public const string CSEmailAddr = "support@example-studio.example";
	                public const string CSEmailSubject = "[Star Chasers] I have a request";
	                public static string CSEmailBody
	                {
		                get
		                {
			                System.Text.StringBuilder text = new System.Text.StringBuilder();
			                text.Append(string.Format("1. User ID: {0}\n", DorroRa.Service.MPServiceFacade.Platform.UserID ));
			                text.Append("2. Choose a category:\n");
			                text.Append("  1) Technical issue\n");
			                text.Append("  2) Purchase issue\n");
			                text.Append("  3) Account issue\n");
			                text.Append("  4) Gameplay issue\n");
			                text.Append("  5) Others\n");
			                text.Append("3. Details:\n\n\n\n");
			                text.Append("4. The date and time of occurrence: MM-DD-YY, hh-mm PST\n");
			                text.Append("------------------------------------------------\n");
			                text.Append("Personal Information Collection and Usage Agreement.\n\n");
			                text.Append("Example Studio may request for customer’s personal information, including but not limited to ID, email, phone number, attachment, image, written description, purchase history and any identifiers, that we believe to be relevant and required to proceed customer’s request.\n\n");
			                text.Append("By sending us an email, or submitting the request form, we will assume that you have agreed to the Personal Information Collection and Usage Agreement, in order to continue your request process. Customer’s personal information will be exterminated after three years of preservation.");
			                return text.ToString();
		                }
	                }
                #endregion

                public static readonly int StoryLevel                   = 5;
				        public static readonly int MAX_HEART_COUNT              = 5;
        }
				#endregion

				#region IN_GAME_SCORE_DEFINE
				public static class InGameScoreDefine
				{
						public static readonly int BlockMatch_3             = 20;
						public static readonly int BlockMatch_4             = 30;
						public static readonly int BlockMatch_5             = 40;

						public static readonly int HyperBangBonus           = 500;
						public static readonly int BombBangBonus            = 500;

						public static readonly int NormalBangByHyper        = 60;
						public static readonly int NormalBangByInGameItem   = 100;

						public static readonly int MissionBonus_BlockClear  = 100;
						public static readonly int MissionBonus_HyperClear  = 100;

						public static readonly int MissionBonus_CakeMove    = 3000;

						public static readonly int Remove_Lava              = 20;

						public static readonly int RemainTurnBonus          = 500;
				}
        #endregion
    }
}
