namespace Zaltavik
{
    public static class Util
    {
        /// <summary>
        /// Strategy handed to the serializer for API results; MiniJsonInstance needs none, so it is
        /// the serializer itself.
        /// </summary>
        public static object ApiSerializerStrategy
        {
            get { return JsonWrapper.Instance; }
        }
    }
}
