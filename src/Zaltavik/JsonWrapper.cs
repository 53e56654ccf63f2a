/*
 * Forwards every static serialize and deserialize call unchanged to one shared ISerializer, a
 * MiniJsonInstance created when the class is first used. Instance exposes that same object, which
 * Util hands back as the API serializer strategy.
 */
namespace Zaltavik
{
    /// <summary>
    /// Static entry to the JSON serializer; all calls go through a MiniJsonInstance.
    /// </summary>
    public static class JsonWrapper
    {
        /// <summary>
        /// Set once by its initializer and never replaced here, so Instance and all four forwarding
        /// methods reach the same serializer.
        /// </summary>
        private static ISerializer serializer = new MiniJsonInstance();

        public static ISerializer Instance
        {
            get { return serializer; }
        }

        public static string SerializeObject(object json)
        {
            return serializer.SerializeObject(json);
        }

        public static string SerializeObject(object json, object jsonSerializerStrategy)
        {
            return serializer.SerializeObject(json, jsonSerializerStrategy);
        }

        public static T DeserializeObject<T>(string json) where T : new()
        {
            return serializer.DeserializeObject<T>(json);
        }

        public static T DeserializeObject<T>(string json, object jsonSerializerStrategy) where T : new()
        {
            return serializer.DeserializeObject<T>(json, jsonSerializerStrategy);
        }
    }
}
