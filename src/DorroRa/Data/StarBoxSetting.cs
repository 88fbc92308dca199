/*
 * Holds star points for each stage clear grade and looks one up by grade.
 */
namespace DorroRa.Data
{
	public class StarBoxSetting
	{
		public int bronze_clear_point { get; set; }
		public int silver_clear_point { get; set; }
		public int gold_clear_point { get; set; }

		public int GetStarPoint(StageClearGrade grade)
		{
			switch (grade)
			{
				case StageClearGrade.Bronze: return bronze_clear_point;
				case StageClearGrade.Silver: return silver_clear_point;
				case StageClearGrade.Gold: return gold_clear_point;
			}

			// Any grade other than Bronze, Silver or Gold earns 0 points.
			return 0;
		}
	}
}
