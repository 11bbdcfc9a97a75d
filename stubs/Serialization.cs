// Stand-in for the Unity engine: which fields Unity serializes, the defaults its loader gives them,
// and the copy that Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField], not [NonSerialized], of a type that Unity serializes.</summary>
        private static FieldInfo[] Of(Type type)
        {
            if (Fields.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                                && IsSerializable(f.FieldType)));
            return Fields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Jagged arrays and lists of lists pass this test here, since only the element type is
            // checked, unlike Unity, which does not serialize nested collections.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                   && t.Namespace?.StartsWith("System") != true;
        }

        private static bool IsSerializableClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray
                                                           && !typeof(Object).IsAssignableFrom(t) && !typeof(IList).IsAssignableFrom(t);

        private static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>What Unity's loader gives a field left null: an empty array or list, a new instance.</summary>
        internal static void ApplyDefaults(object target, int depth)
        {
            if (depth > 7)
                return;
            foreach (var field in Of(target.GetType()))
            {
                var t = field.FieldType;
                var value = field.GetValue(target);
                if (value == null)
                {
                    // A null string field stays null here, unlike Unity, whose loader gives it an
                    // empty string.
                    if (t.IsArray)
                        field.SetValue(target, Array.CreateInstance(t.GetElementType()!, 0));
                    else if (IsSerializableClass(t) || typeof(IList).IsAssignableFrom(t))
                        field.SetValue(target, value = New(t));
                }

                if (value != null && IsSerializableClass(value.GetType()))
                    ApplyDefaults(value, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in Of(from.GetType()))
                field.SetValue(to, Copy(field.GetValue(from), map));
        }

        /// <summary>
        /// Arrays, lists and serializable classes are copied deeply; references to objects in the copied
        /// hierarchy point at their copies.
        /// </summary>
        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType()!, array.Length);
                    for (var i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList) New(value.GetType());
                    foreach (var element in list)
                        newList.Add(Copy(element, map));
                    return newList;
            }

            if (!IsSerializableClass(value.GetType()))
                return value;
            var newValue = New(value.GetType());
            CopyFields(value, newValue, map);
            return newValue;
        }
    }
}
