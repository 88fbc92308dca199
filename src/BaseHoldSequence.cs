/*
 * Checks whether every hold in this list of holds can take a given category without the stage
 * reporting a match. CheckCategory first gives false if any hold lacks a jewel. It then recolors
 * each jewel in turn and asks the stage for a match, and finally restores the saved categories. An
 * empty list gives true.
 */
using System.Collections.Generic;
using Quametor;

public class BaseHoldSequence : LinkedList<BaseHold>
{
    public BaseHoldSequence()
    {
        
    }

	public bool CheckCategory(Stage s, Category category)
	{
        var isStealable = true;

        BaseHold holdTemp;
        using (var i = GetEnumerator())
            while (i.MoveNext())
            {
                holdTemp = i.Current;
                if (!holdTemp.jewel)
                    return false;
            }

        // Recolors accumulate: when hold k is checked, holds 0 to k already carry the new
        // category, so HasMatch sees them together.
        var orginCategorys = new List<Category>();
        BaseHold h;
        using (var i = GetEnumerator())
            while (i.MoveNext())
            {
                h = i.Current;
                orginCategorys.Add(h.jewel.category);
                h.jewel.category = category;

                if (s.HasMatch(h.jewel, category))
                    isStealable = false;
            }

        // The restore walks the list in the same order the categories were saved, so entry k goes
        // back to the k-th hold.
        int index = 0;
        using (var i = GetEnumerator())
            while (i.MoveNext())
                i.Current.jewel.category = orginCategorys[index++];
        orginCategorys.Clear();

        Logger.Log("CheckCategory = " + category + ", " + isStealable);
        return isStealable;
    }
}
