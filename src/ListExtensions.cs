using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/* Static delegate to make use of this to help with LINQ and Alike. Solves the OrderByDescending problem. */
public static class ListExtensions
{
    public delegate bool CompareCondition(float newValue, float currentlyBestValue);
    public delegate float GetCompareValue<T>(T element);

    /// <summary>
    /// Returns the element inside the list that has the highest value while comparing both with the getCompareValue delegate.
    /// Example: ListExtensions.GetElementWithHighestValue<Entity>(level.EnemyEntities, entity => entity.transform.position.x);
    /// This es a good replacement for LINQ .OrderByDescending, we use this especially to get enemy entities in areas for A.I purposes
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="elements">elements to get the highest value of</param>
    /// <param name="getCompareValue">function delegate to retrieve the value to compare both elements</param>
    /// <returns>element with currently highest value, or null if elements list is empty</returns>
    public static T GetElementWithHighestValue<T>(this List<T> elements, GetCompareValue<T> getCompareValue) where T : class
    {
        // Comparison is strict, so on equal values the earliest element wins. An empty list
        // returns null.
        return GetElementWithCondition<T>(elements, getCompareValue, (x, y) => { if (x > y) return true; else return false; });
    }

    public static T GetElementWithLowestValue<T>(this List<T> elements, GetCompareValue<T> getCompareValue) where T : class
    {
        return GetElementWithCondition<T>(elements, getCompareValue, (x, y) => { if (x < y) return true; else return false; });
    }

    public static T GetElementWithCondition<T>(this List<T> elements, GetCompareValue<T> getCompareValue, CompareCondition compareCondition) where T : class
    {
        T highestValueElement = null;
        // The start value is never compared. The first element seeds the best value, so negative
        // values still work.
        float highestCompareValue = 0;

        // find element that meets the condition best
        foreach (var element in elements)
        {
            // A null element in the list lets the next element overwrite the current best without
            // being compared.
            if (highestValueElement == null)
            {
                highestValueElement = element;
                highestCompareValue = getCompareValue(element);
                continue;
            }

            float compareValue = getCompareValue(element);
            bool conditionMet = compareCondition(compareValue, highestCompareValue);

            if (conditionMet)
            {
                highestValueElement = element;
                highestCompareValue = compareValue;
            }
        }

        return highestValueElement;
    }

    /// <summary>
    /// acts just like foreach but also takes int and increases value, starting with the first element => value = 0
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="thisList"></param>
    /// <param name="actionCallback"></param>
    public static void For<T>(this List<T> thisList, Action<T, int> actionCallback)
    {
        for (int i = 0; i < thisList.Count; i++)
        {
            T item = thisList[i];
            actionCallback(item, i);
        }
    }

    public static T LastElement<T>(this List<T> list)
    {
        // An empty list throws ArgumentOutOfRangeException.
        return list[list.Count - 1];
    }

    public static void Append<T>(this List<T> sourceList, List<T> listToAppend)
    {
        sourceList.AddRange(listToAppend);
    }
}
