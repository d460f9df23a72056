// Stand-in for Unity's Instantiate: deep copy of a GameObject tree with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent)
        {
            // The game instantiates only game objects.
            if (!(original is GameObject srcGo) || srcGo._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = World.Unlisted(() => CopyTree(srcGo, map));
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, map);
                }
            }
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform;
            bool inScene = true;
            if (parent is null)
            {
                rt.localPosition = srcGo.transform.position;
                rt.localRotation = srcGo.transform.rotation;
            }
            else
            {
                rt._parent = parent;
                parent._children.Add(rt);
                inScene = parent.gameObject._inScene;
            }
            if (inScene)
            {
                World.RegisterTree(root);
            }
            return root;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src._components)
            {
                if (!(c is Transform) && !c._destroyed)
                {
                    Component copy = (Component)New(c.GetType());
                    go.AttachComponent(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in src.transform._children)
            {
                if (!child._destroyed)
                {
                    Transform ct = CopyTree(child.gameObject, map).transform;
                    ct._parent = go.transform;
                    go.transform._children.Add(ct);
                }
            }
            return go;
        }

        // Also for assets read by Resources.
        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Engine-declared fields: all state but [NonSerialized]; game-declared: what Unity serializes.
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    // Non-public fields of game types are never copied, so a private field that
                    // Unity would serialize through [SerializeField] keeps its default in the
                    // copy.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || (!engine && (f.IsInitOnly || !f.IsPublic)))
                    {
                        continue;
                    }
                    object v = engine ? CopyEngine(f.GetValue(src), map) : CopySerialized(f.GetValue(src), f.FieldType, map, 0);
                    if (v != Skip)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        private static object CopyEngine(object v, Dictionary<object, object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out object c) ? c : o;
            }
            if (v is IList list && v.GetType().IsGenericType || v is IDictionary)
            {
                return Activator.CreateInstance(v.GetType(), v);
            }
            return v;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object CopySerialized(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (!IsSerializable(type) || depth > 10)
            {
                return Skip;
            }
            if (v == null || v is string || type.IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object c) ? c : o;
            }
            if (v is Array arr)
            {
                Type et = type.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopySerialized(arr.GetValue(i), et, map, depth + 1);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            if (v is IList list)
            {
                Type et = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object e = CopySerialized(item, et, map, depth + 1);
                    copy.Add(e == Skip ? null : e);
                }
                return copy;
            }
            object inst = New(v.GetType());
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (FieldInfo f in v.GetType().GetFields(flags))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !f.IsPublic)
                {
                    continue;
                }
                object fv = CopySerialized(f.GetValue(v), f.FieldType, map, depth + 1);
                if (fv != Skip)
                {
                    f.SetValue(inst, fv);
                }
            }
            return inst;
        }
    }
}
