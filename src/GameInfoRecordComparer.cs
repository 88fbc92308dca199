/*
 * Orders game info records by ascending ID, and records with equal IDs compare as equal.
 */
using System.Collections.Generic;

public class GameInfoRecordComparer : IComparer<GameInfoRecord>
{
	public int Compare(GameInfoRecord a, GameInfoRecord b)
	{
		if (a.ID < b.ID)
		{
			return -1;
		}
		else if( a.ID > b.ID )
		{
			return 1;
		}

		return 0;
	}
}
