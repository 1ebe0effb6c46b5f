/*
 * Extension reads on parsed blob dictionaries that return a fallback instead of throwing when a
 * key is missing, null or of the wrong shape.
 */
using System.Globalization;

namespace System.Collections.Generic
{
    /// <summary>Typed reads from a parsed blob part (Dictionary of string to object).</summary>
    public static class LTUtil
    {
        public static T GetOrDefault<T>(this Dictionary<string, object> dic, string key, T defaultValue)
        {
            object value;
            if (dic == null || !dic.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            // A value of the exact type is returned as is. Otherwise enums parse by name or
            // number, and other types convert with the invariant culture, so a long 5 reads as int
            // 5 and "1.5" as 1.5f.
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                Type type = typeof(T);
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, value.ToString());
                }
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Any failure, such as an unknown enum name, bad format or overflow, gives
                // defaultValue.
                return defaultValue;
            }
        }

        public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dic, string key)
        {
            object value;
            if (dic == null || !dic.TryGetValue(key, out value))
            {
                return null;
            }
            // Null when the key is missing or its value is not a dictionary.
            return value as Dictionary<string, object>;
        }

        public static List<Dictionary<string, object>> GetList(this Dictionary<string, object> dic, string key)
        {
            return GetList<Dictionary<string, object>>(dic, key);
        }

        public static List<T> GetList<T>(this Dictionary<string, object> dic, string key)
        {
            object value;
            // A string is an IEnumerable of chars, so it is excluded and gives null, like a
            // missing key.
            if (dic == null || !dic.TryGetValue(key, out value) || !(value is IEnumerable) || value is string)
            {
                return null;
            }
            List<T> list = new List<T>();
            foreach (object item in (IEnumerable)value)
            {
                // There is no catch here, unlike GetOrDefault, so one item that cannot convert
                // makes the whole call throw. A null item becomes null for a reference T and
                // throws for a value type.
                list.Add(item is T ? (T)item : (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture));
            }
            return list;
        }
    }
}
