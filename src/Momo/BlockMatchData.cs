/*
 * Finds match patterns around a pivot jewel. HasBlockMatch (by jewel) or CalculateBlockMatch (by
 * coordinates) clears the instance and walks outward from the pivot in six directions. Each walk
 * collects consecutive jewels of the pivot's category into per-direction DirectionData, and
 * CheckedMatch turns the counts into a HyperCategory, testing the highest-priority pattern first.
 * Each collected jewel is also evaluated as a pivot of its own in a fresh instance, one level
 * deep, and the best of those linked results can raise this instance's category. Directions
 * outside the chosen pattern are flagged notMatched, so the SaveSequence overloads export only the
 * pattern's jewels; saving also clears the direction data.
 */
using System;
using System.Collections.Generic;

namespace Momo
{
	public class BlockMatchData
	{
		private Jewel pivotJewel;
		private Category pivotCategory;
		/// <summary>
		/// Meaningful after a successful HasBlockMatch or CalculateBlockMatch; Clear resets it to
		/// Normal.
		/// </summary>
		public HyperCategory MatchedHyper
		{
			get { return pivotHyperCategory; }
		}
		private HyperCategory pivotHyperCategory;

		/// <summary>
		/// Line lengths through the pivot along the three axes, pivot included, set by
		/// CheckedMatch. Example: 2 jewels north and 1 south give NS = 4.
		/// </summary>
		private int NS;
		private int NESW;
		private int NWSE;

		/// <summary>
		/// Set only on the outer instance by HasBlockMatch and CalculateBlockMatch. The nested
		/// instances they create keep these null, which is what stops evaluation after one level.
		/// </summary>
		private Func<Jewel, BlockMatchData> CalculateLinkedJewelMatchFunction;
		private Func<int, int, BlockMatchData> CalculateLinkedBlockOffsetMatchFunction;

		/// <summary>
		/// Entries are created on demand. CheckedMatch indexes all six directions, so Accumulate
		/// must have run for each one first.
		/// </summary>
		private Dictionary<LPDirection, DirectionData> dataByDirection = new Dictionary<LPDirection, DirectionData>();
		/// <summary>
		/// Scratch lists reused by the pattern checks; their contents mean nothing between calls.
		/// </summary>
		private List<LPDirection> matchList = new List<LPDirection>();
		private List<LPDirection> targetBallCheckDir = new List<LPDirection>();

		public BlockMatchData()
		{
		}

		//상위 패턴 먼저검사
		public static int MatchingPriority(HyperCategory category)
		{
			switch (category)
			{
				case HyperCategory.I: return 5;
				case HyperCategory.BoomBall: return 4;
				case HyperCategory.Four: return 3;
				case HyperCategory.TargetBall: return 2;
				case HyperCategory.Normal: return 1;
				default: return 0;
			}
		}

		/// <summary>
		/// Returns -1 when the first category ranks higher, so a sort using it puts higher priority
		/// first. Example: I (5) against Normal (1) gives -1.
		/// </summary>
		public static int ComparerMatchingPriority(HyperCategory category_1, HyperCategory category_2)
		{
			int v1 = MatchingPriority(category_1);
			int v2 = MatchingPriority(category_2);

			if (v1 > v2)
				return -1;
			if (v1 < v2)
				return 1;

			return 0;
		}

		public void Clear()
		{
			foreach (KeyValuePair<LPDirection, DirectionData> pair in dataByDirection)
			{
				pair.Value.Clear();
			}

			pivotJewel = null;
			pivotCategory = Category.None;
			pivotHyperCategory = HyperCategory.Normal;
			NS = 0;
			NESW = 0;
			NWSE = 0;
			CalculateLinkedJewelMatchFunction = null;
			CalculateLinkedBlockOffsetMatchFunction = null;
		}

		/// <summary>
		/// A new jewel goes through the linked-match function, which may attach a sub-evaluation to
		/// this direction. A null function instead drops the direction's stored sub-evaluations
		/// (see DirectionData.Add).
		/// </summary>
		public void Add(LPDirection dir, Jewel jewel)
		{
			if (!dataByDirection.ContainsKey(dir))
			{
				dataByDirection.Add(dir, new DirectionData());
			}

			dataByDirection[dir].Add(jewel, CalculateLinkedJewelMatchFunction);
		}

