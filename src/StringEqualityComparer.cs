/*
 * Equality comparers for string and int dictionary keys that defer to == and each type's own hash
 * code.
 */
using System.Collections.Generic;

//-----------------------------------------------
//  string / int Dictionary Comparer
//-----------------------------------------------

public class StringEqualityComparer : IEqualityComparer<string>
{
    public bool Equals(string x, string y)
    {
        return x == y;
    }

    public int GetHashCode(string obj)
    {
        // A null key throws here, since GetHashCode is called on it.
        return obj.GetHashCode();
    }
}

public class IntEqualityComparer : IEqualityComparer<int>
{
    public bool Equals(int x, int y)
    {
        return x == y;
    }

    public int GetHashCode(int v)
    {
        return v.GetHashCode();
    }
}
