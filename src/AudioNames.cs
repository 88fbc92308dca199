/*
 * Maps readable member names to the string names of sound-effect and background-music clips,
 * grouped by the game area that uses them. It has no methods and keeps no state beyond
 * constant-valued strings, so callers only read a member and pass the string on. Most members are
 * complete clip names, but two in-game entries are templates with a {0} slot that callers must
 * fill with string.Format before use. Some clip names are shared by more than one member, so those
 * members always yield the same sound.
 */
using UnityEngine;

/// <summary>
/// Holds only nested static classes, so members are reached as AudioNames.InGame.Hint and so on,
/// and no instance is ever needed.
/// </summary>
public class AudioNames
{
    /// <summary>
    /// Because these are static readonly fields rather than const, callers read each value at run
    /// time from this class instead of having it copied into their own compiled code, so editing a
    /// string here takes effect without recompiling callers.
    /// </summary>
    public static class InGame //ingame  
    {
        /// <summary>
        /// 모모팝소리
        /// </summary>
        public static readonly string DorroRa = "SFX_UI_Dorrora";
        /// <summary>
        /// awesome 소리
        /// </summary>
        public static readonly string Awesome = "SFX_UI_Combo_Awesome";
        /// <summary>
        /// good 소리
        /// </summary>
        public static readonly string Good = "SFX_UI_Combo_Good";
        /// <summary>
        /// great 소리
        /// </summary>
        public static readonly string Great = "SFX_UI_Combo_Great";

        /// <summary>
        /// 블럭 힌트 소리
        /// </summary>
        public static readonly string Hint = "SFX_Block_Hint";
        /// <summary>
        /// 블럭 스위치 소리
        /// </summary>
        public static readonly string SFX_Block_Switch = "SFX_Block_Switch";
        /// <summary>
        /// 블럭 Return 소리
        /// </summary>
        public static readonly string Return = "SFX_Block_Return";

        /// <summary>
        /// Several members here are named exactly like their value, with the SFX_ prefix kept,
        /// while others use a short alias; both kinds are used the same way.
        /// </summary>
        public static readonly string SFX_Block_Drop = "SFX_Block_Drop";
        /// <summary>
        /// Format template, not a clip name: string.Format(SelectedBonusBlockOnMissionClear, 3)
        /// gives "SFX_Block_Bonus_3". Passing it unformatted would ask for a name still containing
        /// the literal "{0}".
        /// </summary>
        public static readonly string SelectedBonusBlockOnMissionClear = "SFX_Block_Bonus_{0}";
        /// <summary>
        /// Also a template: string.Format(BurstDefaultBlock, 2) gives "SFX_Block_Combo_2". The
        /// caller decides which number fills the slot, so each number needs its own clip under that
        /// name.
        /// </summary>
        public static readonly string BurstDefaultBlock = "SFX_Block_Combo_{0}";
        /// <summary>
        /// Holds the same string as MixBallByBooster, so creating a special block and the booster
        /// effect play one clip; changing one field does not change the other.
        /// </summary>
        public static readonly string CreateHyper = "SFX_Block_Create_Special";
        public static readonly string StripeTriangle = "SFX_Block_Hyper_Stripe_Triangles";
        public static readonly string TriangleTriangle = "SFX_Block_Hyper_Triangles_Triangles";
        public static readonly string StripeStripe = "SFX_Block_Hyper_Stripe_Stripe";
        public static readonly string RainbowRainbow = "SFX_Block_Hyper_Rainbow_Rainbow";
        /// <summary>
        /// 무지개 + 무지개 합체없이 단독으로 팡팡 터지는 소리
        /// </summary>
        public static readonly string RainbowRainbowBreak = "SFX_Block_Hyper_Break_Rainbow";
        /// <summary>
        /// The Rainbow* pairs name the two block kinds combined, matching the Hyper part of their
        /// clip names; RainbowRainbowBreak above is a separate clip from RainbowRainbow.
        /// </summary>
        public static readonly string RainbowFlower = "SFX_Block_Hyper_Rainbow_Flower";
        public static readonly string RainbowSnowflake = "SFX_Block_Hyper_Rainbow_Snowflake";
        public static readonly string RainbowStripe = "SFX_Block_Hyper_Rainbow_Stripe";
        public static readonly string RainbowTriangle = "SFX_Block_Hyper_Rainbow_Triangle";
        public static readonly string SFX_Block_Hyper_Rainbow_Target = "SFX_Block_Hyper_Rainbow_Target";
        public static readonly string Rainbow = "SFX_Block_Rainbow";
        public static readonly string RainbowBreak = "SFX_Block_RainbowBreak";
		public static readonly string SFX_Block_RainbowMove = "SFX_Block_RainbowMove";
        /// <summary>
        /// Same string as RainbowBallByBooster further down, so both members resolve to one clip.
        /// </summary>
        public static readonly string CreateRainbow = "SFX_Block_Create_Rainbow";
        public static readonly string Flower = "SFX_Block_Flower";
        public static readonly string Snowflake = "SFX_Block_Snowflake";
        public static readonly string Stripe = "SFX_Block_Stripe";
        public static readonly string Triangle = "SFX_Block_Triangle";