		public void Add(LPDirection dir, Jewel.Offset jewelOffset)
		{
			if (!dataByDirection.ContainsKey(dir))
			{
				dataByDirection.Add(dir, new DirectionData());
			}

			dataByDirection[dir].Add(jewelOffset, CalculateLinkedBlockOffsetMatchFunction);
		}

		private void CheckNotMatched(LPDirection dir)
		{
			if (dataByDirection.ContainsKey(dir))
			{
				dataByDirection[dir].notMatched = true;
			}
		}

		private bool AvailablePass(Jewel j)
		{
			return j != null && j.category == pivotCategory;
		}

		/// <summary>
		/// Clears the list, writes the pivot and the jewels of every direction not flagged
		/// notMatched, then clears all direction data. A second call therefore yields only the
		/// pivot. Linked sub-evaluations are not exported here.
		/// </summary>
		public void SaveSequence(ref List<Jewel> sequence)
		{
			sequence.Clear();

			if (!sequence.Contains(pivotJewel))
			{
				sequence.Add(pivotJewel);
			}

			foreach (KeyValuePair<LPDirection, DirectionData> pair in dataByDirection)
			{
				pair.Value.SaveSequence(ref sequence);
				pair.Value.Clear();
			}
		}

		/// <summary>
		/// Unlike the list overload, this one recurses into each direction's linked
		/// sub-evaluations, even for directions flagged notMatched. It also records every written
		/// jewel in bangList, which can accumulate across calls.
		/// </summary>
		private void SaveSequence(ref Sequence sequence, ref HashSet<Jewel> bangList)
		{
			if (!sequence.Contains(pivotJewel))
			{
				sequence.AddLast(pivotJewel);
			}

			if (!bangList.Contains(pivotJewel))
			{
				bangList.Add(pivotJewel);
			}

			foreach (KeyValuePair<LPDirection, DirectionData> pair in dataByDirection)
			{
				pair.Value.SaveSequence(ref sequence, ref bangList);
				pair.Value.Clear();
			}
		}

		/// <summary>
		/// Wraps the exported jewels in a new Sequence tagged with the pivot's category and appends
		/// it; bangList is shared with the caller.
		/// </summary>
		public void SaveSequence(ref List<Sequence> sequenceList, ref HashSet<Jewel> bangList)
		{
			Sequence sequence = new Sequence();
			sequence.Clear();

			SaveSequence(ref sequence, ref bangList);
			sequence.hyperCategory = pivotHyperCategory;

			sequenceList.Add(sequence);
		}

		/// <summary>
		/// Starts from this instance's own priority when the pivot matched and switches only to a
		/// strictly higher linked result, so ties keep this instance. Returns null when the pivot
		/// did not match and no linked result scores above zero.
		/// </summary>
		private BlockMatchData GetTopPriorityMatchData(bool pivotMatched)
		{
			int curPriority = 0;
			int subPriority = 0;

			BlockMatchData sequence = null;
			BlockMatchData returnSequence = null;

			if (pivotMatched)
			{
				curPriority = MatchingPriority(pivotHyperCategory);
				returnSequence = this;
			}

			foreach (KeyValuePair<LPDirection, DirectionData> pair in dataByDirection)
			{
				sequence = pair.Value.GetTopPriority();
				if (sequence != null)
				{
					subPriority = MatchingPriority(sequence.pivotHyperCategory);
					if (subPriority > curPriority)
					{
						curPriority = subPriority;
						returnSequence = sequence;
					}
				}
			}

			return returnSequence;
		}

