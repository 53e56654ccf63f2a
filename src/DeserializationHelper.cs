/*
 * Turns a separator-delimited string into a typed list. The string is split into pieces, and each
 * piece is parsed as an int, float, bool or enum member. Values are first gathered as objects and
 * cast to T at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Helper;

public class DeserializationHelper
{
	private static readonly char DEFAULT_SPLIT_CHAR = ':';

	public static List<T> GetParsedListFromSerializedList<T>(string serializedList)
	{
		List<string> elements = DeserializeElementList(serializedList, DEFAULT_SPLIT_CHAR);
		List<T> list = GetParsedListFromStringList<T>(elements);
		return list;
	}

	public static List<string> DeserializeElementList(string originalString, char specificSeparatorSymbol = ':')
	{
		// Split keeps empty entries: "1::2" gives three pieces, and the middle one is empty.
		string[] result = originalString.Split(new char[]
		{
			specificSeparatorSymbol
		});
		return new List<string>(result);
	}

	public static List<T> GetParsedListFromStringList<T>(List<string> stringList)
	{
		System.Type typeFromHandle = typeof(T);
		List<object> list = new List<object>();
		// The type is checked once per call, and any other non-enum type throws before anything is
		// parsed.
		if (typeof(T) == typeof(int))
		{
			for (int i = 0; i < stringList.Count; i++)
			{
				list.Add(int.Parse(stringList[i]));
			}
		}
		else if (typeof(T) == typeof(float))
		{
			for (int j = 0; j < stringList.Count; j++)
			{
				// float.Parse uses the invariant culture, so the decimal separator does not depend on the
				// machine's settings.
				list.Add(float.Parse(stringList[j], System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		else if (typeof(T) == typeof(bool))
		{
			for (int k = 0; k < stringList.Count; k++)
			{
				list.Add(bool.Parse(stringList[k]));
			}
		}
		else
		{
			if (!typeof(T).IsEnum)
			{
				throw new System.Exception("DeserializationHelper: Unhandled parse type: " + typeof(T));
			}
			for (int l = 0; l < stringList.Count; l++)
			{
				list.Add(EnumHelper.ParseValue<T>(stringList[l]));
			}
		}
		List<T> list2 = new List<T>();
		foreach (object current in list)
		{
			// Each value was boxed with exactly the type T names, so this unboxing cast matches.
			T item = (T)current;
			list2.Add(item);
		}
		return list2;
	}
}
