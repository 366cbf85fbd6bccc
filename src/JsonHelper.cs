// Reads values from MiniJSON objects (Dictionary<string,object>), tolerating a null object or a missing key.
using System;
using System.Collections;
using System.Collections.Generic;

public class JsonHelper
{
    public static bool JsonDataContainsKey(IDictionary data, string key)
    {
        return data != null && data.Contains(key);
    }

    public static int GetInt(IDictionary data, string key)
    {
        // A missing key or a null value gives 0. Any other value goes through Convert.ToInt32, so
        // a fractional number is rounded, and a value outside the int range or a non-numeric
        // string throws.
        return JsonDataContainsKey(data, key) && data[key] != null ? Convert.ToInt32(data[key]) : 0;
    }

    public static string GetString(IDictionary data, string key)
    {
        return JsonDataContainsKey(data, key) && data[key] != null ? data[key].ToString() : string.Empty;
    }

    public static bool GetBool(IDictionary data, string key)
    {
        // Only a stored bool true gives true; a string "true" or the number 1 gives false.
        return JsonDataContainsKey(data, key) && data[key] is bool && (bool)data[key];
    }

    public static Dictionary<string, object> GetDict(IDictionary data, string key)
    {
        // A missing key, or a value of another type, gives a fresh empty container that is not
        // stored back into data, so callers can iterate the result without a null check.
        Dictionary<string, object> d = JsonDataContainsKey(data, key) ? data[key] as Dictionary<string, object> : null;
        return d ?? new Dictionary<string, object>();
    }

    public static List<object> GetList(IDictionary data, string key)
    {
        List<object> l = JsonDataContainsKey(data, key) ? data[key] as List<object> : null;
        return l ?? new List<object>();
    }
}