		public BlockMatchData HasBlockMatch(Jewel j, Category category, Func<Jewel, bool> checkFunc)
		{
			Clear();

			// Must be assigned after Clear, which nulls it, and before Calculate, whose Accumulate
			// calls use it for each collected jewel. Each call builds a fresh instance and keeps
			// it only if that jewel forms a pattern of its own.
			CalculateLinkedJewelMatchFunction = (
				jewel =>
				{
					BlockMatchData newMatchData = new BlockMatchData();
					newMatchData.Clear();

					if (newMatchData.Calculate(jewel, category, checkFunc))
					{
						return newMatchData;
					}
					return null;
				}
			);

			if (Calculate(j, category, checkFunc))
			{
				BlockMatchData returnObj = GetTopPriorityMatchData(true);

				if (returnObj != null)
				{
					pivotHyperCategory = returnObj.pivotHyperCategory;

					// The pivot adopts the best category found, so a Normal pivot beside a jewel
					// that forms a Four reports Four. This instance, which owns the linked
					// results, is returned unless the adopted category's enum value is zero; in
					// that case the linked instance is returned.
					return pivotHyperCategory != 0 ? this : returnObj;
				}
			}

			return null;
		}

		public BlockMatchData CalculateBlockMatch(int x, int y, Func<Jewel, bool> checkFunc)
		{
			Clear();

			CalculateLinkedBlockOffsetMatchFunction = (
				(holdX, holdY) =>
				{
					BlockMatchData newMatchData = new BlockMatchData();
					newMatchData.Clear();

					if (newMatchData.Calculate(holdX, holdY, checkFunc))
					{
						return newMatchData;
					}
					return null;
				}
			);

			// Same flow as HasBlockMatch, but jewels are addressed by coordinates and the pivot's
			// category comes from the jewel at (x, y).
			if (Calculate(x, y, checkFunc))
			{
				BlockMatchData returnObj = GetTopPriorityMatchData(true);

				if (returnObj != null)
				{
					pivotHyperCategory = returnObj.pivotHyperCategory;

					return pivotHyperCategory != 0 ? this : returnObj;
				}
			}

			return null;
		}

		private bool Calculate(int x, int y, Func<Jewel, bool> checkFunc)
		{
			Jewel.Offset offset = new Jewel.Offset();
			offset.x = x;
			offset.y = y;

			// Out-of-range coordinates fail before any direction is walked, and pivots whose
			// category is None or Random never match.
			if (!offset.isValid)
			{
				return false;
			}

			pivotJewel = offset;

			if (pivotJewel != null && pivotJewel.category != Category.None && pivotJewel.category != Category.Random)
			{
				pivotCategory = pivotJewel.category;

				Accumulate(LPDirection.North, offset, checkFunc);
				Accumulate(LPDirection.NorthEast, offset, checkFunc);
				Accumulate(LPDirection.SouthEast, offset, checkFunc);
				Accumulate(LPDirection.South, offset, checkFunc);
				Accumulate(LPDirection.SouthWest, offset, checkFunc);
				Accumulate(LPDirection.NorthWest, offset, checkFunc);

				return CheckedMatch();
			}

			return false;
		}

		public bool Calculate(Jewel j, Category category, Func<Jewel, bool> checkFunc)
		{
			if (j == null)
			{
				return false;
			}

			pivotJewel = j;

			// Only the passed category is tested against None and Random; the pivot jewel's own
			// category is not compared, so the caller chooses the colour to match.
			if (pivotJewel != null && category != Category.None && category != Category.Random)
			{
				pivotCategory = category;

				Accumulate(LPDirection.North, pivotJewel, checkFunc);
				Accumulate(LPDirection.NorthEast, pivotJewel, checkFunc);
				Accumulate(LPDirection.SouthEast, pivotJewel, checkFunc);
				Accumulate(LPDirection.South, pivotJewel, checkFunc);
				Accumulate(LPDirection.SouthWest, pivotJewel, checkFunc);
				Accumulate(LPDirection.NorthWest, pivotJewel, checkFunc);

				return CheckedMatch();
			}
			return false;
		}

		private void Accumulate(LPDirection dir, Jewel.Offset offset, Func<Jewel, bool> checkFunc)
		{
			if (!dataByDirection.ContainsKey(dir))
			{
				dataByDirection.Add(dir, new DirectionData());
			}

			dataByDirection[dir].Clear();
			// The walk starts at the neighbour rather than the pivot, so direction counts exclude
			// the pivot. It stops at the first invalid offset, at a jewel rejected by checkFunc,
			// or at a jewel of another category.
			offset = offset.GetDirection(dir);
			Jewel j = null;
			while (offset.isValid)
			{
				j = offset;
				if (checkFunc != null && !checkFunc(j))
				{
					break;
				}

				if (AvailablePass(j))
				{
					Add(dir, offset);
					offset = offset.GetDirection(dir);
				}
				else
				{
					break;
				}
			}
		}

