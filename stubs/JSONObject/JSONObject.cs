// Stands in for JSONObject, the JSON object library the game uses (global namespace): a small working
// replacement that parses with Newtonsoft.Json and writes JSON back, with the members the game calls.
// As in the library, a missing field or index reads as null, GetField leaves the value alone when the
// field is missing, AddField appends (keys may repeat) and stringValue is null for anything but a string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    enum Kind { Null, String, Number, Bool, Array, Object }

    Kind kind;
    double number;

    /// <summary>Text of a string node; null for every other kind.</summary>
    public string stringValue;
    public bool boolValue;
    /// <summary>Keys of an object node, in order (null for other kinds).</summary>
    public List<string> keys;
    /// <summary>Values of an array or object node, in order (null for other kinds).</summary>
    public List<JSONObject> list;

    public float numericValue { get { return (float)number; } }
    public float floatValue { get { return (float)number; } }
    public bool IsArray { get { return kind == Kind.Array; } }
    public bool IsNull { get { return kind == Kind.Null; } }
    public int Count { get { return list == null ? -1 : list.Count; } }

    public JSONObject() { }

    public JSONObject(string json) : this(json, -2, false, false) { }

    /// <summary>Depth and strictness arguments are accepted as the library takes them; any depth is read.
    /// Text that is not JSON gives a null node.</summary>
    public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict)
    {
        if (string.IsNullOrEmpty(json)) return;
        JToken token;
        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                token = JToken.ReadFrom(reader);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: not valid JSON (" + e.Message + ")");
            return;
        }
        Fill(token);
    }

    JSONObject(JToken token) { Fill(token); }

    void Fill(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                MakeObject();
                foreach (var property in ((JObject)token).Properties())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JTokenType.Array:
                kind = Kind.Array;
                list = new List<JSONObject>();
                foreach (var item in (JArray)token) list.Add(new JSONObject(item));
                break;
            case JTokenType.String:
                kind = Kind.String;
                stringValue = (string)token;
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                kind = Kind.Number;
                number = (double)token;
                break;
            case JTokenType.Boolean:
                kind = Kind.Bool;
                boolValue = (bool)token;
                break;
        }
    }

    void MakeObject()
    {
        kind = Kind.Object;
        keys = new List<string>();
        list = new List<JSONObject>();
    }

    public JSONObject this[string key]
    {
        get
        {
            int index = kind == Kind.Object ? keys.IndexOf(key) : -1;
            return index >= 0 ? list[index] : null;
        }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public bool HasField(string key)
    {
        return this[key] != null;
    }

    public bool GetField(ref int field, string key)
    {
        JSONObject value = this[key];
        if (value == null) return false;
        field = (int)value.number;
        return true;
    }

    public bool GetField(ref int field, string key, int fallback)
    {
        field = fallback;
        return GetField(ref field, key);
    }

    public bool GetField(ref string field, string key)
    {
        JSONObject value = this[key];
        if (value == null) return false;
        field = value.stringValue;
        return true;
    }

    public bool GetField(ref string field, string key, string fallback)
    {
        field = fallback;
        return GetField(ref field, key);
    }

    public bool GetField(ref bool field, string key)
    {
        JSONObject value = this[key];
        if (value == null) return false;
        field = value.boolValue;
        return true;
    }

    public void AddField(string key, string value)
    {
        AddField(key, value == null ? new JSONObject() : new JSONObject { kind = Kind.String, stringValue = value });
    }

    public void AddField(string key, bool value)
    {
        AddField(key, new JSONObject { kind = Kind.Bool, boolValue = value });
    }

    public void AddField(string key, int value)
    {
        AddField(key, new JSONObject { kind = Kind.Number, number = value });
    }

    public void AddField(string key, float value)
    {
        // Through the float's own shortest text, so 0.1f is written back as 0.1.
        AddField(key, new JSONObject { kind = Kind.Number, number = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) });
    }

    /// <summary>A null node becomes an object; the field is appended even if the key is there already.</summary>
    public void AddField(string key, JSONObject value)
    {
        if (kind == Kind.Null) MakeObject();
        if (kind != Kind.Object) return;
        keys.Add(key);
        list.Add(value ?? new JSONObject());
    }

    public void SetField(string key, string value)
    {
        int index = kind == Kind.Object ? keys.IndexOf(key) : -1;
        if (index < 0)
        {
            AddField(key, value);
            return;
        }
        list[index] = value == null ? new JSONObject() : new JSONObject { kind = Kind.String, stringValue = value };
    }

    /// <summary>Strings, numbers and bools of an object as text; other values are left out with a warning.
    /// Null (and a warning) for anything but an object.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (kind != Kind.Object)
        {
            UnityEngine.Debug.LogWarning("JSONObject: tried to turn a non-object into a dictionary");
            return null;
        }
        var result = new Dictionary<string, string>();
        for (int i = 0; i < list.Count; i++)
        {
            JSONObject value = list[i];
            switch (value.kind)
            {
                case Kind.String: result[keys[i]] = value.stringValue; break;
                case Kind.Number: result[keys[i]] = NumberText(value.number); break;
                case Kind.Bool: result[keys[i]] = value.boolValue.ToString(); break;
                default: UnityEngine.Debug.LogWarning("JSONObject: omitting " + keys[i] + " in dictionary conversion"); break;
            }
        }
        return result;
    }

    /// <summary>The node as JSON text (a string node gives its quoted form).</summary>
    public override string ToString()
    {
        var text = new StringBuilder();
        Write(text);
        return text.ToString();
    }

    void Write(StringBuilder text)
    {
        switch (kind)
        {
            case Kind.String: text.Append(JsonConvert.ToString(stringValue)); break;
            case Kind.Number: text.Append(NumberText(number)); break;
            case Kind.Bool: text.Append(boolValue ? "true" : "false"); break;
            case Kind.Array:
            case Kind.Object:
                text.Append(kind == Kind.Array ? '[' : '{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) text.Append(',');
                    if (kind == Kind.Object) text.Append(JsonConvert.ToString(keys[i])).Append(':');
                    list[i].Write(text);
                }
                text.Append(kind == Kind.Array ? ']' : '}');
                break;
            default: text.Append("null"); break;
        }
    }

    static string NumberText(double value)
    {
        if (double.IsNaN(value) || double.IsInfinity(value)) return "null";
        return value.ToString("R", CultureInfo.InvariantCulture);
    }
}
