/*
 * Builds a DataCollection from a list of named fields edited in the inspector. Setup creates the
 * dictionary and then converts each entry by its declared type. Text becomes a string, int, float
 * or bool; an Object entry stores its scene object reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SerializableDataCollection : DataCollection {

    public override void Setup () {
        base.Setup();
        DeserializeData();
    }

    private void DeserializeData () {
        foreach (SerializableDataFieldEntry field in SerializedDataFields) {
            // Only the first entry with a given name is kept; later duplicates are logged and
            // skipped.
            if (HasField(field.Name)) {
                Debug.LogWarning(string.Format("Multiple fields with name: {0}. Will only use first defined field.", field.Name));
                continue;
            }
            switch (field.Field.Type) {
                case SerializableFieldType.String:
                SetString(field.Name, field.Field.BaseData);
                break;
                case SerializableFieldType.Integer:
                int intValue = 0;
                // A failed parse leaves 0, so "abc" is stored as 0; this parse uses the current
                // culture.
                int.TryParse(field.Field.BaseData, out intValue);
                SetInt(field.Name, intValue);
                break;
                case SerializableFieldType.Float:
                float floatValue = 0;
                // Parsed with the invariant culture and with thousands separators allowed, so
                // "1,234.5" becomes 1234.5.
                float.TryParse(field.Field.BaseData, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out floatValue);
                SetFloat(field.Name, floatValue);
                break;
                case SerializableFieldType.Boolean:
                bool boolValue = false;
                // Only text that bool.TryParse accepts, such as "true" in any letter case, gives
                // true; anything else stores false.
                bool.TryParse(field.Field.BaseData, out boolValue);
                SetBool(field.Name, boolValue);
                break;
                case SerializableFieldType.Object:
                SetField<UnityEngine.Object>(field.Name, field.Field.SceneObject);
                break;
                default:
                break;
            }
        }
    }

    public List<SerializableDataFieldEntry> SerializedDataFields;

    public enum SerializableFieldType {
        String,
        Integer,
        Float,
        Boolean,
        Object
    }

    [Serializable]
    public struct SerializableDataField {
        public SerializableFieldType Type;
        public string BaseData;
        public UnityEngine.Object SceneObject;
    }
    [Serializable]
    public struct SerializableDataFieldEntry {
        public string Name;
        public SerializableDataField Field;
    }
}