		private void Accumulate(LPDirection dir, Jewel jewel, Func<Jewel, bool> checkFunc)
		{
			if (!dataByDirection.ContainsKey(dir))
			{
				dataByDirection.Add(dir, new DirectionData());
			}

			dataByDirection[dir].Clear();
			jewel = jewel.GetDirection(dir);
			// checkFunc, when given, is tested before the category check and may receive a null
			// jewel; AvailablePass then stops the walk on null.
			while (checkFunc == null || checkFunc(jewel))
			{
				if (AvailablePass(jewel))
				{
					Add(dir, jewel);
					jewel = jewel.GetDirection(dir);
				}
				else
				{
					break;
				}
			}
		}

		private bool CheckedMatch()
		{
			// The +1 counts the pivot. Example: 1 jewel northeast and 2 southwest give NESW = 4,
			// enough for Four but not for I.
			NS = dataByDirection[LPDirection.North].Count + dataByDirection[LPDirection.South].Count + 1;
			NESW = dataByDirection[LPDirection.NorthEast].Count + dataByDirection[LPDirection.SouthWest].Count + 1;
			NWSE = dataByDirection[LPDirection.NorthWest].Count + dataByDirection[LPDirection.SouthEast].Count + 1;

			if (Checked_HyperCategory_I())
			{
				pivotHyperCategory = HyperCategory.I;
				return true;
			}

			if (Checked_HyperCategory_BoomBall())
			{
				pivotHyperCategory = HyperCategory.BoomBall;
				return true;
			}

			if (Checked_HyperCategory_Four())
			{
				pivotHyperCategory = HyperCategory.Four;
				return true;
			}

			if (Checked_HyperCategory_TargetBall())
			{
				pivotHyperCategory = HyperCategory.TargetBall;
				return true;
			}

			if (Checked_NormalMatch())
			{
				pivotHyperCategory = HyperCategory.Normal;
				return true;
			}

			return false;
		}

		private bool Checked_HyperCategory_I()
		{
			return Checked_Line(5);
		}

		/// <summary>
		/// A cross is two of the three axes each reaching 3 through the pivot. Example: 1 north, 1
		/// south and 2 northeast give NS = 3 and NESW = 3.
		/// </summary>
		private bool Checked_HyperCategory_BoomBall()
		{
			if (Checked_Cross(3))
			{
				return true;
			}

			matchList.Clear();

			foreach (KeyValuePair<LPDirection, DirectionData> pair in dataByDirection)
			{
				if (pair.Value.Count >= 2)
				{
					matchList.Add(pair.Key);
				}
			}

			if (matchList.Count >= 2)
			{
				foreach (KeyValuePair<LPDirection, DirectionData> data in dataByDirection)
				{
					bool exist = matchList.Exists(d => data.Key == d);
					if (!exist)
					{
						CheckNotMatched(data.Key);
					}
				}

				matchList.Clear();
				return true;
			}

			return false;
		}

		private bool Checked_HyperCategory_Four()
		{
			return Checked_Line(4);
		}

