/*
 * Collects the jewels within a given number of neighbor steps of a start jewel, one ring at a
 * time.
 */
using System.Collections.Generic;


namespace DorroRa {
    
    public static class JewelExtensions {

        public static List<Jewel> CollectDistantNeighbors(this Jewel jewel, int distance = 1) {
			List<Jewel>	list = new List<Jewel>();
			list.Add(jewel);

            int prev = 0;

			// Each step expands only the jewels added in the step before (indices prev to cur).
			// Distance 1 gives the start jewel plus its distinct neighbors, and distance 0 or less
			// gives only the start jewel, which is always first.
			for (int step = 1; step <= distance; step++) {

                int cur = list.Count;

                for (int i = prev; i < cur; i++)
                {

                    for (var dir = LPDirection.North; (int)dir <= 5; dir++)
                    {
                        Jewel neighbor = list[i].GetDirection(dir);

                        if (neighbor == null || list.Contains(neighbor))
                            continue;

                        list.Add(neighbor);
                    }

                }

                prev = cur;

			}
			return list;
		}
		
    }
}