        public static readonly string RemoveJelly = "SFX_Block_Break_Tile";
        public static readonly string RemovePrison = "SFX_Block_Break_Chain";

        public static readonly string CreateLava = "SFX_Block_Create_Lava";
        public static readonly string RemoveLava = "SFX_Block_Break_Lava";

        /// <summary>
        /// 시한폭탄이 보이기 시작할때
        /// </summary>
        public static readonly string AlertBomb = "SFX_Block_Bomb_Alert";
        /// <summary>
        /// 시한폭탄이 터질때
        /// </summary>
        public static readonly string BreakBomb = "SFX_Block_Break_Bomb";

        public static readonly string BreakQuestionBox = "SFX_Block_Break_Box";
        public static readonly string BreakStone = "SFX_Block_Break_Stone";
        /// <summary>
        /// BreakBush points at the second stone-break clip, so it differs from BreakStone only by
        /// the _1 suffix.
        /// </summary>
        public static readonly string BreakBush = "SFX_Block_Break_Stone_1";

        public static readonly string BangBomb = "SFX_Block_Bomb";
        public static readonly string BreakLock = "SFX_Block_Break_Lock";
        public static readonly string BreakLockChain = "SFX_Block_Break_Lock_1";
        public static readonly string BreakShield = "SFX_Block_Break_Shield";
        public static readonly string ChangeStar = "SFX_Block_Change_Star";
        public static readonly string BreakStar = "SFX_Block_Star";

        public static readonly string BreakSticky = "SFX_Block_Break_Sticky";
        public static readonly string BreakSticky_fly = "SFX_Block_Break_Sticky_1";

        public static readonly string FindBell = "SFX_Block_Find_Bell";

        /// <summary>
        /// The value is the tornado break clip even though the member is called BreakRock; code
        /// that looks it up by value will find it under that clip name.
        /// </summary>
        public static readonly string BreakRock = "SFX_Block_Break_Tornado";

        public static readonly string RockLaugh = "SFX_Block_Tornado";

        /// <summary>
        /// The Star_ clips are shared across groups: Star_1 is ChangeMedal below, Star_2 is
        /// Popup.GameResult_ChangeMedal, and this member uses Star_4.
        /// </summary>
        public static readonly string UI_PlusStarCount = "SFX_UI_Star_4";
        public static readonly string UI_MissionCount = "SFX_UI_MissionCount";
        public static readonly string PlusTurn = "SFX_Item_AddTurn";

