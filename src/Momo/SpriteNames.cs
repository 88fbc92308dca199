using UnityEngine;

namespace Momo
{
    /// <summary>
    /// 스프라이트의 이름을 관리합니다.<br />
    /// NGUI에서 참조했던 메소드 일부를 구현해보는 중입니다.
    /// </summary>
	public static class SpriteNames
    {
        /// <summary>
        /// 게임 내부에서 사용되는 이펙트 스프라이트 이름을 포함합니다.
        /// </summary>
        public static class Effect
        {
            /// <summary>
            /// These names are looked up as sprites at runtime. A misspelt value is only found when
            /// the lookup runs, not at compile time.
            /// </summary>
            public static readonly string MomoInRainbow1 = "eft_momo00";
            public static readonly string MomoInRainbow2 = "eft_momo01";
            public static readonly string Heart = "eft_special_heart2";
            public static readonly string Ray = "eft_special_light";
            public static readonly string BombWarning = "eft_bomb_warning";
            public static readonly string QuestionBoxAura = "eft_box_light";
        }


        /// <summary>
        /// 게임 내부에서 사용되는 블록 스프라이트 이름을 포함합니다.<br />
        /// 다른 곳에서 사용하는 스프라이트 이름을 어느 정도 포함합니다만, 모두 는 아닙니다!
        /// </summary>
        public static class Block
        {
            /// <summary>
            /// 단계에 맞는 젤리 스프라이트명을 리턴합니다.
            /// </summary>
            /// <param name="step">
            /// 젤리의 단계입니다.
            /// </param>
            /// <returns>젤리와 관련된 스프라이트명을 리턴합니다.</returns>
            public static string GetJellySpriteName(int step)
            {
                // The step goes straight into JellyNameFormat with no padding. For example, step 1
                // gives "Block_jelly1_00", which equals Jelly1, and step 2 gives
                // "Block_jelly2_00", which equals Jelly2.
                return string.Format(JellyNameFormat, step);
            }


            /// <summary>
            /// 돌의 단계를 받아 돌의 스프라이트 이름을 리턴합니다.<br />
            /// 단계는 1부터 시작합니다.
            /// </summary>
            /// <param name="step">돌의 단계. 블록의 체력치이기도 합니다. 1부터 시작합니다.</param>
            /// <returns>스프라이트의 이름.</returns>
            public static string GetStoneSpriteName(int step)
            {
                // The step starts at 1, but the sprite suffix starts at 0, hence the minus one.
                // For example, step 1 gives "Block_stone_00" and step 4 gives "Block_stone_03".
                // The "0" in the format is fixed, so step 11 gives "Block_stone_010", and step 0
                // gives "Block_stone_0-1".
                return string.Format(StoneNameFormat, step - 1);
            }


            /// <summary>
            /// 얼음 블록의 단계를 받아 얼음 블록의 스프라이트 이름을 리턴합니다.
            /// </summary>
            /// <param name="step">단계. 1부터 시작합니다.</param>
            /// <returns>해당 단계의 얼음 블록 스프라이트의 이름을 리턴합니다.</returns>
            public static string GetIceSpriteName(int step)
            {
                // BlockPak pads to two digits. Step 3 gives "Block_jelly03" and step 12 gives
                // "Block_jelly12". The result contains no underscore, so these names never collide
                // with the JellyNameFormat names, which end in "_00".
                return string.Format(BlockPak, step);
            }


            /// <summary>
            /// 사슬 블록의 단계를 받아 사슬 블록의 스프라이트 이름을 리턴합니다.
            /// </summary>
            /// <param name="step">단계. 0부터 시작합니다.</param>
            /// <returns>해당 단계의 사슬 블록 스프라이트의 이름을 리턴합니다.</returns>
            public static string GetChainSpriteName(int step)
            {
                // The step is used as given, starting at 0. Step 0 gives "Block_chain_0", with no
                // padding.
                return string.Format(ChainFormat, step);
            }


            // Block_jellyXX와 같은 엉뚱한 이름들은 해당 클래스의 메소드를 이용해 스프라이트 이름을 불러오거나, SimpleBlockInformation 등을 이용해 스프라이트 이름을 불러오십시오.


