// Stand-in for MiniJSON: the same Deserialize/Serialize results, handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// Deserialize gives Dictionary&lt;string,object&gt; for objects, List&lt;object&gt; for arrays,
    /// long for integers, double for other numbers, string, bool or null; null for input that is not JSON.
    /// Serialize writes IDictionary as an object (keys by ToString), IList as an array, string, char,
    /// bool, numbers and null as themselves, and anything else (enums too) as the string of its ToString().
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var x in e.EnumerateArray()) list.Add(Convert(x));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    long l;
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { SkipValidation = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(w, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case char c: w.WriteStringValue(c.ToString()); return;
                case IDictionary d:
                    w.WriteStartObject();
                    foreach (DictionaryEntry kv in d)
                    {
                        w.WritePropertyName(kv.Key.ToString());
                        Write(w, kv.Value);
                    }
                    w.WriteEndObject();
                    return;
                case IList list:
                    w.WriteStartArray();
                    foreach (var x in list) Write(w, x);
                    w.WriteEndArray();
                    return;
                case float f: WriteReal(w, f, f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: WriteReal(w, d, d.ToString("R", CultureInfo.InvariantCulture)); return;
                case decimal m: w.WriteNumberValue(m); return;
                case int _: case uint _: case long _: case sbyte _: case byte _: case short _: case ushort _:
                    w.WriteNumberValue(System.Convert.ToInt64(v)); return;
                case ulong u: w.WriteNumberValue(u); return;
                default: w.WriteStringValue(v.ToString()); return;
            }
        }

        static void WriteReal(Utf8JsonWriter w, double value, string text)
        {
            // Not a number in JSON: written as its string, which no JSON reader takes for a number.
            if (double.IsNaN(value) || double.IsInfinity(value)) w.WriteStringValue(text);
            else w.WriteRawValue(text, true);
        }
    }
}
