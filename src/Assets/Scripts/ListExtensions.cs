using System.Collections.Generic;

public static class ListExtensions
{
	// The last element of a list or array.
	public static T Last<T>(this IList<T> list)
	{
		return list[list.Count - 1];
	}
}