            /// <summary>
            /// 스페셜 블록 AM2DAnimation에서 사용되는 적용되는 블록 이름 양식입니다.
            /// </summary>
            public static readonly string SpecialBlockFormat = "Block_{0}_{1}";

            /// <summary>
            /// 스페셜 블록 Idle 상황 AM2DAnimation에서 사용되는 적용되는 이펙트 오브젝트 이름 양식입니다.
            /// </summary>
            public static readonly string SpecialBlockIdleEffectFormat = "Block_{0}_{1}_eff";

            /// <summary>
            /// 블록 에셋의 스프라이트명의 prefix 입니다.<br/>
            /// 예) <br />
            /// Block_1_1, Block_2_0, ...<br />
            /// Block_triangle, ...<br />
            /// 이런 네이밍은 스프라이트의 이름이 Block_1 짜리가 1 개 여도, Block_2가 수십 개 있기 때문에, 해결할 방법이 없었기 때문입니다.
            /// </summary>
            public static readonly string BlockPrefix = "Block_";

            /// <summary>
            /// 최종지점 배경, 결과, 인게임 screen의 애니메이션의 Current Animation 이 최종지점을 배경에서 나타내는 애니메이션으로 지정될 경우<br />
            /// 애니메이션 이름 중 postFix 부분에 들어가는 이름
            /// </summary>
            public static readonly string DefaultPostFixOfAnimationBlock = string.Empty;

            /// <summary>
            /// 서프라이즈 블록에서 사용되는 postFix입니다.
            /// </summary>
            public static readonly string SurprisePostFix = string.Empty;

            /// <summary>
            /// 테이크 더 레인보우 블록에서 사용하는 postfix 입니다.
            /// </summary>
            public static readonly string TakeTheRainbow = string.Empty;

            /// <summary>
            /// 레인보우 공의 스프라이트입니다.<br />
            /// </summary>
            public static readonly string RainbowBall = "RainbowBall";

            /// <summary>
            /// 레인보우 블록의 스프라이트입니다.
            /// 해당 스프라이트는 RainbowBall 스프라이트를 가져다 씁니다.<br />
            /// </summary>
            public static readonly string Rainbow = "block_rainbow_00";

            /// <summary>
            /// UFO의 스프라이트입니다.
            /// </summary>
            public static readonly string UFO = "UFO";

            /// <summary>
            /// 프라이팬 block type 중 1번째인 블록의 스프라이트 이름
            /// </summary>
            public static readonly string Cupcake1 = "Block_bell_blue";

            /// <summary>
            /// 프라이팬 block type 중 2번째인 블록의 스프라이트 이름
            /// </summary>
            public static readonly string Cupcake2 = "Block_bell_green";

            /// <summary>
            /// 프라이팬 block type 중 3번째인 블록의 스프라이트 이름
            /// </summary>
            public static readonly string Cupcake3 = "Block_bell_orange";

            /// <summary>
            /// 하이퍼 블록 별로 삼각형과 구분되는 postfix 입니다.
            /// </summary>
            public static readonly string HyperTrianglePostfix = "_triangle";

            /// <summary>
            /// 하이퍼 블록 별로 꽃 모양과 구분되는 postfix 입니다.
            /// </summary>
            public static readonly string HyperFlowerPostfix = "_flower";

            /// <summary>
            /// 하이퍼 블록 별로 눈꽃 모양과 구분되는 postfix 입니다.
            /// </summary>
            public static readonly string HyperStarPostfix = "_snow";

            /// <summary>
            /// 하이퍼 블록 별로 4방향과 구분되는 postfix 입니다.
            /// </summary>
            public static readonly string Hyper4VrtPostfix = "rocket";

            /// <summary>
            /// 하이퍼 블록 별로 청소하는 공으로의 변신을 구분하는 postfix 입니다.
            /// </summary>
            public static readonly string HyperTargetBallPostfix = "target";

            /// <summary>
            /// 하이퍼 블록 별로 폭탄공으로의 변신을 구분하는 postfix 입니다.
            /// </summary>
            public static readonly string HyperBoomBallPostfix = "bomb";

            /// <summary>
            /// 돌 블록의 몸통 부분 스프라이트 이름입니다.
            /// </summary>
            public static readonly string RockBody = "Block_stone";

            /// <summary>
            /// 폭탄 블록의 색상과 상관 없이 고유하게 가져야 할 PREFIX 문자열입니다.
            /// </summary>
            public static readonly string BombPrefix = "Block_bomb_";