        //부스터 사용시
        public static readonly string MixBallByBooster = "SFX_Block_Create_Special";
        /// <summary>
        /// Duplicates CreateRainbow, so the booster and normal rainbow creation cannot sound
        /// different unless one value is changed.
        /// </summary>
        public static readonly string RainbowBallByBooster = "SFX_Block_Create_Rainbow";
        public static readonly string MomoPunch = "SFX_Item_Punch";
        public static readonly string SamBomb = "SFX_Item_Bomb";
        public static readonly string DanmaArms = "SFX_Item_Arm";

        /// <summary>
        /// 인게임 결과창에서 메달앞뒤 뒤집히는 이펙트 나올때
        /// </summary>
        public static readonly string ChangeMedal = "SFX_UI_Star_1";
        public static readonly string UI_SlideFast = "SFX_UI_SlideFast";

        //skill 발동시
        public static readonly string SkillStart = "SFX_Skill_Start";
        /// <summary>
        /// Plain name without a suffix, so it never equals a string produced from the
        /// SelectedBonusBlockOnMissionClear template, which always ends in _ and the filled number.
        /// </summary>
        public static readonly string SelectedAsSkillTarget = "SFX_Block_Bonus";

        public static readonly string BlockRemoveSkillStart = "SFX_Skill_Remove";
        public static readonly string BlockChangeSkillStart = "SFX_Skill_Color";
        public static readonly string BlockChangeSkillExecuted = "SFX_Block_Color";

        /// <summary>
        /// The three plus-turn skill entries differ only in the _1, _2 and _3 suffixes, each its
        /// own clip.
        /// </summary>
        public static readonly string PlusTurnSkillStart = "SFX_Skill_Move_1";
        public static readonly string PlusTurnSkillPopNumber = "SFX_Skill_Move_2";
        public static readonly string PlusTurnSkillPopPico = "SFX_Skill_Move_3";

        //노머치
        public static readonly string NoMatch = "SFX_UI_NoMatch";
        /// <summary>
        /// Paired with NoMatch above: one sound for the no-match notice and a separate mix clip for
        /// the shuffle that follows.
        /// </summary>
        public static readonly string ShuffleAfterNoMatch = "SFX_Block_Mix";
    
        public static readonly string SFX_Block_Target = "SFX_Block_Target";
        public static readonly string SFX_Block_TargetErase = "SFX_Block_TargetErase";
        public static readonly string SFX_Block_Hyper_Stripe_Target = "SFX_Block_Hyper_Stripe_Target";
        public static readonly string SFX_Block_Hyper_Triangles_Target = "SFX_Block_Hyper_Triangles_Target";
        public static readonly string SFX_Block_Hyper_Target_Target = "SFX_Block_Hyper_Target_Target";
    }

    /// <summary>
    /// Lobby and map-screen sounds; the Rocket_ and Planet_ entries are numbered Chapter_Open clips
    /// 1 to 5.
    /// </summary>
    public static class Lobby
    {
        /// <summary>
        /// 맵에서 다른 맵넘어가는 것
        /// </summary>
        public static readonly string SceneSwitch = "SFX_UI_Scene_1";
        /// <summary>
        /// UI에 XButton으로 화면 넘어가는 것
        /// </summary>
        public static readonly string XButton_SceneSwitch = "SFX_UI_Scene_2";

        public static readonly string MoveChapter = "SFX_UI_Chapter_Move";
        public static readonly string Chapter_Clear = "SFX_UI_ChapterClear";
        public static readonly string Chapter_Clear_All = "SFX_UI_ChapterClear_1";
        public static readonly string Chapter_Gimmick = "SFX_UI_Chapter_Gimmick";
        public static readonly string Rocket_Come = "SFX_UI_Chapter_Open_1";
        public static readonly string Rocket_Board = "SFX_UI_Chapter_Open_2";
        public static readonly string Rocket_Move = "SFX_UI_Chapter_Open_3";
        public static readonly string Planet_Open = "SFX_UI_Chapter_Open_4";
        public static readonly string Planet_Open_Star = "SFX_UI_Chapter_Open_5";
        public static readonly string StageClear_MoveMomo = "SFX_UI_StageClear";
        public static readonly string StageClear_AttachStar = "SFX_UI_StageClear_1";
        public static readonly string PlayButtonChange = "SFX_UI_Button_Start";
    }

