// Stand-in for the Unity engine's serializer (not the real engine): which fields Unity serializes, the
// inspector's defaults for them, Instantiate's deep copy, and JsonUtility through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields of a serializable type, not [NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
            return fieldCache[type] = fields.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Here any non-generic struct outside the System namespace counts as serializable,
            // with or without [Serializable]. Unity serializes its own structs such as Vector2,
            // but a user struct needs the attribute.
            if (t.IsValueType) return !t.IsGenericType && t.Namespace != "System";
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static IList NewList(Type t, int count) =>
            t.IsArray ? Array.CreateInstance(t.GetElementType(), count) : (IList)Activator.CreateInstance(t);

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // As the inspector leaves a field: strings "", arrays and lists empty, [Serializable] classes an instance.
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = t == typeof(string) ? "" : IsList(t) ? NewList(t, 0) : New(t);
                    f.SetValue(target, value);
                }
                if (IsList(t) && !typeof(Object).IsAssignableFrom(ElementType(t)) && ElementType(t) != typeof(string) && !ElementType(t).IsValueType)
                {
                    var list = (IList)value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = list[i] ?? New(ElementType(t));
                        FillDefaults(list[i], depth + 1);
                    }
                }
                else if (t != typeof(string) && !IsList(t)) FillDefaults(value, depth + 1);
            }
        }

        // Instantiate: a deep copy of the hierarchy; references inside it point to the copies.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, map);
            root.name = original.name + "(Clone)";
            root.transform.m_Parent = parent;
            parent?.children.Add(root.transform);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                foreach (var f in Fields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map));
            Engine.Wake(root);
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            bool rect = original.transform is RectTransform;
            var copy = new GameObject(original.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = original.tag, layer = original.layer, active = original.active
            };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.go = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (var child in original.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return value;
            if (IsList(t))
            {
                var source = (IList)value;
                var list = NewList(t, source.Count);
                for (int i = 0; i < source.Count; i++)
                {
                    if (t.IsArray) list[i] = Copy(source[i], map);
                    else list.Add(Copy(source[i], map));
                }
                return list;
            }
            var copy = t.IsValueType ? value : New(t);
            foreach (var f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }

        internal static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return new JsonObject { ["instanceID"] = o.id };
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case float f: return JsonValue.Create(f);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case IList list: return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            var node = new JsonObject();
            foreach (var f in Fields(value.GetType())) node[f.Name] = ToNode(f.GetValue(value));
            return node;
        }

        internal static object FromNode(JsonNode node, Type t)
        {
            if (node == null || typeof(Object).IsAssignableFrom(t)) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node.GetValue<string>();
            if (t == typeof(bool)) return node.GetValue<bool>();
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<int>());
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t);
            if (IsList(t))
            {
                var items = node.AsArray();
                var list = NewList(t, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    var item = FromNode(items[i], ElementType(t));
                    if (t.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            var obj = New(t);
            var json = node.AsObject();
            foreach (var f in Fields(t))
                if (json.TryGetPropertyValue(f.Name, out var field)) f.SetValue(obj, FromNode(field, f.FieldType));
            return obj;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Here a top-level UnityEngine.Object gives only its instanceID, and a list or primitive
        /// gives a JSON array or bare value. Unity's ToJson writes the serialized fields of a
        /// MonoBehaviour or ScriptableObject, and takes only plain classes, structs and those
        /// objects at the top level.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            Serialization.ToNode(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        /// <summary>
        /// Here a top-level array, string or number is read, and a UnityEngine.Object type comes
        /// back as null. Unity's FromJson throws an ArgumentException for JSON that is not an
        /// object, and for MonoBehaviour and ScriptableObject types.
        /// </summary>
        public static T FromJson<T>(string json) => (T)Serialization.FromNode(JsonNode.Parse(json), typeof(T));
    }
}