            /// <summary>
            /// 상자 블록의 색상과 상관 없이 고유하게 가져야할 PREFIX 문자열입니다.
            /// </summary>
            public static readonly string GiftBoxPrefix = "Block_box_";

            /// <summary>
            /// 랜덤박스 블록의 색상과 상관 없이 고유하게 가져야할 PREFIX 문자열입니다.
            /// </summary>
            public static readonly string StarPrefix = "Block_star_";

            /// <summary>
            /// 별 블록의 도형 스프라이트 이름입니다.
            /// </summary>
            public static readonly string StarShapeBeforeChange = "sqc_star_00";

            /// <summary>
            /// 별 블록의 도형 형성 시 스프라이트 이름의 PREFIX 값입니다.
            /// </summary>
            public static readonly string StarShapePrefixBeforeChange = "sqc_star_";

            /// <summary>
            /// 펜화 애니메이션에서 기본 펜화에서 가져다 쓰는 로켓 블록의 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultRocket = "Block_9_rocket";

            /// <summary>
            /// 펜화 애니메이션에서 기본 펜화에서 가져다 쓰는 투구 블록의 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultFlower = "Block_Representative_flower";

            /// <summary>
            /// 펜화 애니메이션에서 기본 펜화에서 가져다 쓰는 기사투구 블록의 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultTriangle = "Block_Representative_triangle";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 로켓 두 개 애니메이션에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultDoubleRocket = "Block_Representative_mix_RcRc";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 기사투구와 로켓 블록에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultRocketTriangle = "Block_Representative_mix_FRc";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 투구와 기사투구 블록에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultTriangleFlower = "Block_Representative_mix_FT";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 로켓과 무지개 블록에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultRocketRainbow = "Block_Representative_mix_RnRc";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 기사투구와 무지개 블록에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultTriangleRainbow = "Block_Representative_mix_RnT";

            /// <summary>
            /// 관련 하이퍼 블록만 사라지는 펜화 애니메이션 속에서 무지개 두 개 에셋에 사용되는 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultDoubleRainbow = "Block_Representative_mix_RnRn";

            /// <summary>
            /// 펜화 애니메이션에서 기본 펜화에서 가져다 쓰는 UFO 폭탄 블록의 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultBoomBall = "Block_9_bomb";

            /// <summary>
            /// 펜화 애니메이션에서 기본 펜화에서 가져다 쓰는 UFO 청소로봇 블록의 스프라이트입니다.
            /// </summary>
            public static readonly string DefaultTargetBall = "Block_9_target";

            /// <summary>
            /// 돌 블록의 스프라이트 이름의 포맷입니다.<br />
            /// 0부터 시작합니다.<br />
            /// 현재 0 ~ 3까지 4개의 스프라이트가 있으므로, 인자값은 0 ~ 3입니다.<br />
            /// 또 사용되는 원본 스프라이트는 1 ~ 4입니다.
            /// </summary>
            public static readonly string StoneNameFormat = "Block_stone_0{0}";

            /// <summary>
            /// 보물상자 블록의 스프라이트 이름의 포맷입니다.
            /// 0 ~ 31까지의 상자가 존재하므로, 인자값은 그대로 사용합니다.
            /// </summary>
            public static readonly string MoonosJewelBoxNameFormat = "Jewelbox_{0}_{1}";

            /// <summary>
            /// 눈꽃 블록의 스프라이트 이름 포맷. 1부터 시작합니다.
            /// </summary>
            public static readonly string SnowFlakeNameFormat = "fpop_ingame_honey_00{0}";

            /// <summary>
            /// 사슬 블록의 각 단계 텍스쳐 파일 이름 포맷. 0부터 시작합니다.
            /// </summary>
            public static readonly string ChainFormat = "Block_chain_{0}";

            /// <summary>
            /// 무지 블록의 홀 아이콘 이미지 이름 형식입니다. 
            /// 해당 에셋의 이미지는 1부터 7까지를 가지고 있습니다.
            /// </summary>
            public static readonly string HoleNameFormat = "ingame_hole_{0:00}";

