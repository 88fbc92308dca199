/*
 * Holds the prefab and effect names that game code passes around as strings, gathered in one
 * static class with two nested groups. Every value repeats its field name exactly, except
 * MissionCheckIcon, so the field name is usually also the text being looked up. The top-level
 * fields cover board pieces and markers, InGame holds three more object names, and Effect holds
 * effect names, most of them starting with eff_. All are static readonly, so they are read at run
 * time rather than copied into callers.
 */
namespace Momo
{
	/// <summary>
	/// Renaming a field does not change its string. Editing a string changes the name every caller
	/// passes on, so the string must keep matching the asset it refers to.
	/// </summary>
	public static class PrefabNames
	{
		/// <summary>
		/// Spellings such as Addative and Overray are kept exactly as written, because the string
		/// itself is the name being looked up.
		/// </summary>
		public static readonly string BaseholdSelectionMark = "BaseholdSelectionMark";
		public static readonly string JewelForMission = "JewelForMission";
		public static readonly string Jewel = "Jewel";
		public static readonly string BaseholdMarker = "BaseholdMarker";
		/// <summary>
		/// Three effect-sprite variants differ only by name prefix: AddativeEffectSprite,
		/// AddativeColorAniEffect and VertexColorAniEffect.
		/// </summary>
		public static readonly string AddativeEffectSprite = "AddativeEffectSprite";
		public static readonly string AddativeColorAniEffect = "AddativeColorAniEffect";
		public static readonly string VertexColorAniEffect = "VertexColorAniEffect";
		public static readonly string BlendingEffectSprite = "BlendingEffectSprite";
		public static readonly string WhiteningBlockSprite = "WhiteningBlockSprite";
		public static readonly string WhiteningLevelElement = "WhiteningLevelElement";
		public static readonly string OverrayEffectSprite = "OverrayEffectSprite";
		public static readonly string Generator = "Generator";
		public static readonly string Jelly = "Jelly";
		public static readonly string Stone = "Stone";
		public static readonly string Block_Chain = "Block_Chain";
		public static readonly string Lava = "Lava";
		public static readonly string ScrollExitMark = "ScrollExitMark";

		/// <summary>
		/// EntranceHole and ExitHole come as a pair, each with a matching use effect in Effect.
		/// </summary>
		public static readonly string EntranceHole = "EntranceHole";
		public static readonly string ExitHole = "ExitHole";
		public static readonly string Volcano = "Volcano";
		public static readonly string Block_Ice = "Block_Ice";
		public static readonly string MoonosJewelBox = "MoonosJewelBox";
		public static readonly string Lock = "Lock";
		public static readonly string LockChain = "LockChain";
		public static readonly string DamagePoint = "DamagePoint";
		public static readonly string AngryTube = "AngryTube";
		public static readonly string HoneyFlake = "HoneyFlake";
		public static readonly string HoneyFlakeTrail = "HoneyFlakeTrail";
		public static readonly string BigHammer = "BigHammer";
		public static readonly string BigHammerEffect = "BigHammerEffect";
		/// <summary>
		/// This is the only field whose value differs from its name, so searching for the field
		/// name will not find the asset.
		/// </summary>
		public static readonly string MissionCheckIcon = "Mission_check";
		public static readonly string RainbowPointRay = "RainbowPointRay";
		public static readonly string RainbowPointRayPop = "RainbowPointRayPop";
		public static readonly string RainbowShineBasehold = "RainbowShineBasehold";
		public static readonly string BoosterPop = "BoosterPop";
		public static readonly string Jewelry = "Jewelry";
		public static readonly string JewelryBottle = "JewelryBottle";
		/// <summary>
		/// Block_PlusStar and Block_ColorTile follow the same Block_ prefix pattern as Block_Chain
		/// and Block_Ice.
		/// </summary>
		public static readonly string Block_PlusStar  = "Block_PlusStar";
		public static readonly string Block_ColorTile = "Block_ColorTile";

		#region EFFECT
		/// <summary>
		/// Effect prefab names, grouped by the gameplay element that spawns them.
		/// </summary>
		// Animation clip names of the in-game objects.
		public static class InGame
		{
			/// <summary>
			/// Of these three names, only Block_QuestionBox_Disturb and Block_Stone share a prefix.
			/// </summary>
			public static readonly string Block_QuestionBox_Disturb = "Block_QuestionBox_Disturb";
			public static readonly string Block_Stone = "Block_Stone";
			public static readonly string Oni_Break = "Oni_Break";
		}

		/// <summary>
		/// Names are grouped by the comment above each block. Most start with eff_, except
		/// BoostItem, the two target FlyingObject names and RainbowBalllBurst.
		/// </summary>
		public static class Effect
		{
			// 마법의 폭탄 프리뷰
			public static readonly string eff_magicbomb_guide = "eff_magicbomb_guide";

