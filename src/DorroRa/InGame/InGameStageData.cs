/*
 * Holds one stage's settings. ReadStage fills the fields from the stage dictionary and keeps each
 * current value when a key is missing or cannot be read. Write puts the fields back, with integers
 * as longs and enums as names, and Initialize restores the defaults before a stage is read again.
 * During play the Is*Ready checks roll the ratios against RatioScale and GetRandomBombTimer draws
 * a timer. The mystery box table holds a weight for each EMisteryBox outcome; it is reset, filled,
 * and then drawn from by PickMisteryBoxType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Jewel;

namespace DorroRa.InGame
{
	/// <summary>
	/// A stage's settings, read from and written to the map's stage dictionary: moves, colours, the
	/// chances (out of 10000) of what entrances and conveyors create, bomb timers and the mystery box
	/// table. The Is*Ready checks draw those chances.
	/// </summary>
	public class InGameStageData
	{
		/// <summary>
		/// Ratios are parts of this scale, so 2500 means roughly one draw in four.
		/// </summary>
		public const int RatioScale = 10000;
		public const int DefaultMaxCategory = 5;

		public Dictionary<string, object> InGameMapData;

		public int turnInitializer;
		public int maxCategory = DefaultMaxCategory;
		public int tutorialIndex;

		public int bombRatio;
		public int windmillRatio;
		public int misteryRatio;
		public int chameleonRatio;
		public bool canChangeToAllCategories;

		public int minBombTimer = 5;
		public int maxBombTimer = 10;

		public int cupCakeRatio;
		public int cupCakeTurn;
		public CupCakeCategory cupCakeCategory = CupCakeCategory.Ratio;

		public int bombTurnJewelRatio;
		public int bombTurnJewelTurn;
		/// <summary>
		/// A value of -1 means the turn rule puts no upper limit on the used turn; see
		/// IsBombTurnJewelReady.
		/// </summary>
		public int bombTurnJewelLimit = -1;
		public int bombTurnJewelMax;
		public BombTurnJewelCategory bombTurnJewelCategory = BombTurnJewelCategory.Ratio;

		public int conveyorBombRatio;
		public int conveyorWindmillRatio;
		public int conveyorChamleonRatio;

		public int magicpotGrade;
		public int bujangTurn;

		/// <summary>
		/// Holds one weight per outcome. InitZeroMisteryBoxPreset gives every outcome except None
		/// an entry of 0, and after that only SetMisteryBoxProbability and ReadStage change the
		/// weights.
		/// </summary>
		private Dictionary<EMisteryBox, int> _misteryBox = new Dictionary<EMisteryBox, int>();

		/// <summary>Back to the defaults; the map data stays (a retry reads it again).</summary>
		public void Initialize()
		{
			// turnInitializer is not reset here, so ReadStage keeps its last value when the map
			// has no "turn" key.
			maxCategory = DefaultMaxCategory;
			tutorialIndex = 0;
			bombRatio = windmillRatio = misteryRatio = chameleonRatio = 0;
			canChangeToAllCategories = false;
			minBombTimer = 5;
			maxBombTimer = 10;
			cupCakeRatio = cupCakeTurn = 0;
			cupCakeCategory = CupCakeCategory.Ratio;
			bombTurnJewelRatio = bombTurnJewelTurn = bombTurnJewelMax = 0;
			bombTurnJewelLimit = -1;
			bombTurnJewelCategory = BombTurnJewelCategory.Ratio;
			conveyorBombRatio = conveyorWindmillRatio = conveyorChamleonRatio = 0;
			magicpotGrade = 0;
			bujangTurn = 0;
			// Puts every outcome back at weight 0, so no weight from the previous stage carries
			// over.
			InitZeroMisteryBoxPreset();
		}

		/// <summary>
		/// Any numeric value is converted, including the longs that Write stores. A missing or null
		/// value gives fallback instead of throwing, and so does one that Convert.ToInt32 rejects,
		/// such as text that is not a number or a value outside int range.
		/// </summary>
		static int GetInt(Dictionary<string, object> dict, string key, int fallback)
		{
			object v;
			if (dict.TryGetValue(key, out v) && v != null)
			{
				try { return Convert.ToInt32(v); }
				catch (Exception) { }
			}
			return fallback;
		}

		/// <summary>
		/// Only string values are parsed. A value that is not a string, or a string that
		/// Enum.TryParse rejects, gives fallback.
		/// </summary>
		static T GetEnum<T>(Dictionary<string, object> dict, string key, T fallback) where T : struct
		{
			object v;
			T result;
			if (dict.TryGetValue(key, out v) && v is string && Enum.TryParse((string)v, out result))
				return result;
			return fallback;
		}

		public void ReadStage(Dictionary<string, object> dict)
		{
			if (dict == null)
				return;

			// Each field serves as its own fallback, so any key missing from dict leaves the value
			// from the defaults or from an earlier read.
			turnInitializer = GetInt(dict, "turn", turnInitializer);
			maxCategory = GetInt(dict, "maxCategory", maxCategory);
			tutorialIndex = GetInt(dict, "tutorialIndex", tutorialIndex);

			bombRatio = GetInt(dict, "bombRatio", bombRatio);
			windmillRatio = GetInt(dict, "windmillRatio", windmillRatio);
			misteryRatio = GetInt(dict, "misteryRatio", misteryRatio);
			chameleonRatio = GetInt(dict, "chameleonRatio", chameleonRatio);
			// Stored as 0 or 1; any non-zero number reads as true.
			canChangeToAllCategories = GetInt(dict, "canChangeToAllCategories", canChangeToAllCategories ? 1 : 0) != 0;

			minBombTimer = GetInt(dict, "minBombTimer", minBombTimer);
			maxBombTimer = GetInt(dict, "maxBombTimer", maxBombTimer);

			cupCakeRatio = GetInt(dict, "cupCakeRatio", cupCakeRatio);
			cupCakeTurn = GetInt(dict, "cupCakeTurn", cupCakeTurn);
			cupCakeCategory = GetEnum(dict, "cupCakeCategory", cupCakeCategory);

			bombTurnJewelRatio = GetInt(dict, "bombTurnJewelRatio", bombTurnJewelRatio);
			bombTurnJewelTurn = GetInt(dict, "bombTurnJewelTurn", bombTurnJewelTurn);
			bombTurnJewelLimit = GetInt(dict, "bombTurnJewelLimit", bombTurnJewelLimit);
			bombTurnJewelMax = GetInt(dict, "bombTurnJewelMax", bombTurnJewelMax);
			bombTurnJewelCategory = GetEnum(dict, "bombTurnJewelCategory", bombTurnJewelCategory);

			conveyorBombRatio = GetInt(dict, "conveyorBombRatio", conveyorBombRatio);
			conveyorWindmillRatio = GetInt(dict, "conveyorWindmillRatio", conveyorWindmillRatio);
			conveyorChamleonRatio = GetInt(dict, "conveyorChamleonRatio", conveyorChamleonRatio);

			magicpotGrade = GetInt(dict, "magicpotGrade", magicpotGrade);
			bujangTurn = GetInt(dict, "bujangTurn", bujangTurn);

			object box;
			// When present, the box table replaces the whole table. All weights drop to 0 first,
			// so any outcome the map leaves out ends at 0.
			if (dict.TryGetValue("misteryBox", out box) && box is Dictionary<string, object>)
			{
				InitZeroMisteryBoxPreset();
				foreach (var pair in (Dictionary<string, object>)box)
				{
					EMisteryBox type;
					// Keys that are not EMisteryBox names are skipped, and so is None.
					if (Enum.TryParse(pair.Key, out type) && type != EMisteryBox.None)
						_misteryBox[type] = Convert.ToInt32(pair.Value);
				}
			}
		}

		/// <summary>
		/// dict is passed by ref so that a null dictionary can be replaced with a new one the
		/// caller then sees.
		/// </summary>
		public void Write(ref Dictionary<string, object> dict)
		{
			if (dict == null)
				dict = new Dictionary<string, object>();

			dict["turn"] = (long)turnInitializer;
			dict["maxCategory"] = (long)maxCategory;
			dict["tutorialIndex"] = (long)tutorialIndex;
			dict["bombRatio"] = (long)bombRatio;
			dict["windmillRatio"] = (long)windmillRatio;
			dict["misteryRatio"] = (long)misteryRatio;
			dict["chameleonRatio"] = (long)chameleonRatio;
			dict["canChangeToAllCategories"] = canChangeToAllCategories ? 1L : 0L;
			dict["minBombTimer"] = (long)minBombTimer;
			dict["maxBombTimer"] = (long)maxBombTimer;
			dict["cupCakeRatio"] = (long)cupCakeRatio;
			dict["cupCakeTurn"] = (long)cupCakeTurn;
			dict["cupCakeCategory"] = cupCakeCategory.ToString();
			dict["bombTurnJewelRatio"] = (long)bombTurnJewelRatio;
			dict["bombTurnJewelTurn"] = (long)bombTurnJewelTurn;
			dict["bombTurnJewelLimit"] = (long)bombTurnJewelLimit;
			dict["bombTurnJewelMax"] = (long)bombTurnJewelMax;
			dict["bombTurnJewelCategory"] = bombTurnJewelCategory.ToString();
			dict["conveyorBombRatio"] = (long)conveyorBombRatio;
			dict["conveyorWindmillRatio"] = (long)conveyorWindmillRatio;
			dict["conveyorChamleonRatio"] = (long)conveyorChamleonRatio;
			dict["magicpotGrade"] = (long)magicpotGrade;
			dict["bujangTurn"] = (long)bujangTurn;

			// Only positive weights are written. A zero entry is left out, and ReadStage restores
			// it as 0 through InitZeroMisteryBoxPreset.
			var box = new Dictionary<string, object>();
			foreach (var pair in _misteryBox)
			{
				if (pair.Value > 0)
					box[pair.Key.ToString()] = (long)pair.Value;
			}
			dict["misteryBox"] = box;
		}

		/// <summary>
		/// Range(1, RatioScale) draws from 1 to 9999. A ratio of 2500 passes on 2500 of those 9999
		/// draws, and 9999 or more always passes. A ratio of 0 or less never passes and skips the
		/// draw.
		/// </summary>
		static bool Chance(int ratio)
		{
			return ratio > 0 && UnityEngine.Random.Range(1, RatioScale) <= ratio;
		}

		public bool IsBombReady { get { return Chance(bombRatio); } }
		public bool IsBaramReady { get { return Chance(windmillRatio); } }
		public bool IsMisteryReady { get { return Chance(misteryRatio); } }
		public bool IsChameleonReady { get { return Chance(chameleonRatio); } }

		/// <summary>By ratio: a chance per new jewel; by turn: every cupCakeTurn-th remaining turn.</summary>
		public bool IsCupCakeReady(int turn)
		{
			// Example: with cupCakeTurn 5, turns 20, 15, 10 and 5 pass, and turn 0 never does.
			if (cupCakeCategory == CupCakeCategory.Turn)
				return cupCakeTurn > 0 && turn > 0 && turn % cupCakeTurn == 0;
			return Chance(cupCakeRatio);
		}

		/// <summary>A bomb-turn jewel may be made at all (the ratio or the turn rule is set).</summary>
		public bool hasBombTurnJewelChance
		{
			get { return bombTurnJewelMax > 0 && (bombTurnJewelRatio > 0 || bombTurnJewelTurn > 0); }
		}

		/// <summary>
		/// By ratio: a chance per new jewel. By turn: from the bombTurnJewelTurn-th used turn on, up
		/// to bombTurnJewelLimit (-1: no limit), with the ratio as chance when one is set.
		/// </summary>
		public bool IsBombTurnJewelReady(int usedTurn)
		{
			if (bombTurnJewelCategory == BombTurnJewelCategory.Turn)
			{
				// Example: with turn 3 and limit 10, used turns 3 to 10 can pass, while 2 and 11
				// cannot.
				if (usedTurn < bombTurnJewelTurn)
					return false;
				if (bombTurnJewelLimit >= 0 && usedTurn > bombTurnJewelLimit)
					return false;
				// In turn mode a ratio of 0 or less means a sure pass inside the turn range. This
				// differs from ratio mode, where such a ratio never passes.
				return bombTurnJewelRatio <= 0 || Chance(bombTurnJewelRatio);
			}
			return Chance(bombTurnJewelRatio);
		}

		public int GetRandomBombTimer()
		{
			// The bounds are ordered first, so a swapped pair still works. The integer Range
			// excludes its top, hence max + 1: bounds of 5 and 10 give a timer from 5 to 10
			// inclusive.
			int min = Mathf.Min(minBombTimer, maxBombTimer);
			int max = Mathf.Max(minBombTimer, maxBombTimer);
			return UnityEngine.Random.Range(min, max + 1);
		}

		#region mystery box
		public void InitZeroMisteryBoxPreset()
		{
			_misteryBox.Clear();
			// Every EMisteryBox value except None gets an entry, so the table always lists all
			// outcomes.
			foreach (EMisteryBox type in Enum.GetValues(typeof(EMisteryBox)))
			{
				if (type != EMisteryBox.None)
					_misteryBox[type] = 0;
			}
		}

		public void SetMisteryBoxPreset(Dictionary<EMisteryBox, int> preset)
		{
			InitZeroMisteryBoxPreset();
			if (preset == null)
				return;
			foreach (var pair in preset)
				SetMisteryBoxProbability(pair.Key, pair.Value);
		}

		public void SetMisteryBoxProbability(EMisteryBox type, int probability)
		{
			if (type == EMisteryBox.None)
				return;
			// Negative weights are stored as 0.
			_misteryBox[type] = Mathf.Max(0, probability);
		}

		public int GetMisteryBoxProbability(EMisteryBox type)
		{
			int value;
			// None is never stored, so asking for it returns 0.
			return _misteryBox.TryGetValue(type, out value) ? value : 0;
		}

		/// <summary>An outcome drawn by the weights of the table (a rocket when the table is empty).</summary>
		public EMisteryBox PickMisteryBoxType
		{
			get
			{
				int total = 0;
				foreach (var pair in _misteryBox)
					total += pair.Value;
				// When all weights are 0 there is nothing to draw from, so the rocket outcome is
				// the fixed fallback.
				if (total <= 0)
					return EMisteryBox.RocketVrt;

				// Example: weights A 3 and B 1 give a total of 4. A pick from 0 to 2 returns A and
				// a pick of 3 returns B, because each entry takes the next slice of the range in
				// enumeration order.
				int pick = UnityEngine.Random.Range(0, total);
				foreach (var pair in _misteryBox)
				{
					if (pick < pair.Value)
						return pair.Key;
					pick -= pair.Value;
				}
				return EMisteryBox.RocketVrt;
			}
		}
		#endregion
	}
}
