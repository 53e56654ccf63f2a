/*
 * Request and result types for server calls, plus the parsing of a cloud-code script's answer.
 * ParseRawResult reads rawResult once and fills both result and response. Integers anywhere in the
 * JSON tree become double. Only top-level objects are wrapped in GSData.
 */
using System.Collections.Generic;
using GameSparks.Core;

namespace Zaltavik
{
    /// <summary>
    /// Runs the server's cloud-code script scriptName with string parameters.
    /// </summary>
    public class CloudCodeRequest : AlmeliaRequest
    {
        public string scriptName { get; set; }
        public Dictionary<string, string> param { get; set; }
    }

    /// <summary>
    /// The script's answer: rawResult is its JSON text. result and response both hold its values,
    /// filled by ParseRawResult: numbers as double, objects as GSData, arrays as lists whose
    /// objects stay dictionaries.
    /// </summary>
    public class CloudCodeResult : AlmeliaResult
    {
        public string rawResult { get; set; }
        public Dictionary<string, object> result { get; set; }
        public Dictionary<string, object> response { get; set; }

        /// <summary>
        /// A null rawResult is parsed as "{}", so both dictionaries end up empty rather than null.
        /// JSON whose top level is not an object, such as an array, also fails the cast and leaves
        /// them empty. result and response are the same dictionary instance, so a change made
        /// through one shows in the other.
        /// </summary>
        public void ParseRawResult()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            Dictionary<string, object> parsed = MiniJSON.Json.Deserialize(rawResult ?? "{}") as Dictionary<string, object>;
            if (parsed != null)
            {
                foreach (KeyValuePair<string, object> pair in parsed)
                {
                    object value = NumbersToDouble(pair.Value);
                    Dictionary<string, object> dict = value as Dictionary<string, object>;
                    // Example: {"a":3,"b":{"c":1}} gives a = 3.0 (double) and b = a GSData over
                    // {"c":1.0}. Deeper objects stay plain dictionaries.
                    values[pair.Key] = dict != null ? new GSData(dict) : value;
                }
            }
            result = values;
            response = values;
        }

        private static object NumbersToDouble(object value)
        {
            // Integer values, whether long or int, become double so readers see one numeric type.
            // Strings, bools, doubles and null fall through to the final return unchanged.
            if (value is long || value is int)
            {
                return System.Convert.ToDouble(value);
            }
            Dictionary<string, object> dict = value as Dictionary<string, object>;
            if (dict != null)
            {
                // A new dictionary is built rather than editing the parsed one in place, and each
                // nested value is converted recursively.
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    copy[pair.Key] = NumbersToDouble(pair.Value);
                }
                return copy;
            }
            List<object> list = value as List<object>;
            if (list != null)
            {
                // ConvertAll applies the same conversion to each element, so lists nested in lists
                // and objects inside lists are converted too.
                return list.ConvertAll(NumbersToDouble);
            }
            return value;
        }
    }

    public class SocialDisconnectRequest : AlmeliaRequest
    {
        public int socialType { get; set; }
    }

    public class SocialDisconnectResult : AlmeliaResult
    {
        public bool success { get; set; }
    }

    /// <summary>
    /// Creates (commandType "cr") or edits ("ed") the player's clan.
    /// </summary>
    public class UpsertClanRequest : AlmeliaRequest
    {
        public string clanName { get; set; }
        public string clanDesc { get; set; }
        public int emblemID { get; set; }
        public int minimumTrophies { get; set; }
        public bool isPrivate { get; set; }
        public string commandType { get; set; }
    }

    public class UpsertClanResult : AlmeliaResult
    {
        public string clanID { get; set; }
    }

    public class PostHeartbeatRequest : AlmeliaRequest
    {
    }

    public class PostHeartbeatResult : AlmeliaResult
    {
    }

    /// <summary>
    /// Counters added to the player's behaviour record on the server.
    /// </summary>
    public class PlayerBehaviorRequest : AlmeliaRequest
    {
        public int matchesPlayedSP { get; set; }
        public int matchesPlayedMP { get; set; }
        public int matchResult { get; set; }
        public List<string> firstButtonsClicked { get; set; }
    }

    public class PlayerBehaviorResult : AlmeliaResult
    {
    }
}
