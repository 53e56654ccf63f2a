/*
 * Parses a string into a member of enum type T, and throws for a non-enum T.
 */
using System;

namespace Warzone.Helper
{
    public class EnumHelper
    {
        public static T ParseValue<T>(string str)
        {
            if(!typeof(T).IsEnum)
            {
                throw new Exception("EnumHelper: T has to be an enumerable!");
            }

            // This Enum.Parse overload matches names case-sensitively.
            T testVal = (T) Enum.Parse(typeof(T), str);
            return testVal;
        }
    }
}