            /// <summary>
            /// 무지 블록의 해당 배경을 나타내는 스프라이트의 외곽선 스프라이트입니다.
            /// </summary>
            public static readonly string HoleAuraNameFormat = "ingame_hole_{0:00}_light";

            /// <summary>
            /// 자물쇠 블록의 디폴트 이미지 이름입니다.
            /// </summary>
            public static readonly string Lock = "Block_lock";

            /// <summary>
            /// 자물쇠 블록의 사슬 연결 덩어리의 이미지 이름입니다.
            /// </summary>
            public static readonly string LockChainConnector = "Block_rock_chain01";

            /// <summary>
            /// 자물쇠 블록의 세로 연결 사슬 이미지 이름입니다.
            /// </summary>
            public static readonly string VerticalLockChain = "Block_rock_chain02";

            /// <summary>
            /// 자물쇠 블록의 가로 연결 사슬 이미지 이름입니다.
            /// </summary>
            public static readonly string CenteralLockChain = "Block_rock_chain03";

            /// <summary>
            /// 자물쇠 블록의 파괴 시 나타나는 사슬 연결 덩어리의 이미지 이름입니다.
            /// </summary>
            public static readonly string LockChainConnectorBreak = "sqc_chain01";

            /// <summary>
            /// 자물쇠 블록의 파괴 시 나타나는 세로 사슬 연결 이미지 이름입니다.
            /// </summary>
            public static readonly string VerticalLockChainBreak = "sqc_chain02";

            /// <summary>
            /// 자물쇠 블록의 파괴 시 나타나는 가로 사슬 연결 이미지 이름입니다.
            /// </summary>
            public static readonly string CenteralLockChainBreak = "sqc_chain03";

            /// <summary>
            /// 얼음 블록의 프리팹 이미지 이름입니다.<br />
            /// 0 부터 4까지의 단계가 있습니다.
            /// </summary>
            public static readonly string BlockPak = "Block_jelly{0:00}";

            /// <summary>
            /// 보석 블록의 스프라이트 이름의 포맷입니다.<br />
            /// 1개의 종류가 있으며, 0단계와 1단계의 스프라이트가 특별히 1종입니다.
            /// </summary>
            public static readonly string JewelryNameFormat = "Block_Jewelry_{0:00}";

            /// <summary>
            /// 보석 블록의 0단계와 1단계 스프라이트 이름입니다.
            /// </summary>
            public static readonly string Jewelry = "Block_Jewelry_00";

            /// <summary>
            /// 미션 창에 표시되는 젤리 블록의 이미지 이름입니다.
            /// </summary>
            public static readonly string Drawing = "mini_mission_jelly";

            /// <summary>
            /// 외곽 타일 블록의 스프라이트 이름입니다.
            /// </summary>
            public static readonly string ColorTile = "Block_ColorTile";

            /// <summary>
            /// 젤리 블록들의 스프라이트 이름의 포맷입니다. 1 종류가 있으며, 1부터 시작합니다.
            /// </summary>
            public static readonly string JellyNameFormat = "Block_jelly{0}_00";

            /// <summary>
            /// 1번 젤리 블록의 고유한 스프라이트 이름입니다.
            /// </summary>
            public static readonly string Jelly1 = "Block_jelly1_00";

            /// <summary>
            /// 2번 젤리 블록의 고유한 스프라이트 이름입니다.
            /// </summary>
            public static readonly string Jelly2 = "Block_jelly2_00";
        }


        /// <summary>
        /// 밸브 관련 스프라이트 이름들입니다.
        /// </summary>
        public static class Valve
        {
            /// <summary>
            /// Each valve icon is picked by the block it produces. The field name and the sprite
            /// suffix do not always use the same word.
            /// </summary>
            public static readonly string ValveIcon_Bomb = "ingame_faucet_bomb";
            public static readonly string ValveIcon_Chameleon = "ingame_faucet_star";
            public static readonly string ValveIcon_GiftBox = "ingame_faucet_box";
            public static readonly string ValveIcon_Fan = "ingame_faucet_stone";
        }


        /// <summary>
        /// AM2D Image 와 Text 팝업 애니메이션에서 사용되는 스프라이트 이름들입니다.
        /// </summary>
        public static class ImageTextPopup
        {
            /// <summary>
            /// These names are used for the combo text popups.
            /// </summary>
            public static readonly string Good = "txt_good";
            public static readonly string Great = "txt_great";
            public static readonly string Excellent = "txt_excellent";
            public static readonly string DorroRa = "txt_dorrora";
            public static readonly string NoMatch = "txt_nomatch";
        }

