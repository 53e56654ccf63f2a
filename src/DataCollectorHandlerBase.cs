/*
 * Wraps a DataCollection supplied by a subclass and raises OnDataChanged after each change made
 * through it. Initialise routes that event to the overridable HandleOwnDataChanged. Reads through
 * GetValueForEntry raise nothing.
 */
using System;
using UnityEngine;

public class DataCollectorHandlerBase : MonoBehaviour, IDataCollectorHandler {

    /// <summary>
    /// Starts with an empty handler, so invoking the event never meets a null delegate.
    /// </summary>
    public event Action OnDataChanged = () => { };

    protected DataCollection Collection;

    public virtual void Initialise () {
        OnDataChanged += HandleOwnDataChanged;
    }

    protected virtual void InitialiseFinished () {
        OnDataChanged();
    }

    public virtual object GetDefaultValueForEntry (string key) {
        return Collection.GetDefaultValueForEntry(key);
    }

    public virtual void SetToHighestValue (string key, object compareValue) {
        Collection.SetToHighestValue(key, compareValue);
        OnDataChanged();
    }

    public virtual void SetValueForElement (string key, object value) {
        Collection.SetField(key, value);
        OnDataChanged();
    }

    public virtual void MergeDataIntoCollection (DataCollection dataCollection) {
        Collection.MergeCollections(dataCollection);
        OnDataChanged();
    }

    /// <summary>
    /// Delegates to GetFieldValue, so a missing entry gives default(T).
    /// </summary>
    public T GetValueForEntry<T> (string elementName) {
        return this.Collection.GetFieldValue<T>(elementName);
    }

    public void IncrementValueOfEntry (string elementName) {
        Collection.IncrementEntryValue(elementName);
        OnDataChanged();
    }
    
    protected void FireOnDataChanged () {
        OnDataChanged();
    }

    protected virtual void HandleOwnDataChanged () {

    }
}
