// The stage's board in the start's `dump`: the cells row by row (north first; on the hexagonal board each odd
// column sits half a cell lower), the remaining moves, the score and grade, an item in use, and each mission's counters.
// A cell reads `..` when unused, `vv` for an empty entrance, `__` when empty, else its jewel's colour letter and special mark; the cells
// are named Base[x][y] for `drag`. In the lobby: the medal of each stage button shown. In a popup: the missions its
// mission board lists.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Board
	{
		public static void Dump(StringBuilder text)
		{
			// The lobby's stage buttons with the medal each shows (drawn as a sprite, which the dump doesn't print).
			var buttons = Object.FindObjectsOfType<StageUIObject>().Where(b => b.gameObject.activeInHierarchy && b.StageNo > 0).OrderBy(b => b.StageNo).ToList();
			if (buttons.Count > 0)
				text.Append("stages:").AppendJoin("", buttons.Select(b => " " + b.StageNo + " " + b.Medal)).AppendLine();
			// The missions a popup's mission board lists, each its icon (drawn as a sprite) and count.
			foreach (var item in Object.FindObjectsOfType<DorroRa.UI.UIMissionItem_NGUI>().Where(i => i.gameObject.activeInHierarchy))
				text.Append("mission board: ").Append(item.Sprite_Icon.spriteName).Append(' ').Append(item.Label_Count.text).AppendLine();
			var control = StageControl.instance;
			var stage = control != null ? control._stage : null;
			if (stage == null || stage.GetBaseHold(0, 0, true) == null)
				return;
			var board = Scoreboard.instance;
			text.Append("board: stage ").Append(stage.mapIndex).Append(", moves ").Append(stage.turn);
			if (board != null)
				text.Append(", score ").Append(board.Score).Append(" (").Append(board.Grade).Append(')');
			text.Append(stage.isFinished ? ", finished" : "").Append(stage.inputEnabled ? "" : ", input off").Append(stage.isUsingItem ? ", using an item" : "").AppendLine();
			// What the stage is busy with: its queued events (the head runs) and its passives.
			string events = Names(stage, "_events"), passives = Names(stage, "_passives");
			if (events.Length > 0 || passives.Length > 0)
				text.Append("events: ").Append(events).Append(passives.Length > 0 ? "; passives: " + passives : "").AppendLine();
			text.Append("   x:");
			for (int x = 0; x < Stage.MAX_BASE_WIDTH; x++)
				text.Append(' ').Append(x).Append("  ");
			text.AppendLine();
			for (int y = Stage.MAX_BASE_HEIGHT - 1; y >= 0; y--)
			{
				text.Append(y < 10 ? "  y" : " y").Append(y).Append(':');
				for (int x = 0; x < Stage.MAX_BASE_WIDTH; x++)
					text.Append(' ').Append(Cell(stage.GetBaseHold(x, y, true)));
				text.AppendLine();
			}
			// The swap the game's own search finds (the one its idle hint shows), while the board waits for input.
			if (stage.inputEnabled && !stage.isFinished && stage.FindValidMatch(out var pairs, 1))
				text.Append("hint: drag ").Append(pairs[0].name).Append(' ').Append(pairs[1].name).AppendLine();
			foreach (var mission in Object.FindObjectsOfType<Mission>().OrderBy(m => m.GetType().Name))
			{
				text.Append("mission ").Append(mission.GetType().Name).Append(':');
				if (mission is GoalScore goal)
					text.Append(' ').Append(goal.score).Append('/').Append(goal.dest);
				else if (mission.objectives != null && mission.objectives.Count > 0)
					foreach (var o in mission.objectives)
						text.Append(' ').Append(Name(mission, o.category)).Append(' ').Append(o.count).Append(o.initCount > 0 ? " of " + o.initCount : " left");
				else
					text.Append(' ').Append(mission.TotalObjectiveCount).Append(" left");
				text.AppendLine(mission.IsAchieved(StageControl.instance) ? " (achieved)" : "");
			}
		}

		static string Names(Stage stage, string field)
		{
			var list = typeof(Stage).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(stage) as System.Collections.IEnumerable;
			return list == null ? "" : string.Join(", ", list.Cast<object>().Select(e => e.GetType().Name));
		}

		static string Name(Mission mission, int category) =>
			mission is BlockClear ? ((Category)category).ToString() : category.ToString();

		static string Cell(BaseHold cell)
		{
			if (cell != null && cell.isEntrance && cell.jewel == null)
				return "vv ";
			if (cell == null || !(cell.isMap || cell.isEntrance))
				return ".. ";
			var jewel = cell.jewel;
			if (jewel == null)
				return "__ ";
			string colour = jewel.category == Category.None || jewel.category >= Category.MAX ? "?" : jewel.category.ToString().Substring(0, 2);
			return colour + Special(jewel.hyperCategory);
		}

		// The special a jewel carries: rocket (4 in a line), target ball, boom ball, rainbow.
		static string Special(HyperCategory hyper)
		{
			switch (hyper)
			{
				case HyperCategory.Normal: return " ";
				case HyperCategory.TargetBall: return "t";
				case HyperCategory.BoomBall: return "b";
				case HyperCategory.I:
				case HyperCategory.P: return "*";
				default: return ((int)hyper & 0x100) != 0 ? "r" : "+";
			}
		}
	}
}
