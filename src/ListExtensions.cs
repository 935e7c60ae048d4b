/*
 * Adds or removes an item only after checking Contains, which uses equality, so TryAdd keeps
 * duplicates out. A filter also copies the items of a given reference type into a new list.
 */
using System;
using System.Collections.Generic;

public static class ListExtensions
{
	public static void TryRemove<T>(this List<T>list, T item)
	{
		if (list.Contains(item)) {
			list.Remove (item);
		}
	}

	public static void TryAdd<T>(this List<T>list, T item)
	{
		if (!list.Contains(item)) {
			list.Add (item);
		}
	}

	public static List<DerivedType> OfType<DerivedType>(this System.Collections.IEnumerable list) where DerivedType : class
	{
		List<DerivedType> type = new List<DerivedType>();
		foreach (object obj in list)
		{
			if (obj is DerivedType)
			{
				type.Add(obj as DerivedType);
			}
		}
		return type;
	}
}
