// Stands in for the engine's serializer as Instantiate uses it: copies a component's serialized fields
// (public or [SerializeField], not [NonSerialized], of a type Unity serializes) into its copy, with
// references to objects of the copied tree pointed at their copies. Components of the stand-ins (types of
// this assembly) have all such fields copied, private ones too, as their native or serialized state would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class FieldCopier
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        internal static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineSide = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !Serializable(f.FieldType)) continue;
                    if (!engineSide && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or List whose elements are themselves arrays or Lists passes here, because
            // the element type is checked with the same test, while Unity serializes no nested
            // containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || (t.Attributes & TypeAttributes.Serializable) != 0;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null plain serializable object stays null in this stub, whereas Unity's serializer
            // gives the copy a new instance of that class.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return result;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(t);
                foreach (object item in list) result.Add(CopyValue(item, map, depth + 1));
                return result;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return value;
            if (depth >= MaxDepth) return t.IsValueType ? value : null;
            object copyObject = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Readonly fields of nested values are copied here, unlike Unity, which serializes
                // no readonly field.
                if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || !Serializable(f.FieldType)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                f.SetValue(copyObject, CopyValue(f.GetValue(value), map, depth + 1));
            }
            return copyObject;
        }
    }
}
