// Stand-in for the game server's client library (SmartFox 2X): typed key/value objects and arrays,
// with a JSON form that keeps every value's type, so a saved or sent object reads back the same.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int Size();
        void PutUtfString(string key, string val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutBool(string key, bool val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutByteArray(string key, byte[] val);
        void PutSFSObject(string key, ISFSObject val);
        void PutSFSArray(string key, ISFSArray val);
        string GetUtfString(string key);
        int GetInt(string key);
        long GetLong(string key);
        bool GetBool(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        byte[] GetByteArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        string ToJson();
    }

    public interface ISFSArray : IEnumerable
    {
        int Size();
        void AddUtfString(string val);
        void AddInt(int val);
        void AddSFSObject(ISFSObject val);
        string GetUtfString(int index);
        int GetInt(int index);
        ISFSObject GetSFSObject(int index);
    }

    static class Json
    {
        // Each value is written as [type, value].
        internal static void Write(Utf8JsonWriter w, string type, object v)
        {
            w.WriteStartArray();
            w.WriteStringValue(type);
            switch (type)
            {
                case "utf": w.WriteStringValue((string)v); break;
                case "int": w.WriteNumberValue((int)v); break;
                case "long": w.WriteNumberValue((long)v); break;
                case "bool": w.WriteBooleanValue((bool)v); break;
                case "float": w.WriteNumberValue((float)v); break;
                case "double": w.WriteNumberValue((double)v); break;
                case "bytes": w.WriteBase64StringValue((byte[])v); break;
                case "obj": ((SFSObject)v).Write(w); break;
                case "arr": ((SFSArray)v).Write(w); break;
                default: w.WriteNullValue(); break;
            }
            w.WriteEndArray();
        }

        internal static (string, object) Read(JsonElement e)
        {
            string type = e[0].GetString();
            JsonElement v = e[1];
            switch (type)
            {
                case "utf": return (type, v.GetString());
                case "int": return (type, v.GetInt32());
                case "long": return (type, v.GetInt64());
                case "bool": return (type, v.GetBoolean());
                case "float": return (type, v.GetSingle());
                case "double": return (type, v.GetDouble());
                case "bytes": return (type, v.GetBytesFromBase64());
                case "obj": return (type, SFSObject.From(v));
                case "arr": return (type, SFSArray.From(v));
                default: return ("null", null);
            }
        }
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, (string type, object value)> data = new Dictionary<string, (string, object)>();

        public static SFSObject NewInstance() => new SFSObject();

        public static ISFSObject NewFromJsonData(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return From(doc.RootElement);
        }

        internal static SFSObject From(JsonElement e)
        {
            SFSObject o = new SFSObject();
            foreach (JsonProperty p in e.EnumerateObject()) o.data[p.Name] = Json.Read(p.Value);
            return o;
        }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (var kv in data)
            {
                w.WritePropertyName(kv.Key);
                Json.Write(w, kv.Value.type, kv.Value.value);
            }
            w.WriteEndObject();
        }

        /// <summary>
        /// SmartFox's ToJson writes plain JSON values. Here every value is a [type, value] pair,
        /// and NewFromJsonData reads only that typed form, not the plain JSON that SmartFox's
        /// version accepts.
        /// </summary>
        public string ToJson()
        {
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms)) Write(w);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        T Get<T>(string key) => data.TryGetValue(key, out var v) && v.value is T t ? t : default;

        public bool ContainsKey(string key) => data.ContainsKey(key);
        public string[] GetKeys() => data.Keys.ToArray();
        public int Size() => data.Count;
        public void PutUtfString(string key, string val) => data[key] = ("utf", val ?? string.Empty);
        public void PutInt(string key, int val) => data[key] = ("int", val);
        public void PutLong(string key, long val) => data[key] = ("long", val);
        public void PutBool(string key, bool val) => data[key] = ("bool", val);
        public void PutFloat(string key, float val) => data[key] = ("float", val);
        public void PutDouble(string key, double val) => data[key] = ("double", val);
        public void PutByteArray(string key, byte[] val) => data[key] = ("bytes", val ?? new byte[0]);
        public void PutSFSObject(string key, ISFSObject val) => data[key] = ("obj", val);
        public void PutSFSArray(string key, ISFSArray val) => data[key] = ("arr", val);
        public string GetUtfString(string key) => Get<string>(key);
        public int GetInt(string key) => Get<int>(key);
        public long GetLong(string key) => Get<long>(key);
        public bool GetBool(string key) => Get<bool>(key);
        public float GetFloat(string key) => Get<float>(key);
        public double GetDouble(string key) => Get<double>(key);
        public byte[] GetByteArray(string key) => Get<byte[]>(key);
        public ISFSObject GetSFSObject(string key) => Get<ISFSObject>(key);
        public ISFSArray GetSFSArray(string key) => Get<ISFSArray>(key);
        public override string ToString() => ToJson();
    }

    public class SFSArray : ISFSArray
    {
        readonly List<(string type, object value)> items = new List<(string, object)>();

        public static SFSArray NewInstance() => new SFSArray();

        internal static SFSArray From(JsonElement e)
        {
            SFSArray a = new SFSArray();
            foreach (JsonElement item in e.EnumerateArray()) a.items.Add(Json.Read(item));
            return a;
        }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (var (type, value) in items) Json.Write(w, type, value);
            w.WriteEndArray();
        }

        public int Size() => items.Count;
        public void AddUtfString(string val) => items.Add(("utf", val));
        public void AddInt(int val) => items.Add(("int", val));
        public void AddSFSObject(ISFSObject val) => items.Add(("obj", val));
        public string GetUtfString(int index) => items[index].value as string;
        public int GetInt(int index) => items[index].value is int i ? i : 0;
        public ISFSObject GetSFSObject(int index) => items[index].value as ISFSObject;
        public IEnumerator GetEnumerator() => items.Select(i => i.value).GetEnumerator();
    }
}
