namespace Zaltavik
{
    /// <summary>
    /// The HTTP layer that AlmeliaAPI sends its requests through.
    /// </summary>
    public interface IAlmeliaHttp
    {
        void InitializeHttp();
        string GetAuthKey();
        void MakeApiCall(RequestContainer reqContainer);
    }

    /// <summary>
    /// Turns objects into JSON and back; the strategy argument is the serializer's own setting.
    /// </summary>
    public interface ISerializer
    {
        T DeserializeObject<T>(string json) where T : new();
        T DeserializeObject<T>(string json, object jsonSerializerStrategy) where T : new();
        string SerializeObject(object json);
        string SerializeObject(object json, object jsonSerializerStrategy);
    }
}
