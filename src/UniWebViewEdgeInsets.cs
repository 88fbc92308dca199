using System;

/// <summary>
/// Serializable so the four margins can be stored by value. Two instances are equal when all four
/// fields match.
/// </summary>
[Serializable]
public class UniWebViewEdgeInsets
{
	public int top;

	public int left;

	public int bottom;

	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}

	/// <summary>
	/// Delegates to object.Equals: two nulls are equal, a null and an instance are not, and
	/// otherwise the result follows Equals' field-by-field comparison.
	/// </summary>
	public static bool operator ==(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
	{
		return object.Equals(inset1, inset2);
	}

	public static bool operator !=(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
	{
		return !(inset1 == inset2);
	}

	/// <summary>
	/// The hash is built from the sum of the four margins. For example, (1,2,3,4) and (4,3,2,1)
	/// both sum to 10 and share a hash, yet they are not equal.
	/// </summary>
	public override int GetHashCode()
	{
		return (top + left + bottom + right).GetHashCode();
	}

	public override bool Equals(object obj)
	{
		if (obj == null || GetType() != obj.GetType())
		{
			return false;
		}
		UniWebViewEdgeInsets uniWebViewEdgeInsets = (UniWebViewEdgeInsets)obj;
		return top == uniWebViewEdgeInsets.top && left == uniWebViewEdgeInsets.left && bottom == uniWebViewEdgeInsets.bottom && right == uniWebViewEdgeInsets.right;
	}
}