        /// <summary>
        /// 로비 스프라이트 이름을 모아놓은 네임스페이스입니다.
        /// </summary>
        public static class Lobby
        {
            /// <summary>
            /// 별 도형 스프라이트 이름을 가져옵니다.
            /// </summary>
            public static string GetStarShape(eStarShape shape)
            {
                // Any shape value not listed here returns an empty string instead of throwing. A
                // caller has to treat the empty string as "no sprite".
                switch (shape)
                {
                    // Each of the four shapes maps to a numbered star sprite. Adding an enum value
                    // without adding a case here falls through to the default branch.
                    case eStarShape.eShapeStar:
                        return "Star_star1";
                    case eStarShape.eShapeBigCircle:
                        return "Star_star2";
                    case eStarShape.eShapeSmallCircle:
                        return "Star_star3";
                    case eStarShape.eShapeConnectionLine:
                        return "Star_star4";
                    default: return string.Empty;
                }
            }

            /// <summary>
            /// These are the medal-state sprites for the lobby map. Each state points to exactly
            /// one sprite.
            /// </summary>
            public static readonly string MedalWhitening = "map_ui_point_whitening";
            public static readonly string MedalNoneOpen = "map_ui_point_off";
            public static readonly string MedalOpenSelect = "bg_lobby_star_select";
            public static readonly string MedalOpenDisable = "bg_lobby_star_disable";
            public static readonly string MedalBronze = "bg_lobby_star_bronze";
            public static readonly string MedalSilver = "bg_lobby_star_silver";
            public static readonly string MedalGold = "bg_lobby_star_gold";
            public static readonly string StoryMedalWhitening = "map_ui_point_story_whitening";
            /// <summary>
            /// The story medal name ends in "_0".
            /// </summary>
            public static readonly string StoryMedal = "map_ui_point_story_0";

            /// <summary>
            /// 점수 목표량 미션을 나타내는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string MissionGoldScore = "mission_cha_momo";

            /// <summary>
            /// 지워야 할 블럭 수에 관한 옵젝 목표를 나타내는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string MissionBlockClear = "mission_cha_danma";

            /// <summary>
            /// 특정 하이퍼 블록만 사라지기 미션을 나타내는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string MissionHyperClear = "mission_cha_sam";

            /// <summary>
            /// 케이크 블록 옮기기 미션을 나타내는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string MissionCakeMove = "mission_cha_ago";

            /// <summary>
            /// 젤리 문신 시켜서 문신 지우기 미션에 쓰이는 스프라이트 이름입니다.
            /// 캐릭터 이미지의 문제로 스프라이트는 분리됩니다.
            /// </summary>
            public static readonly string MissionJellyClear = "mission_cha_jelien";

            /// <summary>
            /// 알 옮기기 미션에 사용되는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string MissionEggClear = "mission_cha_moono";

            /// <summary>
            /// 도깨비 구슬 미션에서 사용되는 스프라이트 이름입니다.
            /// 캐릭터 이미지의 문제로 스프라이트는 분리됩니다.
            /// </summary>
            public static readonly string MissionDrawingClear = "mission_cha_moono";

            /// <summary>
            /// 별 보드에서 랫덤 박스 선택 시 던져지는 결과물에 사용되는 스프라이트 이름입니다.
            /// </summary>
            public static readonly string ConstellationReward = "btn_music_reward";

            /// <summary>
            /// 별 보드에서 일반 구간에서 쓰이는 별 메달 이미지의 이름입니다.
            /// </summary>
            public static readonly string ConstellationMedal = "Star_icon_star_small";

            /// <summary>
            /// 루비 상점 화면에서 사용하는 스프라이트 이름들의 포맷입니다.
            /// </summary>
            public static readonly string RubyShopPackageImage = "img_rubyPackImage_0{0}";
        }


        /// <summary>
        /// 아이템 스프라이트 이름에 대한 내용입니다.
        /// </summary>
        public static class Item
        {
            /// <summary>
            /// 아이템 번호를 입력받아 해당되는 스프라이트 이름을 리턴합니다.
            /// </summary>
            public static string Get(DorroRa.ItemId itemId)
            {
                // The sprite name is built from the enum's integer value, not its name. For
                // example, an item whose value is 7 maps to "item_7". Renumbering the enum changes
                // which sprite is loaded.
                return string.Format("item_{0}", (int)itemId);
            }

