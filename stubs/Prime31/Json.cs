// Stand-in for Prime31's JSON helpers and Utils (from its Unity plugins): real work done on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
    public static class JsonExtensions
    {
        // Objects become Dictionary<string,object>, arrays List<object>, numbers long or double.
        public static Dictionary<string, object> dictionaryFromJson(this string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return FromElement(doc.RootElement) as Dictionary<string, object>;
            }
        }

        static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = FromElement(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(FromElement(item));
                    }
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        // Dictionaries, lists, strings, numbers, bools, null; other objects by their public fields and properties.
        public static string toJson(this object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object obj)
        {
            switch (obj)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum en: w.WriteStringValue(en.ToString()); return;
                case byte[] bytes: w.WriteBase64StringValue(bytes); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case decimal m: w.WriteNumberValue(m); return;
                case IConvertible c when obj.GetType().IsPrimitive && !(obj is char):
                    w.WriteNumberValue(c.ToInt64(CultureInfo.InvariantCulture)); return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    return;
                case IEnumerable items:
                    w.WriteStartArray();
                    foreach (object item in items)
                    {
                        Write(w, item);
                    }
                    w.WriteEndArray();
                    return;
            }
            if (obj is char || obj.GetType().IsPrimitive)
            {
                w.WriteStringValue(obj.ToString());
                return;
            }
            w.WriteStartObject();
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                w.WritePropertyName(field.Name);
                Write(w, field.GetValue(obj));
            }
            foreach (PropertyInfo prop in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop.CanRead && prop.GetIndexParameters().Length == 0)
                {
                    w.WritePropertyName(prop.Name);
                    Write(w, prop.GetValue(obj));
                }
            }
            w.WriteEndObject();
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj.toJson());
        }
    }
}
