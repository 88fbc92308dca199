/*
 * Shows the stage level number. In bonus mode it hides the level and shows the bonus tag instead;
 * any reference left unassigned is skipped.
 */
using UnityEngine;

namespace DorroRa.InGame
{
	public class UIInGameStageLevel : MonoBehaviour
	{
		public GameObject LevelPivot;

		public tk2dTextMesh Level;

		public GameObject BonusModeTag;

		public void SetLevelCount(int level, GameMode mode)
		{
			if (this.LevelPivot != null)
			{
				this.LevelPivot.SetActive(mode != GameMode.Bonus);
			}
			if (this.BonusModeTag != null)
			{
				this.BonusModeTag.SetActive(mode == GameMode.Bonus);
			}
			if (this.Level != null)
			{
				this.Level.text = string.Format("{0}", level);
			}
		}
	}
}
