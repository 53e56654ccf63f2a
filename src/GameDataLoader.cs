/*
 * Loads the game data AssetBundle, then each table coroutine loads one text asset from that bundle
 * asynchronously, parses it with MiniJSON and turns each object row into a T through
 * DictionaryToObject. The conversion half is static and keeps no state. ConvertValue picks a
 * conversion by target type and recurses into elements, keys and nested objects. PopulateObject
 * finds each member with FindMember and converts its value through TryConvert, so one bad value
 * skips only that member. ObjectToDictionary goes the other way through ToPlainValue, recursing
 * into nested values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using AssetBundles;
using UnityEngine;

/// <summary>
/// Reads the game's data tables. Each table is a JSON array of rows in the text asset named after
/// its row type (e.g. "unitData") inside the game data AssetBundle. Also turns plain objects into
/// MiniJSON dictionaries and back (ObjectToDictionary / DictionaryToObject), matching public
/// properties and fields by name.
/// </summary>
public class GameDataLoader : MonoBehaviour
{
    [SerializeField]
    private string dataBundleName = "gamedata";

    public IEnumerator InitializeAssetBundles()
    {
        AssetBundleManager.LoadAssetBundle(dataBundleName);
        string error;
        if (AssetBundleManager.GetLoadedAssetBundle(dataBundleName, out error) == null)
        {
            Debug.LogError("GameDataLoader: cannot load data bundle " + dataBundleName + ": " + error);
        }
        // Yields one frame, so callers resume on the next frame whether or not the bundle loaded.
        yield return null;
    }

    /// <summary>
    /// Adds one row of type T per array element of the table's JSON to container. A missing or
    /// unreadable table is logged and adds nothing.
    /// </summary>
    public IEnumerator LoadAssetBundleJSONFile<T>(string tableName, List<T> container) where T : new()
    {
        AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync(dataBundleName, tableName, typeof(TextAsset));
        // Yielding the operation suspends this coroutine until the asset load completes.
        yield return operation;

        TextAsset asset = operation.GetAsset<TextAsset>();
        if (asset == null)
        {
            Debug.LogError("GameDataLoader: no table " + tableName + " in bundle " + dataBundleName);
            yield break;
        }

        // MiniJSON returns a List<object> only for a top-level array, so a top-level object or
        // invalid text ends here.
        List<object> rows = MiniJSON.Json.Deserialize(asset.text) as List<object>;
        if (rows == null)
        {
            Debug.LogError("GameDataLoader: table " + tableName + " is not a JSON array");
            yield break;
        }

        foreach (object row in rows)
        {
            // Array elements that are not objects are skipped without a log, e.g. [{"id":1}, 5]
            // adds one row.
            IDictionary<string, object> values = row as IDictionary<string, object>;
            if (values != null)
            {
                container.Add(DictionaryToObject<T>(values));
            }
        }
    }

    #region Object <-> Dictionary

    /// <summary>
    /// Public readable properties and public fields of obj by name. Numbers, strings, bools and
    /// enums keep their type; nested objects become dictionaries and collections lists, so the
    /// result can go straight to MiniJSON. Types with an int conversion (SecuredInt) become ints.
    /// </summary>
    public static Dictionary<string, object> ObjectToDictionary(object obj)
    {
        if (obj == null)
        {
            return null;
        }

        Dictionary<string, object> result = new Dictionary<string, object>();
        Type type = obj.GetType();
        foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Indexers are excluded because GetValue with null index arguments would throw for
            // them, and getters that aren't public are excluded too.
            if (property.CanRead && property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null)
            {
                result[property.Name] = ToPlainValue(property.GetValue(obj, null));
            }
        }
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            result[field.Name] = ToPlainValue(field.GetValue(obj));
        }
        return result;
    }

    private static object ToPlainValue(object value)
    {
        // Strings must be caught here, before the IEnumerable branch below, or they would become
        // lists of chars.
        if (value == null || value is string || value.GetType().IsPrimitive || value is Enum || value is decimal)
        {
            return value;
        }
        if (value is DateTime)
        {
            return JavaScriptDateConverter.Convert((DateTime)value);
        }
        if (value is UnityEngine.Object)
        {
            // References to Unity objects such as assets or components are written as null.
            return null;
        }

        // A type with a public static conversion to int, like SecuredInt, is stored as that int;
        // this check runs before the collection branches, so such a type is never listed.
        MethodInfo toInt = FindConversion(value.GetType(), value.GetType(), typeof(int));
        if (toInt != null)
        {
            return toInt.Invoke(null, new object[] { value });
        }

        // Checked before IEnumerable because dictionaries are also enumerable. Keys become
        // invariant strings, e.g. key 3 becomes "3", and keys with the same string form overwrite
        // each other.
        IDictionary dictionary = value as IDictionary;
        if (dictionary != null)
        {
            Dictionary<string, object> plain = new Dictionary<string, object>();
            foreach (DictionaryEntry entry in dictionary)
            {
                plain[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToPlainValue(entry.Value);
            }
            return plain;
        }

        IEnumerable collection = value as IEnumerable;
        if (collection != null)
        {
            List<object> plain = new List<object>();
            foreach (object item in collection)
            {
                plain.Add(ToPlainValue(item));
            }
            return plain;
        }

        return ObjectToDictionary(value);
    }

    /// <summary>
    /// Builds a T from a dictionary such as MiniJSON or GSData give: each key sets the public
    /// property or field of that name (exact name first, then ignoring case), converting numbers,
    /// strings, enums, dates, nested objects, lists, arrays and dictionaries. Unknown keys and
    /// values that don't convert are skipped. A null dictionary gives default(T).
    /// </summary>
    public static T DictionaryToObject<T>(IDictionary<string, object> dictionary) where T : new()
    {
        if (dictionary == null)
        {
            return default(T);
        }
        // When the dictionary is already a T it is returned as the same instance; otherwise
        // PopulateObject builds a new T.
        return (T)ConvertValue(dictionary, typeof(T));
    }

    private static object PopulateObject(IDictionary<string, object> dictionary, Type type)
    {
        // Needs a parameterless constructor; for a nested type without one the exception is caught
        // by the parent's TryConvert and that member stays at its default.
        object result = Activator.CreateInstance(type);
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;

        foreach (KeyValuePair<string, object> entry in dictionary)
        {
            // A matching property is preferred. A field is tried only when no writable property of
            // that name exists.
            PropertyInfo property = FindMember(type.GetProperties(flags), entry.Key);
            if (property != null && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
            {
                object converted;
                if (TryConvert(entry.Value, property.PropertyType, out converted))
                {
                    property.SetValue(result, converted, null);
                }
                // Skips the field lookup even when the property's conversion failed.
                continue;
            }

            FieldInfo field = FindMember(type.GetFields(flags), entry.Key);
            // Readonly fields are left untouched.
            if (field != null && !field.IsInitOnly)
            {
                object converted;
                if (TryConvert(entry.Value, field.FieldType, out converted))
                {
                    field.SetValue(result, converted);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The member of that name (exact first, then ignoring case); of a hidden and a hiding member
    /// the most derived one.
    /// </summary>
    private static T FindMember<T>(T[] members, string name) where T : MemberInfo
    {
        T found = null;
        foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            foreach (T member in members)
            {
                // The DeclaringType test lets a member of a derived type replace one from its
                // base. Two matches from the same type, such as "Id" and "ID" for key "id", leave
                // the later one in the array.
                if (string.Equals(member.Name, name, comparison) && (found == null || found.DeclaringType.IsAssignableFrom(member.DeclaringType)))
                {
                    found = member;
                }
            }
            // An exact match returns before the case-insensitive pass, so a key "Id" prefers
            // member "Id" over "ID".
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static bool TryConvert(object value, Type targetType, out object converted)
    {
        try
        {
            converted = ConvertValue(value, targetType);
            return true;
        }
        catch (Exception e)
        {
            // Catches every conversion failure (format, overflow, unsupported type) and logs it,
            // so one bad value skips only its member.
            Debug.LogWarning("GameDataLoader: cannot convert " + value + " to " + targetType.Name + ": " + e.Message);
            converted = null;
            return false;
        }
    }

    private static object ConvertValue(object value, Type targetType)
    {
        Type nullableOf = Nullable.GetUnderlyingType(targetType);
        if (value == null)
        {
            // Null gives the default of a non-nullable value type, e.g. 0 for int, and null for
            // reference types and Nullable<T>.
            return targetType.IsValueType && nullableOf == null ? Activator.CreateInstance(targetType) : null;
        }
        if (nullableOf != null)
        {
            // Nullable targets convert as their underlying type, so "5" fills an int? with 5.
            targetType = nullableOf;
        }
        if (targetType.IsInstanceOfType(value))
        {
            return value;
        }
        if (targetType == typeof(string))
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (targetType.IsEnum)
        {
            string name = value as string;
            if (name != null)
            {
                // Enum.Parse ignores case here and also accepts numeric strings such as "2".
                return Enum.Parse(targetType, name, true);
            }
            // MiniJSON numbers arrive as long or double and go through Int64; a number with no
            // named member still becomes that enum value.
            return Enum.ToObject(targetType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        if (targetType == typeof(bool) && value is string)
        {
            string text = (string)value;
            // Only "1" and "true" in any case are true; any other string, e.g. "yes", is false
            // without an error.
            return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }
        if (targetType.IsPrimitive || targetType == typeof(decimal))
        {
            string text = value as string;
            if (text != null && text.Trim().Length == 0)
            {
                // A blank string gives 0 instead of a FormatException.
                return Activator.CreateInstance(targetType);
            }
            // Convert.ChangeType rounds to the nearest even integer, e.g. 3.7 gives 4 and 2.5
            // gives 2, and throws on overflow or text like "3.5" for int.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
        if (targetType == typeof(DateTime))
        {
            string text = value as string;
            if (text != null)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            // Numbers are taken as JavaScript-style timestamps through JavaScriptDateConverter,
            // the same converter ToPlainValue uses for writing.
            return JavaScriptDateConverter.Convert(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }

        MethodInfo fromInt = FindConversion(targetType, typeof(int), targetType);
        // Lets a type with a public static conversion from int, like SecuredInt, be filled from a
        // number or string; "12" becomes 12 via Convert.ToInt32.
        if (fromInt != null && (value.GetType().IsPrimitive || value is string))
        {
            return fromInt.Invoke(null, new object[] { Convert.ToInt32(value, CultureInfo.InvariantCulture) });
        }

        if (targetType.IsArray)
        {
            Type elementType = targetType.GetElementType();
            // Each element is converted in turn; one failing element throws and the whole member
            // is skipped.
            List<object> items = ToItemList(value);
            Array array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(ConvertValue(items[i], elementType), i);
            }
            return array;
        }

        if (targetType.IsGenericType)
        {
            Type definition = targetType.GetGenericTypeDefinition();
            Type[] arguments = targetType.GetGenericArguments();
            // Interface targets get a concrete List<T>.
            if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>))
            {
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(arguments[0]));
                foreach (object item in ToItemList(value))
                {
                    list.Add(ConvertValue(item, arguments[0]));
                }
                return list;
            }
            if (definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>))
            {
                IDictionary source = value as IDictionary;
                if (source == null)
                {
                    throw new InvalidCastException("not a dictionary");
                }
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(arguments));
                foreach (DictionaryEntry entry in source)
                {
                    // Keys are converted too, so a MiniJSON key "3" becomes 3 for Dictionary<int,
                    // ...>; keys equal after conversion overwrite each other.
                    dictionary[ConvertValue(entry.Key, arguments[0])] = ConvertValue(entry.Value, arguments[1]);
                }
                return dictionary;
            }
        }

        IDictionary<string, object> values = value as IDictionary<string, object>;
        // Abstract and interface types cannot be instantiated, so they fall through to the
        // exception.
        if (values != null && !targetType.IsAbstract && !targetType.IsInterface)
        {
            return PopulateObject(values, targetType);
        }

        throw new InvalidCastException("unsupported value " + value.GetType().Name);
    }

    private static List<object> ToItemList(object value)
    {
        // Strings are rejected although enumerable, so "abc" never becomes a list of chars.
        if (value is string || !(value is IEnumerable))
        {
            throw new InvalidCastException("not a list");
        }
        List<object> items = new List<object>();
        foreach (object item in (IEnumerable)value)
        {
            items.Add(item);
        }
        return items;
    }

    private static MethodInfo FindConversion(Type declaringType, Type from, Type to)
    {
        // Without FlattenHierarchy only operators declared on declaringType itself are found;
        // implicit and explicit are both accepted, and the first match wins.
        foreach (MethodInfo method in declaringType.GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            if ((method.Name == "op_Implicit" || method.Name == "op_Explicit") && method.ReturnType == to)
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType == from)
                {
                    return method;
                }
            }
        }
        return null;
    }

    #endregion
}
