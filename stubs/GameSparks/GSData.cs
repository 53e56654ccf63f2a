// Stand-in for the GameSparks SDK's data containers (GameSparks.Core.GSData, GSRequestData):
// a real Dictionary<string, object> with its JSON text through MiniJSON.
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSData
    {
        readonly Dictionary<string, object> data;

        public GSData() : this(null) { }

        public GSData(IDictionary<string, object> baseData)
        {
            data = baseData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(baseData);
        }

        /// <summary>The values by key; nested objects stay dictionaries, arrays lists.</summary>
        public Dictionary<string, object> BaseData => data;

        public string JSON => MiniJSON.Json.Serialize(ToJsonValue(data));

        public override string ToString() => JSON;

        // GSData values nested in a GSData are written as their dictionaries.
        static object ToJsonValue(object value)
        {
            if (value is GSData gs) return ToJsonValue(gs.data);
            if (value is IDictionary<string, object> dict)
            {
                var copy = new Dictionary<string, object>();
                foreach (var pair in dict) copy[pair.Key] = ToJsonValue(pair.Value);
                return copy;
            }
            if (value is List<object> list) return list.ConvertAll(ToJsonValue);
            return value;
        }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData() { }

        public GSRequestData(IDictionary<string, object> baseData) : base(baseData) { }

        public GSRequestData Add(string key, object value)
        {
            BaseData[key] = value;
            return this;
        }

        /// <summary>Stores the parsed JSON text, so it is sent as an object and not as a string.</summary>
        public GSRequestData AddJSONStringAsObject(string key, string json)
        {
            BaseData[key] = MiniJSON.Json.Deserialize(json);
            return this;
        }
    }
}
