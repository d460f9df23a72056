// Stand-in for UnityEngine.Resources: loads Resources/<path>.json (assets, prefabs, placeholders) beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity looks assets up among the project's Resources folders, but this stub reads only
    /// Resources/&lt;path&gt;.json under the program's base directory. A path with no such file, or
    /// one that fails to parse or build, gives null, and that null is cached for the path.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (_cache.TryGetValue(path, out Object cached))
            {
                return cached;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            Object result = null;
            if (File.Exists(file))
            {
                try
                {
                    JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
                    result = AssetReader.ReadAsset(doc.RootElement, Path.GetFileName(path));
                }
                catch (Exception e)
                {
                    Debug.LogError($"Resources.Load(\"{path}\") failed: {e.Message}");
                }
            }
            _cache[path] = result;
            return result;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    // Turns the JSON forms into objects.
    internal static class AssetReader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static Object ReadAsset(JsonElement el, string fileName)
        {
            Type type = TypeOf(el);
            if (type == typeof(GameObject))
            {
                return World.Unlisted(() =>
                {
                    List<(object target, JsonElement json)> pending = new List<(object, JsonElement)>();
                    GameObject root = BuildTree(el, fileName, pending);
                    foreach ((object target, JsonElement json) in pending)
                    {
                        Populate(target, json, root);
                    }
                    return root;
                });
            }
            Object asset = (Object)Cloner.New(type);
            asset.name = fileName;
            Populate(asset, el, null);
            return asset;
        }

        private static Type TypeOf(JsonElement el)
        {
            if (el.ValueKind != JsonValueKind.Object || !el.TryGetProperty("$class", out JsonElement c))
            {
                return null;
            }
            string name = c.GetString();
            if (!_types.TryGetValue(name, out Type found))
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string an = asm.GetName().Name;
                    if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard")
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && !t.IsGenericTypeDefinition && (t.Name == name || t.FullName == name)
                            && (found == null || t.Assembly != typeof(Object).Assembly))
                        {
                            found = t;
                        }
                    }
                }
                if (found == null)
                {
                    throw new InvalidDataException($"unknown $class '{name}'");
                }
                _types[name] = found;
            }
            return found;
        }

        private static GameObject BuildTree(JsonElement el, string defaultName, List<(object, JsonElement)> pending)
        {
            GameObject go = new GameObject(el.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName);
            if (el.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (el.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.GetInt32();
            }
            if (el.TryGetProperty("active", out JsonElement active))
            {
                go._activeSelf = active.GetBoolean();
            }
            Transform t = go.transform;
            if (el.TryGetProperty("position", out JsonElement pos))
            {
                t.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
            }
            if (el.TryGetProperty("euler", out JsonElement euler))
            {
                t.localRotation = Quaternion.Euler((Vector3)Convert(euler, typeof(Vector3), null));
            }
            if (el.TryGetProperty("scale", out JsonElement scale))
            {
                t.localScale = (Vector3)Convert(scale, typeof(Vector3), null);
            }
            if (el.TryGetProperty("components", out JsonElement comps))
            {
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    Type ct = TypeOf(ce);
                    // Reuse one that RequireComponent already added.
                    Component c = go._components.Find(x => x.GetType() == ct && !claimed.Contains(x)) ?? go.AddComponent(ct);
                    claimed.Add(c);
                    pending.Add((c, ce));
                }
            }
            if (el.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement ch in children.EnumerateArray())
                {
                    Transform ct = BuildTree(ch, "GameObject", pending).transform;
                    ct._parent = t;
                    t._children.Add(ct);
                }
            }
            return go;
        }

        // Sets each key (but $class) as a field, or else a settable property, of the target.
        private static void Populate(object target, JsonElement el, GameObject root)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in el.EnumerateObject())
            {
                if (p.Name == "$class")
                {
                    continue;
                }
                // Unity's serializer fills only public or [SerializeField] fields and never
                // properties. Here a key may set any non-readonly field, private or inherited, or
                // any property with a setter, even a private one. A property without a setter but
                // with an object value is filled in place.
                FieldInfo f = FindField(type, p.Name);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, root));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, Members);
                if (prop != null && prop.GetSetMethod(true) != null)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
                }
                else if (prop != null && p.Value.ValueKind == JsonValueKind.Object && prop.GetValue(target) is object inner)
                {
                    Populate(inner, p.Value, root);
                }
                else
                {
                    Debug.LogWarning($"Resources: {type.Name} has no member '{p.Name}'");
                }
            }
        }

        /// <summary>
        /// Fields are looked up from the type down through its base types, so a private field of a
        /// base class can still be set. Constants and readonly fields are passed over.
        /// </summary>
        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsLiteral && !f.IsInitOnly)
                {
                    return f;
                }
            }
            return null;
        }

        private static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                if (v.TryGetProperty("$ref", out JsonElement r))
                {
                    string path = r.GetString();
                    Transform found = path == "" ? root?.transform : root?.transform.Find(path);
                    return found == null ? null : AsType(found.gameObject, t);
                }
                if (v.TryGetProperty("$asset", out JsonElement a))
                {
                    return AsType(Resources.Load(a.GetString()), t);
                }
            }
            if (t == typeof(string))
            {
                return v.GetString();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsPrimitive)
            {
                // Whole numbers for integer fields.
                double d = v.GetDouble();
                return System.Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Round(d), t);
            }
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4))
            {
                float[] c = new float[4];
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray())
                {
                    c[i++] = e.GetSingle();
                }
                if (t == typeof(Vector2))
                {
                    return new Vector2(c[0], c[1]);
                }
                return t == typeof(Vector3) ? new Vector3(c[0], c[1], c[2]) : (object)new Vector4(c[0], c[1], c[2], c[3]);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray())
                {
                    arr.SetValue(Convert(e, et, root), i++);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement e in v.EnumerateArray())
                {
                    list.Add(Convert(e, et, root));
                }
                return list;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] kv = t.GetGenericArguments();
                IDictionary dict = (IDictionary)Activator.CreateInstance(t);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    object key = kv[0] == typeof(string) ? p.Name
                        : kv[0].IsEnum ? Enum.Parse(kv[0], p.Name)
                        : System.Convert.ChangeType(p.Name, kv[0], System.Globalization.CultureInfo.InvariantCulture);
                    dict[key] = Convert(p.Value, kv[1], root);
                }
                return dict;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object inst = Cloner.New(t);
                Populate(inst, v, root);
                return inst;
            }
            throw new InvalidDataException($"cannot read {v.ValueKind} as {t.Name}");
        }

        // A GameObject reference as the field wants it: the object, its Transform or one of its components.
        private static object AsType(Object o, Type t)
        {
            if (o == null || t.IsInstanceOfType(o))
            {
                return o;
            }
            if (o is GameObject go)
            {
                return t == typeof(Transform) ? go.transform : go.GetComponent(t);
            }
            return null;
        }
    }
}
