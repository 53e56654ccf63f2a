/*
 * Stores named values of mixed types in one string-keyed dictionary and offers typed reads, writes
 * and combining operations on them. Setup must run first, because it creates the dictionary.
 * Reading a missing key gives the type's default. The merge, max, increment and untyped set
 * operations switch on the stored runtime type: they handle bool, int and float (plus string for
 * SetField) and log a warning for anything else.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataCollection : IDataCollection {

    protected Dictionary<string,object> Collection;

	/// <summary>
	/// Builds a new list on each access, so a caller can write entries while iterating it.
	/// </summary>
	public List<string> Keys
	{
		get{
			List<string> KeyNames = new List<string>();
			foreach (string key in Collection.Keys) {
				KeyNames.Add(key);
			}
			return KeyNames;
		}
	}

    public virtual void Setup () {
        Collection = new Dictionary<string, object>();
    }

    /// <summary>
    /// A missing key gives default(T), such as 0 or null. A present key is unboxed with a direct
    /// cast, so reading a stored int as a float throws InvalidCastException.
    /// </summary>
    public T GetFieldValue<T> (string key) {
        T value = default(T);
        if (Collection.ContainsKey(key)) {
            value = (T)Collection[key];
        }
        return value;
    }

    public string GetString (string key) {
        return GetFieldValue<string>(key);
    }

    public int GetInt (string key) {
        return GetFieldValue<int>(key);
    }

	public bool GetBool (object key) {
		return GetFieldValue<bool>(key.ToString());
	}

    public float GetFloat (string key) {
        return GetFieldValue<float>(key);
    }

    /// <summary>
    /// A missing key, or one holding null (a string entry's default), gives null.
    /// </summary>
    public object GetDefaultValueForEntry (string key) {
        // Reads the entry as object, so the type tests below see whatever value is stored.
        object entryValue = GetFieldValue<object>(key);
        if (entryValue is bool) {
            return false;
        }
        if (entryValue is int) {
            return 0;
        }
        if (entryValue is float) {
            return 0f;
        }
        return null;
    }

    /// <summary>
    /// Creates the key or overwrites it, with no type check against the previous value.
    /// </summary>
    public void SetField<T>(string key, T value) {
        if (!Collection.ContainsKey(key)) {
            Collection.Add(key, value);
        }
        Collection[key] = value;
    }

    public void SetField (string key, object value) {
        // The key must already exist, because its current value's type is read first. A type
        // mismatch only warns, and the new value still replaces the old one.
        Type originalType = Collection[key].GetType();
        if (originalType != value.GetType()) {
            Debug.LogWarning("DataCollection: Setting value of different original type for element: " + key + ". Original type was "+ originalType + " | new type is: "+ value.GetType());
        }
        if (value.GetType() == typeof(bool)) {
            this.SetBool(key, (bool)value);
        } else if (value.GetType() == typeof(int)) {
            this.SetInt(key, (int)value);
        } else if (value.GetType() == typeof(float)) {
            SetField<float>(key, (float)value);
        } else if (value.GetType() == typeof(string)) {
            this.SetString(key, (string)value);
        }
        else {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }
    }


    public Dictionary<string, object> GetCompleteCollection () {
        return this.Collection;
    }

    public void SetBool (object key, bool value) {
        SetField<bool>(key.ToString(), value);
    }

    public void SetInt (string key, int value) {
        SetField<int>(key, value);
    }

    /// <summary>
    /// A missing key reads as 0, so IncreaseInt("x", 5) on an empty collection stores 5, while an
    /// existing 2 becomes 7.
    /// </summary>
    public void IncreaseInt (string key, int value) {
        int newValue = value + this.GetInt(key);
        this.SetInt(key, newValue);
    }


    public void SetFloat (string key, float value) {
        SetField<float>(key, value);
    }

    public void SetString (string key, string value) {
        SetField<string>(key, value);
    }
   

    public void MergeBoolField (string key, bool value) {
        // Acts as a logical OR: true always wins, and false keeps the stored value. The key must
        // exist and hold a bool.
        bool newBool = value ? (value) : (bool)this.Collection[key];
        this.SetBool(key, newBool);
    }
    public void MergeIntField (string key, int value) {
        // Adds to the stored value, so 3 merged with 2 gives 5; the key must already hold an int.
        int newInt = (int)this.Collection[key] + value;
        this.SetInt(key, newInt);
    }
    public void MergeFloatField (string key, float value) {
        float newFloat = (float)this.Collection[key] + value;
        this.SetFloat(key, newFloat);
    }

    /// <summary>
    /// Combines each entry of the other collection into this one according to its type. Strings and
    /// other types are only logged, and every key must already exist here.
    /// </summary>
    public void MergeCollections (DataCollection dataCollection) {
        foreach (string entryKey in dataCollection.Keys) {
            object value = dataCollection.GetFieldValue<object>(entryKey);
            if (value.GetType() == typeof(bool)) {
                this.MergeBoolField(entryKey, (bool)value);
            } else if (value.GetType() == typeof(int)) {
                this.MergeIntField(entryKey, (int)value);
            } else if (value.GetType() == typeof(float)) {
                this.MergeFloatField(entryKey, (float)value);
            } else {
                Debug.LogWarning("Unhandled data collection type for object: " + entryKey);
            }
        }
    }

    /// <summary>
    /// Keeps the larger value: for bools true wins, and for ints 4 against 7 stores 7. Floats and
    /// other types are only logged. The key must exist, because the stored value's type is read.
    /// </summary>
    public void SetToHighestValue (string key, object compareValue) {
        object dataValue = GetFieldValue<object>(key);
        if (dataValue.GetType() == typeof(bool)) {
            bool newValue = (bool)compareValue ? (bool)compareValue : (bool)dataValue;
            SetBool(key, newValue);
        } else if (dataValue.GetType() == typeof(int)) {
            int checkValue1 = (int)compareValue;
            int checkValue2 = (int)dataValue;
            int newValue = Mathf.Max(checkValue1, checkValue2);
            SetInt(key, newValue);
        }
        else {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }
    }


    /// <summary>
    /// Bools become true, and ints and floats rise by one, so 2 becomes 3.
    /// </summary>
    public void IncrementEntryValue (string key) {
        object currentValue = GetFieldValue<object>(key);
        if (currentValue.GetType() == typeof(bool)) {
            bool newValue = true;
            SetBool(key, newValue);
        } else if (currentValue.GetType() == typeof(int)) {
            int newValue = (int)currentValue + 1;
            SetInt(key, newValue);
        } else if (currentValue.GetType() == typeof(float)) {
            float newValue = (float)currentValue + 1;
            SetFloat(key, newValue);
        }
        else {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }
    }


    /// <summary>
    /// Lets subclasses check for an existing key, as SerializableDataCollection does to skip
    /// duplicate names.
    /// </summary>
    protected bool HasField (string keyName) {
        return this.Collection.ContainsKey(keyName);
    }
}