	/// <summary>
	/// Popup and button sounds; a few are also used in game, as their trailing notes mark.
	/// </summary>
	public static class Popup
	{
        public static readonly string CommonButton = "SFX_UI_Button_Common";
        public static readonly string SelectStageButton = "SFX_UI_Button_Select";
        public static readonly string PlayButton = "SFX_UI_Button_Play";

        public static readonly string GameStart_Open = "SFX_UI_Popup_Level";
        public static readonly string GameStart_OpenBooster = "SFX_UI_OpenBooster"; //ingame
        public static readonly string Mission_Start = "SFX_UI_Popup_Start"; //ingame
        public static readonly string Mission_Clear = "SFX_UI_Popup_Clear"; //ingame
        public static readonly string NewTransportPopup_Open = "SFX_UI_Popup_Rule";
        public static readonly string Popup_Open = "SFX_UI_Popup_Common";
		public static readonly string ContinuePopup_Open = "SFX_UI_Popup_Continue";

		public static readonly string DailyBonusBounce = "SFX_UI_Bonus_1";
		public static readonly string DailyBonusPop_Reward = "SFX_UI_Bonus";

		public static readonly string CommonPop_Reward = "SFX_UI_Popup_Reward";

		/// <summary>
		/// Differs from InGame.ChangeMedal, which uses Star_1, so the two medal sounds are separate
		/// clips.
		/// </summary>
		public static readonly string GameResult_ChangeMedal = "SFX_UI_Star_2";
		public static readonly string GameResult_ClearCoin = "SFX_UI_Clear_Coin";
		public static readonly string GameResult_FailHeartBreak = "SFX_UI_Fail";
		public static readonly string Continue = "SFX_UI_Continue";

        public static readonly string StoryCut_Open = "SFX_UI_Story_Cut";

        public static readonly string Giftbox_Open = "SFX_UI_Giftbox";

        public static readonly string Buy_Success = "SFX_UI_Buy";

        public static readonly string Transport_Board = "SFX_UI_Boarding";
        public static readonly string Transport_Select = "SFX_UI_ChoiceVehicle";

        public static readonly string Reward_Success = "SFX_UI_Button_Reward";
    }

    /// <summary>
    /// Holds a single clip name.
    /// </summary>
    public static class CorpLogo
    {
        public static readonly string MomoBI = "SFX_UI_BI";
    }

    /// <summary>
    /// Music track names; the group mixes readonly fields and get-only properties.
    /// </summary>
    public static class BGM
    {
        public static readonly string Intro = "BGM_Intro";
        /// <summary>
        /// A get-only property returns the same literal on every read; like the readonly fields,
        /// callers cannot assign it, and the value comes from the getter rather than from static
        /// initialization.
        /// </summary>
        public static string Lobby { get { return "BGM_Lobby"; } }
        public static readonly string InGame = "BGM_Game_1";
        /// <summary>
        /// Separate track from InGame, so switching between them is the caller's choice; this class
        /// only supplies the two names.
        /// </summary>
        public static string InGameOnNoManyTurns { get { return "BGM_GameFast_1"; } }
        public static readonly string BGM_Clear = "BGM_Clear";
        /// <summary>
        /// Bronze and silver results share one track, while gold has its own below.
        /// </summary>
        public static string GameResult_BronzeSilver { get { return "BGM_Result_1"; } }
        public static string GameResult_Gold { get { return "BGM_Result_2"; } }
        public static readonly string Continue = "BGM_Continue";
        public static readonly string Fail = "BGM_Fail";
    }
}
