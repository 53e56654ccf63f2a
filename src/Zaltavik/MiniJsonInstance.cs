/*
 * Implements ISerializer over MiniJSON, converting between JSON text and objects through
 * dictionaries built by GameDataLoader. Both overloads that take a strategy ignore it.
 * Deserialization expects a top-level JSON object. Generic instances are serialized directly, and
 * other objects are first flattened to a dictionary.
 */
using System;
using System.Collections.Generic;
using MiniJSON;


namespace Zaltavik
{
    public class MiniJsonInstance : ISerializer
    {
        public T DeserializeObject<T>(string json) where T : new()
        {
            object serialObject = Json.Deserialize(json);
            // A top-level JSON array or scalar makes this cast yield null, and that null is what
            // DictionaryToObject receives.
            Dictionary<string, object> dict = serialObject as Dictionary<string, object>;

            T result = GameDataLoader.DictionaryToObject<T>(dict);
            return result;
        }

        public T DeserializeObject<T>(string json, object jsonSerializerStrategy) where T : new()
        {
            return DeserializeObject<T>(json);
        }

        public string SerializeObject(object json)
        {
            Type jsonType = json.GetType();
            bool isGeneric = jsonType.IsGenericType;
            if (isGeneric)
            {
                //should be custom already for message type
                return Json.Serialize(json);
            }
            //if simple object
            Dictionary<string, object> dict = GameDataLoader.ObjectToDictionary(json);
            return Json.Serialize(dict);
        }

        public string SerializeObject(object json, object jsonSerializerStrategy)
        {
            return SerializeObject(json);
        }
    }
}
