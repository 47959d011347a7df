// Stand-in for the game engine (Unity): the copy Instantiate makes. Like the engine, it copies what
// the engine would serialize (public and [SerializeField] fields of [Serializable] types, lists and
// arrays deep), and points references into the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Serializer
    {
        static readonly object Skip = new object();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !Serialized(f)) continue;
                    object v = Copy(f.GetValue(from), f.FieldType, map, engine);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        static object Copy(object v, Type type, Dictionary<Object, Object> map, bool engine)
        {
            if (typeof(Delegate).IsAssignableFrom(type)) return Skip;
            // A null field stays null in this stub. Unity's serializer writes no null for a list,
            // an array or a [Serializable] class field, so the engine's copy holds an empty list
            // or array, or a default-constructed instance, there.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Copy(a.GetValue(i), type.GetElementType(), map, engine);
                    if (e == Skip) return Skip;
                    n.SetValue(e, i);
                }
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                IList n = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    object e = Copy(item, et, map, engine);
                    if (e == Skip) return Skip;
                    n.Add(e);
                }
                return n;
            }
            if (v.GetType().IsSerializable || engine)
            {
                if (v.GetType().IsGenericType) return engine ? v : Skip;
                object n = Activator.CreateInstance(v.GetType(), true);
                foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!engine && !Serialized(f)) continue;
                    object e = Copy(f.GetValue(v), f.FieldType, map, engine);
                    if (e != Skip) f.SetValue(n, e);
                }
                return n;
            }
            return Skip;
        }
    }
}