			// 스킬 블럭
			public static readonly string eff_skill_blockbreak = "eff_skill_blockbreak";
			/// <summary>
			/// Differs from eff_skillblock_rainbow_idle only by the suffix, so the two must not be
			/// swapped.
			/// </summary>
			public static readonly string eff_skillblock_rainbow = "eff_skillblock_rainbow";

			// 일반 블럭
			public static readonly string eff_block_normal = "eff_block_normal";

			// 스톤,철조망, 벽돌
			public static readonly string eff_block_stone = "eff_block_stone";
			/// <summary>
			/// Ice has two effects, this break effect and eff_block_ice_idle, and UFO pairs
			/// eff_block_ufo with eff_block_ufo_change.
			/// </summary>
			public static readonly string eff_block_chain = "eff_block_chain";
			public static readonly string eff_block_ice = "eff_block_ice";
			public static readonly string eff_block_jelly = "eff_block_jelly";
			public static readonly string eff_block_tornado = "eff_block_tornado";
			public static readonly string eff_block_ice_idle = "eff_block_ice_idle";
			public static readonly string eff_block_ufo = "eff_block_ufo";
			public static readonly string eff_block_ufo_change = "eff_block_ufo_change";
			public static readonly string eff_block_colortile = "eff_block_colortile";
			public static readonly string eff_block_makespecilblock = "eff_block_makespecilblock";
			public static readonly string eff_block_questionbox_disturb = "eff_block_questionbox_disturb";
			public static readonly string eff_block_questionbox_jewel = "eff_block_questionbox_jewel";
			public static readonly string eff_block_swapeff = "eff_block_swapeff";

			// 좌우 블럭
			public static readonly string eff_entrancehole_use = "eff_entrancehole_use";
			/// <summary>
			/// Paired with eff_entrancehole_use for the two ends of the same hole pair.
			/// </summary>
			public static readonly string eff_exithole_use = "eff_exithole_use";

			// 제네레이터
			public static readonly string eff_generator_use = "eff_generator_use";

			// Lava
			public static readonly string eff_block_lava_make = "eff_block_lava_make";
			/// <summary>
			/// Lava has separate effects for creating and for removing it.
			/// </summary>
			public static readonly string eff_block_lava_remove = "eff_block_lava_remove";

			// mission
			public static readonly string eff_mission_trail = "eff_mission_trail";

			// clear
			public static readonly string eff_clear_trail = "eff_clear_trail";
			/// <summary>
			/// eff_clear_trail and eff_clear_select are separate names, so each can be changed on
			/// its own.
			/// </summary>
			public static readonly string eff_clear_select = "eff_clear_select";

			// Rocket
			public static readonly string eff_skillblock_rocket= "eff_skillblock_rocket";
			/// <summary>
			/// These two keep a capital R, unlike eff_skillblock_rocket above, and the string must
			/// stay as written.
			/// </summary>
			public static readonly string eff_Rocket_trail = "eff_Rocket_trail";
			public static readonly string eff_Rocket_hit = "eff_Rocket_hit";

			// Dart
			public static readonly string eff_skillblock_dart_P_dart = "eff_skillblock_dart_P_dart";

			public static readonly string eff_block_boosteritem = "eff_block_boosteritem";
			/// <summary>
			/// This name has no eff_ prefix, unlike its neighbour eff_block_boosteritem.
			/// </summary>
			public static readonly string BoostItem = "BoostItem";

			// Bomb
			public static readonly string eff_skillblock_bombball = "eff_skillblock_bombball";
			/// <summary>
			/// The single and double bomb-ball names differ only by the word double.
			/// </summary>
			public static readonly string eff_skillblock_doublebombball = "eff_skillblock_doublebombball";

			/// <summary>
			/// The four idle names cover bomb, target, rocket and rainbow, each with the same
			/// eff_skillblock_ prefix and _idle suffix.
			/// </summary>
			public static readonly string eff_skillblock_bomb_idle = "eff_skillblock_bomb_idle";
			public static readonly string eff_skillblock_target_idle = "eff_skillblock_target_idle";
			public static readonly string eff_skillblock_rocket_idle = "eff_skillblock_rocket_idle";
			public static readonly string eff_skillblock_rainbow_idle = "eff_skillblock_rainbow_idle";

			// Target
			public static readonly string TargetBallBurst_FlyingObject = "TargetBallBurst_FlyingObject";
			/// <summary>
			/// The special variant adds only the Special prefix to the target burst name.
			/// </summary>
			public static readonly string SpecialTargetBallBurst_FlyingObject = "SpecialTargetBallBurst_FlyingObject";
			public static readonly string eff_skillblock_target_hit = "eff_skillblock_target_hit";

			// Scroll Exit
			public static readonly string eff_scrollexitmark_used = "eff_scrollexitmark_used";

			// RainbowBalll
			public static readonly string RainbowBalllBurst = "RainbowBalllBurst";
		}
		#endregion

	}
}
