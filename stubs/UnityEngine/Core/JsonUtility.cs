// Stand-in for the Unity engine: JsonUtility with Unity's rules: the serialized fields only (Serializer), compact
// output, null strings written "" and null collections [], enums as numbers, a missing key keeps the field's
// initial value, and no custom [Serializable] object left null after reading.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly CultureInfo Ci = CultureInfo.InvariantCulture;
        static readonly object Missing = new object();

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                var o = Serializer.New(typeof(T));
                ReadObject(doc.RootElement, o, 0);
                return (T)o;
            }
        }

        // ---- writing ----
        static void WriteObject(StringBuilder sb, object o, Type type, int depth)
        {
            if (o == null) o = Serializer.New(type); // a null custom object is written with its default values
            sb.Append('{');
            var first = true;
            foreach (var f in Serializer.Fields(type, false))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(o), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type type, int depth)
        {
            if (type == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (type == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (type == typeof(float) || type == typeof(double))
            {
                var d = Convert.ToDouble(v, Ci);
                var s = double.IsNaN(d) || double.IsInfinity(d) ? "0" : type == typeof(float) ? ((float)v).ToString("R", Ci) : d.ToString("R", Ci);
                if (s.Contains("E")) s = d.ToString("0.0################", Ci);
                sb.Append(s.Contains(".") ? s : s + ".0");
            }
            else if (type.IsEnum) sb.Append(Convert.ToInt64(v, Ci).ToString(Ci));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(type == typeof(char) ? (int)(char)v : v, Ci));
            else if (Serializer.ElementType(type) is Type e)
            {
                sb.Append('[');
                var i = 0;
                if (v != null) foreach (var item in (IList)v) { if (i++ > 0) sb.Append(','); WriteValue(sb, item, e, depth + 1); }
                sb.Append(']');
            }
            else if (depth > 10) sb.Append("{}");
            else WriteObject(sb, v, type, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < 0x20) sb.Append("\\u").Append(((int)ch).ToString("x4")); else sb.Append(ch);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ----
        static void ReadObject(JsonElement el, object o, int depth)
        {
            foreach (var f in Serializer.Fields(o.GetType(), false))
            {
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft)) continue;
                if (el.TryGetProperty(f.Name, out var v))
                {
                    var value = Read(v, ft, depth + 1);
                    if (value != Missing) f.SetValue(o, value);
                }
                if (Serializer.IsCustom(ft) && !ft.IsValueType && depth < 10)
                {
                    if (f.GetValue(o) == null) f.SetValue(o, Serializer.New(ft));
                    EnsureCustom(f.GetValue(o), depth + 1);
                }
            }
        }

        // Nested custom objects are never null.
        static void EnsureCustom(object o, int depth)
        {
            if (depth > 10) return;
            foreach (var f in Serializer.Fields(o.GetType(), false))
                if (Serializer.IsCustom(f.FieldType) && !f.FieldType.IsValueType)
                {
                    if (f.GetValue(o) == null) f.SetValue(o, Serializer.New(f.FieldType));
                    EnsureCustom(f.GetValue(o), depth + 1);
                }
        }

        static object Read(JsonElement v, Type t, int depth)
        {
            var k = v.ValueKind;
            if (t == typeof(string))
                return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Null ? null
                     : k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False ? v.GetRawText() : Missing;
            if (t == typeof(bool))
                return k == JsonValueKind.True ? true : k == JsonValueKind.False ? false : k == JsonValueKind.Number ? v.GetDouble() != 0 : Missing;
            if (t.IsEnum || (t.IsPrimitive && t != typeof(char)))
            {
                double d;
                if (k == JsonValueKind.Number) d = v.GetDouble();
                else if (k == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, Ci, out var p)) d = p;
                else return Missing;
                if (t == typeof(long) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out var exact)) return exact;
                if (t.IsEnum) return Enum.ToObject(t, (long)d);
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                return Convert.ChangeType(Math.Truncate(d), t, Ci);
            }
            if (Serializer.ElementType(t) is Type e)
            {
                if (k != JsonValueKind.Array) return Missing;
                var items = new ArrayList();
                foreach (var item in v.EnumerateArray())
                {
                    var x = Read(item, e, depth + 1);
                    items.Add(x == Missing ? (e.IsValueType ? Activator.CreateInstance(e) : null) : x);
                }
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); items.CopyTo(a); return a; }
                var list = (IList)Serializer.New(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (!Serializer.IsCustom(t) || depth > 10) return Missing;
            var o = Serializer.New(t);
            if (k == JsonValueKind.Object) ReadObject(v, o, depth);
            else EnsureCustom(o, depth);
            return o;
        }
    }
}
