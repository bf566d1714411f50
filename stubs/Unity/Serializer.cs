// Stand-in for the Unity engine's serializer: serialized-field defaults and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

internal static class Serializer
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Dictionary<Type, List<FieldInfo>> cache = new();

    // Public or [SerializeField] instance fields of a serializable type, not [NonSerialized] or readonly.
    static List<FieldInfo> Fields(Type type)
    {
        if (!cache.TryGetValue(type, out List<FieldInfo> list))
        {
            list = new();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(All).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
            }
            cache[type] = list;
        }
        return list;
    }

    static bool Serializable(Type t) =>
        t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
        || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
        || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
        || IsPlainClass(t);

    // A [Serializable] class of the game's own (not a collection, delegate or abstract type).
    static bool IsPlainClass(Type t) =>
        t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
        && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

    // Lists, arrays, [Serializable] classes, events and strings start non-null.
    internal static void SetDefaults(object target, int depth = 0)
    {
        foreach (FieldInfo f in Fields(target.GetType()).Where(f => f.GetValue(target) == null))
        {
            f.SetValue(target, Empty(f.FieldType, depth));
        }
    }

    static object Empty(Type t, int depth)
    {
        if (t == typeof(string) || t.IsArray)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : "";
        }
        if (typeof(Object).IsAssignableFrom(t) || depth > 7)
        {
            return null;
        }
        object o = t.GetConstructor(All & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        if (IsPlainClass(t))
        {
            SetDefaults(o, depth + 1);
        }
        return o;
    }

    // Copies serialized fields from one object to another of the same type.
    internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
    {
        foreach (FieldInfo f in Fields(from.GetType()))
        {
            f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }
    }

    // Engine objects of the copied tree map to their copies; lists, arrays and classes are copied
    // deeply; events start empty, as runtime listeners are not serialized.
    static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
    {
        if (v == null)
        {
            return typeof(Object).IsAssignableFrom(t) ? null : Empty(t, depth);
        }
        if (v is Object o)
        {
            return map.GetValueOrDefault(o, o);
        }
        if (v is IList list && !t.IsValueType)
        {
            Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            object[] items = list.Cast<object>().Select(e => Copy(e, et, map, depth)).ToArray();
            IList copy = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Length; i++)
            {
                if (t.IsArray)
                {
                    copy[i] = items[i];
                }
                else
                {
                    copy.Add(items[i]);
                }
            }
            return copy;
        }
        if (v is UnityEventBase || (IsPlainClass(v.GetType()) && depth <= 7))
        {
            object copy = Empty(v.GetType(), depth);
            if (!(v is UnityEventBase))
            {
                CopyFields(v, copy, map, depth + 1);
            }
            return copy;
        }
        return v;   // strings and values
    }
}
