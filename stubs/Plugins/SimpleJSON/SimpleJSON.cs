// Stand-in for SimpleJSON (the JSON tree library): JSON.Parse and the JSONNode tree (objects, arrays,
// strings, numbers, booleans, null) with the members the app uses. Parsing and writing hand on to
// System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            // Malformed text throws a JsonException here, whereas SimpleJSON's own parser accepts
            // looser input, such as unquoted values.
            using (var doc = JsonDocument.Parse(aJSON))
                return JSONNode.From(doc.RootElement);
        }
    }

    public abstract class JSONNode
    {
        // A key or index that is not there reads as null ("" as a Value, 0 as a number).
        public virtual JSONNode this[string aKey] { get { return new JSONNull(); } }
        public virtual JSONNode this[int aIndex] { get { return new JSONNull(); } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } }
        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
        }
        public int AsInt { get { return (int)AsDouble; } }

        internal abstract void Write(Utf8JsonWriter writer);

        public override string ToString()
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
        public static implicit operator string(JSONNode d) { return d == null || d is JSONNull ? null : d.Value; }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in e.EnumerateArray()) array.Add(null, From(item));
                    return array;
                case JsonValueKind.String: return new JSONString(e.GetString());
                case JsonValueKind.Number: return new JSONNumber(e.GetDouble());
                case JsonValueKind.True: return new JSONBool(true);
                case JsonValueKind.False: return new JSONBool(false);
                default: return new JSONNull();
            }
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            // A missing key gives a fresh JSONNull with no setter behind it. In SimpleJSON, a
            // missing key gives a lazy node instead, and assigning through that node adds the key
            // to the object.
            get { var i = IndexOf(aKey); return i < 0 ? base[aKey] : _items[i].Value; }
        }
        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _items.Count ? base[aIndex] : _items[aIndex].Value; }
        }
        public override int Count { get { return _items.Count; } }

        // Adding a key that is there already replaces its value.
        public override void Add(string aKey, JSONNode aItem)
        {
            var entry = new KeyValuePair<string, JSONNode>(aKey, aItem ?? new JSONNull());
            var i = IndexOf(aKey);
            if (i < 0) _items.Add(entry); else _items[i] = entry;
        }

        int IndexOf(string key) { return _items.FindIndex(p => p.Key == key); }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var p in _items)
            {
                writer.WritePropertyName(p.Key);
                p.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _items.Count ? base[aIndex] : _items[aIndex]; }
        }
        public override int Count { get { return _items.Count; } }
        public override void Add(string aKey, JSONNode aItem) { _items.Add(aItem ?? new JSONNull()); }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in _items) item.Write(writer);
            writer.WriteEndArray();
        }
    }

    public class JSONString : JSONNode
    {
        readonly string _data;
        public JSONString(string aData) { _data = aData; }
        public override string Value { get { return _data; } }
        internal override void Write(Utf8JsonWriter writer) { writer.WriteStringValue(_data); }
    }

    public class JSONNumber : JSONNode
    {
        readonly double _data;
        public JSONNumber(double aData) { _data = aData; }
        public override string Value { get { return _data.ToString(CultureInfo.InvariantCulture); } }
        public override double AsDouble { get { return _data; } }
        internal override void Write(Utf8JsonWriter writer) { writer.WriteNumberValue(_data); }
    }

    public class JSONBool : JSONNode
    {
        readonly bool _data;
        public JSONBool(bool aData) { _data = aData; }
        public override string Value { get { return _data ? "true" : "false"; } }
        internal override void Write(Utf8JsonWriter writer) { writer.WriteBooleanValue(_data); }
    }

    public class JSONNull : JSONNode
    {
        internal override void Write(Utf8JsonWriter writer) { writer.WriteNullValue(); }
    }
}