		/// <summary>
		/// Walks the given ring order, collecting runs of consecutive directions that hold at least
		/// one jewel. Once a run reaches three it is never cleared. At an empty direction, a run of
		/// exactly two still qualifies if the first run direction's jewel has a same-category
		/// neighbour toward the second, and CheckFirstNeighbor adds that neighbour. Example: N, NE
		/// and SE hold one jewel each and the rest are empty, so [N, NE, SE] qualifies and S, SW
		/// and NW are flagged.
		/// </summary>
		private bool Checked_HyperCategory_TargetBall(List<LPDirection> checkDir)
		{
			bool nextTarget = false;
			matchList.Clear();

			foreach (LPDirection dir in checkDir)
			{
				if (dataByDirection[dir].Count >= 1)
				{
					matchList.Add(dir);
				}
				else
				{
					if (matchList.Count == 2 &&
						dataByDirection[matchList[0]].CheckFirstNeighbor(matchList[1], true))
					{
						nextTarget = true;
						break;
					}
					else if (matchList.Count < 3)
					{
						matchList.Clear();
					}
				}
			}

			if (matchList.Count >= 3 || nextTarget)
			{
				foreach (KeyValuePair<LPDirection, DirectionData> data in dataByDirection)
				{
					bool exist = matchList.Exists(d => data.Key == d);
					if (!exist)
					{
						CheckNotMatched(data.Key);
					}
				}
				matchList.Clear();
				nextTarget = false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Each ring lists the six directions in rotational order and repeats the first two, so
		/// runs that wrap past North are found. The second pass reverses the rotation because the
		/// two-direction neighbour test looks only one way.
		/// </summary>
		private bool Checked_HyperCategory_TargetBall()
		{
			targetBallCheckDir.Clear();
			targetBallCheckDir.Add(LPDirection.North);
			targetBallCheckDir.Add(LPDirection.NorthEast);
			targetBallCheckDir.Add(LPDirection.SouthEast);
			targetBallCheckDir.Add(LPDirection.South);
			targetBallCheckDir.Add(LPDirection.SouthWest);
			targetBallCheckDir.Add(LPDirection.NorthWest);
			targetBallCheckDir.Add(LPDirection.North);
			targetBallCheckDir.Add(LPDirection.NorthEast);

			if (Checked_HyperCategory_TargetBall(targetBallCheckDir))
			{
				return true;
			}

			targetBallCheckDir.Clear();
			targetBallCheckDir.Add(LPDirection.North);
			targetBallCheckDir.Add(LPDirection.NorthWest);
			targetBallCheckDir.Add(LPDirection.SouthWest);
			targetBallCheckDir.Add(LPDirection.South);
			targetBallCheckDir.Add(LPDirection.SouthEast);
			targetBallCheckDir.Add(LPDirection.NorthEast);
			targetBallCheckDir.Add(LPDirection.North);
			targetBallCheckDir.Add(LPDirection.NorthWest);

			if (Checked_HyperCategory_TargetBall(targetBallCheckDir))
			{
				return true;
			}

			matchList.Clear();
			return false;
		}

		private bool Checked_NormalMatch()
		{
			return Checked_Line(3);
		}

		/// <summary>
		/// Axes are tested in the order NS, NESW, NWSE, and the first that reaches count wins. The
		/// four directions off that axis are flagged notMatched, so saving keeps only the line.
		/// </summary>
		private bool Checked_Line(int count)
		{
			if (NS >= count)
			{
				CheckNotMatched(LPDirection.NorthEast);
				CheckNotMatched(LPDirection.SouthWest);
				CheckNotMatched(LPDirection.NorthWest);
				CheckNotMatched(LPDirection.SouthEast);

				return true;
			}

			if (NESW >= count)
			{
				CheckNotMatched(LPDirection.North);
				CheckNotMatched(LPDirection.NorthWest);
				CheckNotMatched(LPDirection.SouthEast);
				CheckNotMatched(LPDirection.South);

				return true;
			}

			if (NWSE >= count)
			{
				CheckNotMatched(LPDirection.NorthEast);
				CheckNotMatched(LPDirection.North);
				CheckNotMatched(LPDirection.South);
				CheckNotMatched(LPDirection.SouthWest);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Flags only the axis outside the cross, keeping both crossing lines.
		/// </summary>
		private bool Checked_Cross(int count)
		{
			if (NS >= 3 && NESW >= 3)
			{
				CheckNotMatched(LPDirection.NorthWest);
				CheckNotMatched(LPDirection.SouthEast);

				return true;
			}

			if (NS >= 3 && NWSE >= 3)
			{
				CheckNotMatched(LPDirection.NorthEast);
				CheckNotMatched(LPDirection.SouthWest);

				return true;
			}

			if (NESW >= 3 && NWSE >= 3)
			{
				CheckNotMatched(LPDirection.North);
				CheckNotMatched(LPDirection.South);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Holds the jewels collected in one direction plus the linked sub-evaluations started from
		/// them. notMatched excludes the jewels from saving but not the sub-evaluations.
		/// </summary>
		public class DirectionData
		{
			public bool notMatched;
			/// <summary>
			/// A set, so a jewel collected twice is stored once.
			/// </summary>
			private HashSet<Jewel> List = new HashSet<Jewel>();
			private HashSet<BlockMatchData> matchDatas = new HashSet<BlockMatchData>();

			/// <summary>
			/// Examines only the first jewel the set enumerates; its neighbour in dir counts only
			/// when it has the same category. With add set, that neighbour and, if it matches too,
			/// the jewel beyond it are added with no linked function, which empties this
			/// direction's sub-evaluations when the jewel is new.
			/// </summary>
			public bool CheckFirstNeighbor(LPDirection dir, bool add = false)
			{
				Category category = Category.None;
				Jewel neiborJewel = null;

				foreach (Jewel j in List)
				{
					category = j.category;
					neiborJewel = j.GetDirection(dir);
					neiborJewel = (neiborJewel != null && neiborJewel.category != category) ? null : neiborJewel;
					break;
				}

				if (neiborJewel != null)
				{
					if (add)
					{
						Add(neiborJewel, null);
						category = neiborJewel.category;

						Jewel neiborJewel2 = neiborJewel.GetDirection(dir);
						neiborJewel2 = (neiborJewel2 != null && neiborJewel2.category != category) ? null : neiborJewel2;

						if (neiborJewel2 != null)
						{
							Add(neiborJewel2, null);
						}
					}
				}
				return neiborJewel != null;
			}

			public void SaveSequence(ref List<Jewel> sequence)
			{
				if (!notMatched)
				{
					foreach (Jewel j in List)
					{
						if (!sequence.Contains(j))
						{
							sequence.Add(j);
						}
					}
				}
			}

			public void SaveSequence(ref Sequence sequence, ref HashSet<Jewel> bangList)
			{
				if (!notMatched)
				{
					foreach (Jewel j in List)
					{
						if (!sequence.Contains(j))
						{
							sequence.AddLast(j);
						}

						if (!bangList.Contains(j))
						{
							bangList.Add(j);
						}
					}
				}

				foreach (BlockMatchData data in matchDatas)
				{
					if (data != null)
					{
						data.SaveSequence(ref sequence, ref bangList);
					}
				}
			}

			/// <summary>
			/// A jewel already present is skipped entirely. A new jewel with a function gets its
			/// own evaluation attached when that evaluation matches; with a null function, all
			/// attached evaluations are discarded.
			/// </summary>
			public void Add(Jewel j, Func<Jewel, BlockMatchData> blockMatchfunc)
			{
				if (!List.Contains(j))
				{
					List.Add(j);
					if (blockMatchfunc != null)
					{
						BlockMatchData data = blockMatchfunc(j);
						if (data != null)
						{
							matchDatas.Add(data);
						}
					}
					else
					{
						matchDatas.Clear();
					}
				}
			}

			public void Add(Jewel.Offset offset, Func<int, int, BlockMatchData> blockMatchfunc)
			{
				Jewel j = offset;
				if (!List.Contains(j))
				{
					List.Add(j);
					if (blockMatchfunc != null)
					{
						BlockMatchData data = blockMatchfunc(offset.x, offset.y);
						if (data != null)
						{
							matchDatas.Add(data);
						}
					}
					else
					{
						matchDatas.Clear();
					}
				}
			}

			/// <summary>
			/// Returns the highest-priority attached evaluation, or the first enumerated one on
			/// ties. Returns null when none scores above zero.
			/// </summary>
			public BlockMatchData GetTopPriority()
			{
				int curPriority = 0;
				int subPriority = 0;
				BlockMatchData returnObj = null;

				foreach (BlockMatchData data in matchDatas)
				{
					if (data != null)
					{
						subPriority = MatchingPriority(data.pivotHyperCategory);

						if (curPriority < subPriority)
						{
							curPriority = subPriority;
							returnObj = data;
						}
					}
				}
				return returnObj;
			}

			public void Clear()
			{
				List.Clear();
				matchDatas.Clear();
				notMatched = false;
			}

			public int Count { get { return List.Count; } }
		}
	}
}
