// Stand-in for the Unity engine: JsonUtility with Unity's rules: the serialized fields only (Serializer),
// compact output, null strings written "" and null collections [], enums as numbers, a missing key keeps the
// field's initial value, and no custom [Serializable] object left null after reading.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var o = Serializer.New(type);
            Overwrite(json, ref o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json) || objectToOverwrite == null) return;
            Overwrite(json, ref objectToOverwrite);
        }

        static void Overwrite(string json, ref object o)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, o, 0);
            }
        }

        // ---- writing ----
        static void Indent(StringBuilder sb, bool pretty, int level)
        {
            if (pretty) sb.Append('\n').Append(' ', level * 4);
        }

        static void WriteObject(StringBuilder sb, object o, Type type, bool pretty, int level, int depth)
        {
            if (o == null) o = Serializer.New(type);
            sb.Append('{');
            var first = true;
            foreach (var f in Serializer.Fields(type, false))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, level + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(o), f.FieldType, pretty, level + 1, depth + 1);
            }
            if (!first) Indent(sb, pretty, level);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type type, bool pretty, int level, int depth)
        {
            var ci = CultureInfo.InvariantCulture;
            if (type == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (type == typeof(float) || type == typeof(double))
            {
                var d = type == typeof(float) ? ((float)v).ToString("R", ci) : ((double)v).ToString("R", ci);
                if (d.Contains("E")) d = Convert.ToDouble(v, ci).ToString("0.0##############", ci);
                if (d == "NaN" || d.Contains("Infinity")) d = "0.0";
                sb.Append(d.Contains(".") ? d : d + ".0");
                return;
            }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(v, ci).ToString(ci)); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(type == typeof(char) ? (int)(char)v : v, ci)); return; }
            var e = Serializer.ElementType(type);
            if (e != null)
            {
                sb.Append('[');
                var list = (IList)v;
                if (list != null && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Indent(sb, pretty, level + 1);
                        WriteValue(sb, list[i], e, pretty, level + 1, depth + 1);
                    }
                    Indent(sb, pretty, level);
                }
                sb.Append(']');
                return;
            }
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v, type, pretty, level, depth); // a null custom object is written with its default values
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
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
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
                    var value = Read(v, ft, f.GetValue(o), depth + 1);
                    if (value != Missing) f.SetValue(o, value);
                }
                if (Serializer.IsCustom(ft) && !ft.IsValueType && f.GetValue(o) == null && depth < 10)
                {
                    var n = Serializer.New(ft);
                    EnsureCustom(n, depth + 1);
                    f.SetValue(o, n);
                }
                else if (Serializer.IsCustom(ft) && !ft.IsValueType && !el.TryGetProperty(f.Name, out _) && depth < 10)
                    EnsureCustom(f.GetValue(o), depth + 1);
            }
        }

        // Nested custom objects that the JSON did not mention are still never null.
        static void EnsureCustom(object o, int depth)
        {
            if (depth > 10) return;
            foreach (var f in Serializer.Fields(o.GetType(), false))
                if (Serializer.IsCustom(f.FieldType) && !f.FieldType.IsValueType)
                {
                    var v = f.GetValue(o);
                    if (v == null) { v = Serializer.New(f.FieldType); f.SetValue(o, v); }
                    EnsureCustom(v, depth + 1);
                }
        }

        static readonly object Missing = new object();

        static object Read(JsonElement v, Type t, object current, int depth)
        {
            var ci = CultureInfo.InvariantCulture;
            var k = v.ValueKind;
            if (t == typeof(string))
                return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Null ? null
                     : k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False ? v.GetRawText() : Missing;
            if (t == typeof(bool))
                return k == JsonValueKind.True ? true : k == JsonValueKind.False ? false : k == JsonValueKind.Number ? v.GetDouble() != 0 : Missing;
            if (t.IsEnum || (t.IsPrimitive && t != typeof(char)))
            {
                double d;
                if (k == JsonValueKind.Number) d = v.TryGetInt64(out var l) ? l : v.GetDouble();
                else if (k == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, ci, out var p)) d = p;
                else if (k == JsonValueKind.True || k == JsonValueKind.False) d = k == JsonValueKind.True ? 1 : 0;
                else return Missing;
                if (t.IsEnum) return Enum.ToObject(t, (long)d);
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                if (t == typeof(long) && k == JsonValueKind.Number && v.TryGetInt64(out var exact)) return exact;
                if (t == typeof(ulong) && k == JsonValueKind.Number && v.TryGetUInt64(out var uexact)) return uexact;
                return Convert.ChangeType(Math.Truncate(d), t, ci);
            }
            var e = Serializer.ElementType(t);
            if (e != null)
            {
                if (k != JsonValueKind.Array) return k == JsonValueKind.Null ? Missing : Missing;
                var items = new ArrayList();
                foreach (var item in v.EnumerateArray())
                {
                    var x = Read(item, e, null, depth + 1);
                    items.Add(x == Missing ? (e.IsValueType ? Activator.CreateInstance(e) : null) : x);
                }
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); items.CopyTo(a); return a; }
                var list = (IList)Serializer.New(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (Serializer.IsCustom(t))
            {
                if (depth > 10) return Missing;
                var o = Serializer.New(t);
                if (k == JsonValueKind.Object) ReadObject(v, o, depth);
                else EnsureCustom(o, depth);
                return o;
            }
            return Missing;
        }
    }
}
