using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static extension class to extend the functionality of the Dictionary class
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// will return value corresponding to a key, if the key is not contained it will return null instead
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <param name="dic">dictionary</param>
    /// <param name="key">key</param>
    /// <returns>value of dictionary for given key or null if not existent</returns>
    public static T2 GetValueOrNull<T1, T2>(this IDictionary<T1, T2> dic, T1 key) where T2 : class
    {
        // Looks the key up twice, once for the check and once for the read.
        if (dic.ContainsKey(key))
        {
            return dic[key];
        }

        return null;
    }

    /// <summary>
    /// Will merge an existing entry with a given value or just insert it if it does not exist as entry yet.
    /// Will look for bool, int and float type.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dic"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void MergeOrInsertValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value, Func<TValue, TValue, TValue> mergeDelegate = null) 
    {
        dic.MergeOrInsertValue<TKey, TValue>(new KeyValuePair<TKey, TValue>(key, value), mergeDelegate);
    }

    /// <summary>
    /// This merges a given key value pair into a dictionary. It will either replaces the existing value with new one
    /// or merge it with existing value AKA int +=, bool ||= ...
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dic"></param>
    /// <param name="kvp"></param>
    /// <param name="mergeDelegate"> a function that merges both values, if null it will try to merge for int, bool </param>
    public static void MergeOrInsertValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, System.Collections.Generic.KeyValuePair<TKey, TValue> kvp, System.Func<TValue, TValue, TValue> mergeDelegate = null)
    {
        // A missing key is always inserted as is. Merging only happens when the key already
        // exists.
        if (dic.ContainsKey(kvp.Key))
        {
           
            if(mergeDelegate != null)
            {
                dic[kvp.Key] = mergeDelegate(dic[kvp.Key], kvp.Value);
            }
            else
            {
                // default behaviour for statistic data adding / merging
                object valFromEntry = dic[kvp.Key];
                object valKVP = kvp.Value;

                if(typeof(TValue) == typeof(bool))
                {
                    // Booleans are combined with OR, so once true, the entry stays true.
                    object newVal = (bool)valFromEntry || (bool)valKVP;
                    dic[kvp.Key] = (TValue)newVal;
                }
                else if(typeof(TValue) == typeof(int))
                {
                    // Integers are summed without overflow checks, so a sum past int.MaxValue
                    // wraps around.
                    object newVal = (int)valFromEntry + (int)valKVP;
                    dic[kvp.Key] = (TValue)newVal;
                }
                else if (typeof(TValue) == typeof(float))
                {
                    object newVal = (float)valFromEntry + (float)valKVP;
                    dic[kvp.Key] = (TValue)newVal;
                }
                else
                {
                    // Any other value type needs a mergeDelegate. Without one, merging an existing
                    // key throws.
                    throw new System.Exception("DictionaryExtensions: Cannot merge new key-value-pair content to existing dictionary entry for type: " + typeof(TValue) + ". Please provide merge delegate!");
                }
            }
        }
        else
        {
            dic.Add(kvp.Key, kvp.Value);
        }
    }
}
