// The stage's board in the start's `dump` (filled in when the in-game classes build).
using System.Text;

namespace Player
{
	public static class Board
	{
		public static void Dump(StringBuilder text)
		{
		}
	}
}