            /// <summary>
            /// 루비의 넘버를 입력받아 해당되는 스프라이트 이름을 리턴합니다.
            /// </summary>
            /// <param name="index"> 
            /// 01부터 03까지의 인덱스입니다.
            /// </param>
            /// <returns>루비의 스프라이트 이름을 리턴합니다.</returns>
            public static string Ruby(int index)
            {
                // A single "0" is prepended without padding. Index 1 gives "icon_ruby01", and
                // index 10 gives "icon_ruby010".
                return string.Format("icon_ruby0{0}", index);
            }

            /// <summary>
            /// 아이템 포맷입니다.
            /// </summary>
            public static readonly string ContinueItemFormat = "continue_item_{0}";

            /// <summary>
            /// 스테이지 이어하기 아이템의 종류를 타입에 맞게 반환합니다.
            /// </summary>
            /// <param name="goods">재화 종류</param>
            public static string GetContinueItemSpriteName(DorroRa.StageContinueGoods goods)
            {
                // Each continue option maps to a fixed code in the sprite name. Both rainbow-ball
                // options share "400", and the double option adds "x2".
                switch (goods)
                {
                    case DorroRa.StageContinueGoods.Move5:
                        return string.Format(ContinueItemFormat, "100");
                    case DorroRa.StageContinueGoods.Bomb5:
                        return string.Format(ContinueItemFormat, "200");
                    case DorroRa.StageContinueGoods.MixBall:
                        return string.Format(ContinueItemFormat, "300");
                    case DorroRa.StageContinueGoods.RainbowBall:
                        return string.Format(ContinueItemFormat, "400");
                    case DorroRa.StageContinueGoods.RainbowBallx2:
                        return string.Format(ContinueItemFormat, "400x2");
                }

                // A goods value not listed above returns null. Callers must check for null before
                // using the result as a sprite name.
                return null;
            }


            /// <summary>
            /// 재화 아이템인 포인트의 스프라이트 이름입니다.
            /// </summary>
            public static readonly string Point = "Lobby_menu_gold";

            /// <summary>
            /// 재화 아이템인 체력의 스프라이트 이름입니다.
            /// </summary>
            public static readonly string Heart = "Lobby_menu_heart";
        }

        /// <summary>
        /// 트랜스포트 스프라이트 이름을 모아놓은 네임스페이스입니다.
        /// </summary>
        public static class Transport
        {
            /// <summary>
            /// The argument is inserted unchanged. For example, 3 gives "car_3".
            /// </summary>
            public static readonly string TransportIconFormat = "car_{0}";
        }

        /// <summary>
        /// Each toggle has an on and an off sprite. The UI swaps between the two when the setting
        /// changes.
        /// </summary>
        public static class Setting
        {
            // 사운드 옵션 아이콘 on off
            public static readonly string SoundIconNameOn = "icon_setting_soundeffect_on";
            public static readonly string SoundIconNameOff = "icon_setting_soundeffect_off";

            // 배경 음악 아이콘 on off
            public static readonly string BgmIconNameOn = "icon_setting_music_on";
            public static readonly string BgmIconNameOff = "icon_setting_music_off";

            // 푸쉬 아이콘 on off
            public static readonly string NotiIconNameOn = "icon_setting_push_on";
            public static readonly string NotiIconNameOff = "icon_setting_push_off";

            /// <summary>
            /// The off sprite for how-to-play follows a different naming pattern from its on
            /// sprite.
            /// </summary>
            public static readonly string HowToPlayIconNameOn = "icon_setting_help";
            public static readonly string HowToPlayIconNameOff = "settings_howtoplay_off";

            // 게임 패드 아이콘 (google / apple)
            public static readonly string GpgsButtonIcon = "icon_games_controller";
            public static readonly string GameCenterButtonIcon = "icon_game_center";

            // 구글 / 애플 아이콘
            public static readonly string IntroGoogleIcon = "google_signin_btn_bg";
            public static readonly string IntroGameCenterIcon = "Apple_signin_btn_bg";
        }
    }
}
