// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table). The Photon cloud is a
// game's server; this is part of a plain in-process stand-in for it.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>A dictionary whose indexer reads null for a missing key, as Photon's does.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
