using System;
using System.Collections.Generic;

public static class MathsExtentionScript
{
    // reads a value of a parsed json dictionary as T, converting numbers and strings where needed
    public static bool TryGetValue<T>(this Dictionary<string, object> dict, string key, out T value)
    {
        object o;
        if (dict != null && dict.TryGetValue(key, out o) && o != null)
        {
            if (o is T)
            {
                value = (T)o;
                return true;
            }
            try
            {
                value = (T)Convert.ChangeType(o, typeof(T));
                return true;
            }
            catch
            {
            }
        }
        value = default(T);
        return false;
    }
}
