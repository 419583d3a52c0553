// Stand-in for UnityEngine.Resources (Unity's asset loading): assets are JSON files in Resources/ beside the game, and .bytes files are TextAssets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new AssetResolver(),
            Converters = { new BlankObjectConverter(), new BytesConverter() },
        });

        internal static void Clear()
        {
            lock (cache) cache.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(path, out Object asset))
                    cache[path] = asset = Read(path);
                return asset;
            }
        }

        static Object Read(string path)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".bytes")) return new TextAsset(File.ReadAllBytes(file + ".bytes")) { name = Path.GetFileName(path) };
            file += ".json";
            if (!File.Exists(file)) return null;
            try
            {
                JObject json;
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                    json = JObject.Load(reader);
                string typeName = (string)json["$type"];
                json.Remove("$type");
                Type type = FindType(typeName) ?? throw new InvalidDataException("unknown $type " + typeName);
                var asset = (Object)AssetResolver.New(type);
                serializer.Populate(json.CreateReader(), asset);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            catch (Exception e)
            {
                // Unity's Resources.Load gives null for a missing asset and logs nothing. Here a
                // missing file also gives null silently, but a file that exists yet fails to parse
                // or names an unknown $type logs an error and then gives null.
                Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
                return null;
            }
        }

        static Type FindType(string fullName)
        {
            if (fullName == null) return null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            return null;
        }

        // Unity's rule: public and [SerializeField] fields; every field of a [Serializable] type; no constructor needed.
        class AssetResolver : DefaultContractResolver
        {
            public AssetResolver() { IgnoreSerializableAttribute = false; }

            internal static object New(Type type) =>
                typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Cloner.New(type);

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => New(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || !type.IsSerializable && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        JsonProperty property = CreateProperty(f, memberSerialization);
                        property.Readable = property.Writable = true;
                        property.Ignored = false;
                        properties.Add(property);
                    }
                return properties;
            }
        }

        // A sprite, texture or clip inside an asset is {"name": ...}: a blank object of the field's type.
        class BlankObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                JToken token = JToken.Load(reader);
                if (token.Type != JTokenType.Object) return null;
                var blank = (Object)AssetResolver.New(objectType);
                blank.name = (string)token["name"] ?? "";
                return blank;
            }
        }

        // A byte[] is base64 text, or plain JSON whose UTF-8 text it stores.
        class BytesConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(byte[]);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                JToken token = JToken.Load(reader);
                switch (token.Type)
                {
                    case JTokenType.Null: return null;
                    case JTokenType.String: return Convert.FromBase64String((string)token);
                    default: return Encoding.UTF8.GetBytes(token.ToString(Formatting.None));
                }
            }
        }
    }
}
