// Stand-in-only part of the Unity engine stand-in: the asset files behind Resources and Addressables.
// An asset is a file under a root folder (Resources: dataPath/Resources, Addressables: dataPath/Res), named by its
// key (a '/' separated path without extension) plus one of:
//   <key>.prefab  a GameObject, JSON: {"name": "Root", "layer": 0, "active": true,
//                   "position": {"x": 0, "y": 0, "z": 0}, "rotation": {"x": 0, "y": 90, "z": 0}, "scale": {"x": 1, "y": 1, "z": 1},
//                   "components": [{"type": "ItemChildren", "fields": {"id": 3, "objList": ["./Slot/Icon"], "children": ["Other_pb"]}}],
//                   "children": [{"name": "Slot", "children": [{"name": "Icon"}]}]}
//                 Every key is optional; the root's name defaults to the key's file name; position, rotation (Euler
//                 degrees) and scale are local. "type" names a component class (short or full name, not Transform) of
//                 the game's or the stand-ins' assemblies.
//   <key>.asset   a ScriptableObject (or another asset class such as Font or AudioClip), JSON of its fields; its class is
//                 the requested one or a top-level "$type": "SceneData".
//   <key>.bytes   a TextAsset: the file's bytes.
// Fields are set by name: public or [SerializeField] fields (those Object.Instantiate copies), then OnAfterDeserialize
// runs where implemented. A polymorphic field value names its class: {"$type": "BT2.Node_Sequence", ...}.
// A field of a UnityEngine.Object type holds a string: "./Child/Sub" (or ".") is an object inside the same prefab (for a
// component field: that object's component of the field's type), any other string is the key of another asset under the
// same root (a prefab for a GameObject or component field).
// A loaded prefab is a template outside the scene (its scripts never run); Object.Instantiate makes the live copies.
// A key with no file gives a blank placeholder to a GameObject request (missing art) and null with an error otherwise.
// Loaded assets are kept per file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Func<Object>> s_Built = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly UnityContractResolver s_Resolver = new UnityContractResolver();
        static readonly ShortNameBinder s_Binder = new ShortNameBinder();
        static readonly JsonSerializer s_Plain = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = s_Resolver });
        static readonly string[] s_Extensions = { ".prefab", ".asset", ".bytes" };

        internal static string ResRoot { get { return Path.Combine(Application.dataPath, "Res"); } }
        internal static string ResourcesRoot { get { return Path.Combine(Application.dataPath, "Resources"); } }

        // The asset of that key as the requested type (object or Object: whatever the file holds).
        internal static Object Load(string root, string key, Type type)
        {
            if (root == ResRoot && s_Built.TryGetValue(key, out Func<Object> build))
                return build();
            string path = FindFile(root, key, type);
            if (path == null)
            {
                if (type == typeof(GameObject))
                    return Placeholder(root, key);
                Debug.LogError("[Assets] no " + type.Name + " asset \"" + key + "\" in " + root);
                return null;
            }
            if (!s_Cache.TryGetValue(path, out Object asset))
                asset = Read(root, key, path, type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                asset = go.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
            if (asset != null && type.IsInstanceOfType(asset))
                return asset;
            if (asset != null)
                Debug.LogError("[Assets] \"" + key + "\" in " + root + " is not a " + type.Name);
            return null;
        }

        internal static bool Exists(string root, string key)
        {
            return FindFile(root, key, typeof(object)) != null;
        }

        // The keys of every asset file in a folder under root and its subfolders.
        internal static List<string> KeysIn(string root, string folder)
        {
            var keys = new List<string>();
            string dir = Path.Combine(root, folder);
            if (!Directory.Exists(dir))
                return keys;
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (s_Extensions.Contains(Path.GetExtension(file)))
                    keys.Add(Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/'));
            }
            return keys;
        }

        internal static void Forget(Object asset)
        {
            foreach (var pair in s_Cache.Where(p => p.Value == (object)asset).ToList())
                s_Cache.Remove(pair.Key);
        }

        internal static void ForgetAll()
        {
            s_Cache.Clear();
        }

        static string FindFile(string root, string key, Type type)
        {
            string[] extensions = s_Extensions;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                extensions = new[] { ".prefab" };
            else if (type == typeof(TextAsset))
                extensions = new[] { ".bytes" };
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
                extensions = new[] { ".asset" };
            foreach (string ext in extensions)
            {
                string path = Path.Combine(root, key + ext);
                if (File.Exists(path))
                    return path;
            }
            return null;
        }

        static GameObject Placeholder(string root, string key)
        {
            string path = Path.Combine(root, key + ".prefab");
            if (s_Cache.TryGetValue(path, out Object cached))
                return (GameObject)cached;
            Debug.LogWarning("[Assets] no prefab \"" + key + "\": a blank placeholder stands in");
            var go = new GameObject(Path.GetFileName(key), false);
            EngineLoop.MakeAsset(go);
            s_Cache[path] = go;
            return go;
        }

        static Object Read(string root, string key, string path, Type type)
        {
            string name = Path.GetFileName(key);
            try
            {
                if (path.EndsWith(".bytes"))
                    return s_Cache[path] = new TextAsset(File.ReadAllBytes(path)) { name = name };
                JObject json = JObject.Parse(File.ReadAllText(path));
                return path.EndsWith(".prefab") ? ReadPrefab(root, path, name, json) : ReadAsset(root, path, name, type, json);
            }
            catch (Exception e)
            {
                s_Cache.Remove(path);
                Debug.LogError("[Assets] cannot read " + path + ": " + e.Message);
                return null;
            }
        }

        static Object ReadAsset(string root, string path, string name, Type type, JObject json)
        {
            string typeName = (string)json["$type"];
            json.Remove("$type");
            if (typeName != null)
                type = FindType(typeName) ?? throw new JsonException("no type " + typeName);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || type == typeof(Object))
                throw new JsonException("no concrete asset type (give \"$type\")");
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            s_Cache[path] = asset;
            using (JsonReader reader = json.CreateReader())
                Serializer(root, null).Populate(reader, asset);
            if (asset is ScriptableObject so)
            {
                so.Message("Awake");
                so.Message("OnEnable");
            }
            return asset;
        }

        static GameObject ReadPrefab(string root, string path, string name, JObject json)
        {
            var fields = new List<KeyValuePair<Component, JObject>>();
            GameObject go = Build(json, name, fields);
            s_Cache[path] = go;
            JsonSerializer serializer = Serializer(root, go);
            foreach (var pair in fields)
            {
                using (JsonReader reader = pair.Value.CreateReader())
                    serializer.Populate(reader, pair.Key);
            }
            return go;
        }

        // Builds the object tree with its components (fields not set yet) as assets that never run.
        static GameObject Build(JObject json, string name, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)json["name"] ?? name, false);
            EngineLoop.MakeAsset(go);
            go.layer = (int?)json["layer"] ?? 0;
            go.m_ActiveSelf = (bool?)json["active"] ?? true;
            Transform t = go.transform;
            t.localPosition = json["position"]?.ToObject<Vector3>(s_Plain) ?? Vector3.zero;
            t.localRotation = Quaternion.Euler(json["rotation"]?.ToObject<Vector3>(s_Plain) ?? Vector3.zero);
            t.localScale = json["scale"]?.ToObject<Vector3>(s_Plain) ?? Vector3.one;
            foreach (JObject c in json["components"] ?? new JArray())
            {
                string typeName = (string)c["type"];
                Type type = FindType(typeName);
                if (type == null || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
                {
                    Debug.LogError("[Assets] no component type \"" + typeName + "\" for " + go.name);
                    continue;
                }
                var comp = (Component)Activator.CreateInstance(type, true);
                go.Attach(comp);
                if (c["fields"] is JObject values)
                    fields.Add(new KeyValuePair<Component, JObject>(comp, values));
            }
            foreach (JObject child in json["children"] ?? new JArray())
                Build(child, "GameObject", fields).transform.SetParentRaw(t);
            return go;
        }

        static JsonSerializer Serializer(string root, GameObject prefab)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = s_Resolver,
                SerializationBinder = s_Binder,
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
            settings.Converters.Add(new ObjectReference(root, prefab));
            return JsonSerializer.Create(settings);
        }

        // A class by full or short name: the game's types first, then those of the other assemblies built on the stand-ins.
        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found))
                return found;
            Assembly stubs = typeof(Object).Assembly;
            string stubsName = stubs.GetName().Name;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubsName))
                .OrderBy(a => a.GetName().Name == "Game" ? 0 : a == stubs ? 2 : 1);
            foreach (Assembly a in assemblies)
            {
                found = a.GetType(name) ?? TypesOf(a).FirstOrDefault(t => t.Name == name);
                if (found != null)
                    return s_Types[name] = found;
            }
            return null;
        }

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        // Unity's serialized members: public or [SerializeField] fields, not readonly or [NonSerialized]; after its fields
        // are set, an ISerializationCallbackReceiver hears OnAfterDeserialize.
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && names.Add(f.Name))
                            members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Writable = true;
                return property;
            }
        }

        sealed class ShortNameBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                return (assemblyName == null ? FindType(typeName) : null) ?? base.BindToType(assemblyName, typeName);
            }
        }

        sealed class ObjectReference : JsonConverter
        {
            readonly string m_Root;
            readonly GameObject m_Prefab;

            public ObjectReference(string root, GameObject prefab)
            {
                m_Root = root;
                m_Prefab = prefab;
            }

            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                string reference = reader.Value as string;
                if (reference == null)
                    throw new JsonSerializationException("a " + objectType.Name + " field takes an asset key or a \"./path\" string");
                if (reference != "." && !reference.StartsWith("./"))
                    return Load(m_Root, reference, objectType);
                Transform t = m_Prefab == null ? null : reference == "." ? m_Prefab.transform : m_Prefab.transform.Find(reference.Substring(2));
                Object found = t == null ? null : typeof(Component).IsAssignableFrom(objectType) ? t.GetComponent(objectType) : (Object)t.gameObject;
                if (found == null || !objectType.IsInstanceOfType(found))
                {
                    Debug.LogError("[Assets] no " + objectType.Name + " at \"" + reference + "\" in " + (m_Prefab == null ? "an asset" : m_Prefab.name));
                    return null;
                }
                return found;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
